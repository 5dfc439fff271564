/*
 * Pause window toggled through the static ins. Start hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : MonoBehaviour {

	public Image windowBackground;
	public Text windowText;
	public Button resumeButton;
	public Button restartButton;
	public Button backButton;

	public Text titleText;
	public Text detailText;

	private bool status;

	public static PauseWindow ins;

	void Awake ()
	{
		ins = this;
	}


	void Start () 
	{
		// status and the background start in step, so show changes visibility only when the
		// requested state differs.
		status = false;
		windowBackground.gameObject.SetActive (false);
	}
	

	public void show(bool bshow)
	{
		if (status == bshow)
			return;


		windowBackground.gameObject.SetActive (bshow);
		status = bshow;





	}





	void Update ()  
	{
	
	}
}
