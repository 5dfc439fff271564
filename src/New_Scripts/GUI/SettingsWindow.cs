/*
 * Settings window for steering. Start loads SteeringControl (0 tilt, 1 buttons, 2 wheel, default
 * 2) and SteeringSensitivity (default 1) into the toggles and slider, and Update copies slider
 * changes into the label. applySettings saves both, passes them to GameManager and restores its
 * previous state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : MonoBehaviour {

	public Image windowBackground;
	public Text windowText;

	public Button acceptButton;
	public Toggle tiltToggle;
	public Toggle buttonToggle;
	public Toggle steeringWheelToggle;
	public Text steeringSensitivityText;
	public Slider steeringSensitivitySlider;

	private bool status;


	private float steeringSensitivity;

	
	public static SettingsWindow ins;
	
	void Awake ()
	{
		ins = this;
	}
	
	
	void Start () 
	{
		int control = PlayerPrefs.GetInt ("SteeringControl", 2);
		steeringSensitivity = PlayerPrefs.GetFloat ("SteeringSensitivity", 1f);

		// A saved control outside 0-2 leaves the toggles as set in the scene.
		if (control == 0) 
		{
			tiltToggle.isOn = true;
			buttonToggle.isOn = false;
			steeringWheelToggle.isOn = false;
		}
		else if (control == 1) 
		{
			tiltToggle.isOn = false;
			buttonToggle.isOn = true;
			steeringWheelToggle.isOn = false;
		}
		else if (control == 2) 
		{
			tiltToggle.isOn = false;
			buttonToggle.isOn = false;
			steeringWheelToggle.isOn = true;
		}

		steeringSensitivitySlider.value = steeringSensitivity;
		steeringSensitivityText.text = "Steering Sensitivity: " + steeringSensitivity.ToString ("0.0");


		
		
		// status is forced true first because showSettings returns early when the state already
		// matches, so this makes sure the window gets hidden.
		status = true;
		showSettings (false);
	}




	private void updateSteeringSensitivityText()
	{
		steeringSensitivityText.text = "Steering Sensitivity: " + steeringSensitivity.ToString ("0.0");
	}


	public void resetSteeringSensitivity()
	{
		steeringSensitivity = 1f;
		// The slider is set too; otherwise Update would see the old slider value and copy it back.
		steeringSensitivitySlider.value = steeringSensitivity;

		updateSteeringSensitivityText ();
	}


	public void showSettings(bool bshow)
	{
		if (status == bshow)
			return;

		
		windowBackground.gameObject.SetActive (bshow);
		status = bshow;
	}


	public void applySettings()
	{

		PlayerPrefs.SetFloat ("SteeringSensitivity", steeringSensitivity);
		PlayerPrefs.Save ();

		GameManager.ins.updateSteeringSensitivity ();

		// Checked in the order tilt, buttons, wheel. If none is on, the saved control stays
		// unchanged.
		if (tiltToggle.isOn) 
		{
			PlayerPrefs.SetInt("SteeringControl", 0);
			GameManager.ins.setSteeringControl(0);
		}
		else if(buttonToggle.isOn)
		{
			PlayerPrefs.SetInt("SteeringControl", 1);
			GameManager.ins.setSteeringControl(1);
		}
		else if(steeringWheelToggle.isOn)
		{
			PlayerPrefs.SetInt("SteeringControl", 2);
			GameManager.ins.setSteeringControl(2);
		}


		PlayerPrefs.Save ();
		showSettings (false);
		GameManager.ins.restorePreviousState ();


	}
	

	


	void Update ()  
	{
		// Redraws the label only when the slider has moved. The "0.0" format shows 1.27 as 1.3.
		if (steeringSensitivitySlider.value != steeringSensitivity)
		{
			steeringSensitivity = steeringSensitivitySlider.value;
			updateSteeringSensitivityText ();
		}
		
		
		
		
	}
}
