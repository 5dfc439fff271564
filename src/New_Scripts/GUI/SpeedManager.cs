/*
 * Shows GameManager's current speed in the attached Text each frame, formatted with no digits
 * after the decimal point.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedManager : MonoBehaviour {

	private Text text;
	
	private Transform bus;

	public static SpeedManager ins;

	void Awake ()
	{
		ins = this;

		text = GetComponent<Text>();

	}


	void Start () 
	{
	
	}
	

	void Update ()  
	{
		
		text.text = string.Format("{0:0.}", GameManager.ins.getSpeed());
		

	}



}
