/*
 * Averages the frame rate, scaled by timeScale, over each updateInterval and shows it with two
 * decimals. For example, frames of 0.02 s at timeScale 1 display 50.00.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter: MonoBehaviour {
	
	public float updateInterval = 0.5f;
	
	private float accum = 0f;
	private int frames = 0;
	private float timeleft = 0;

	Text text;
	
	void Start()
	{   
		text = GetComponent<Text>();
		
		timeleft = this.updateInterval;  
	}
	
	void Update(){	
		timeleft -= Time.deltaTime;
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0 )
		{
			text.text  = (accum/frames).ToString("f2");
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
