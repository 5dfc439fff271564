/*
 * Reports to the parent traffic light's checkRedLight when the bus front, facing more than 90
 * degrees away from the Front child, sits inside a narrow band behind it.
 */
using UnityEngine;

public class LightViolation : MonoBehaviour {

	void Start () 
	{
	
	}
	

	void Update ()  
	{
	
	}



	void OnTriggerEnter(Collider other)
	{


	}


	void OnTriggerStay(Collider other)
	{
		if(other.gameObject.CompareTag("PlayerBus")  && other.gameObject.name.Equals("bodyFront") )
		{

			Transform lightCenter = transform.FindChild ("Front");
			float angleDif = getAngleDiff (lightCenter, other.gameObject.transform);
			if(angleDif <= 90f)
				return;

			Vector3 v = (other.gameObject.transform.position - lightCenter.position).normalized;
			float dot = Vector3.Dot (v, lightCenter.forward);


			// Only dot values between -0.4 and -0.1 count: -0.25 reports, but -0.05 and -0.5 do
			// not.
			if(dot < -0.1f && dot > -0.4f)
				transform.parent.GetComponent<TrafficLightsEU>().checkRedLight();
		}

	}



	private float getAngleDiff(Transform t1, Transform t2)
	{

		float angle = Quaternion.Angle(t1.rotation, t2.rotation);
		
		return angle;
		
	}




}
