/*
 * Tells GameManager.ins of a red-light violation, at most once every five seconds, while a fixed
 * cycle that opens red is red.
 */
using UnityEngine;

public class TrafficLightsEU : MonoBehaviour {

	public float redTime = 20f;
	public float greenTime = 20f;

	private float checkTime;

	void Start () 
	{
		checkTime = 0;
	}


	public bool isRed()
	{
		return Time.time % (redTime + greenTime) < redTime;
	}


	public void checkRedLight()
	{
		if (checkTime > Time.time)
			return;

		if (isRed())
		{
			GameManager.ins.redLightViolation();
			checkTime = Time.time + 5;
		}
	}

}
