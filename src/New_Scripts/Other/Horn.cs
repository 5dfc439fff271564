/*
 * Restarts the horn at full volume, and on stop lowers the volume by four per second until it
 * stops playing.
 */
using UnityEngine;

public class Horn : MonoBehaviour {

	private bool fadeout;

	void Start () 
	{
		fadeout = false;
	}


	void Update () 
	{
		if(fadeout && audio.isPlaying)
		{
			audio.volume -= Time.deltaTime * 4;
		}
	}


	public void startHorn ()
	{
		fadeout = false;

		audio.Stop ();
		audio.volume = 1f;
		audio.Play ();

	}


	public void stopHorn()
	{
		fadeout = true;
	}



}
