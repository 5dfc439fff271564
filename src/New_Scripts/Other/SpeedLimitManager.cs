/*
 * Speed-limit zone. It asks GameManager to check the bus against maxSpeed on entry, again one
 * second later, then every five seconds while the bus stays inside.
 */
using UnityEngine;

public class SpeedLimitManager : MonoBehaviour {

	public int maxSpeed;
	private float checkTime;
	
	void Start () 
	{
		checkTime = 0;
	}
	

	void Update ()  
	{
	
	}


	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("PlayerBus"))
		{
			GameManager.ins.checkSpeedViolation(maxSpeed);
			checkTime = Time.time+1;
		}
	}

	
	void OnTriggerStay(Collider other)
	{
		if (checkTime > Time.time)
			return;

		if(other.gameObject.CompareTag("PlayerBus"))
		{
			GameManager.ins.checkSpeedViolation(maxSpeed);
			checkTime = Time.time+5;
		}
		
	}




}
