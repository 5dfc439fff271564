/*
 * Reports the player bus's main body entering, staying in and leaving this parking trigger to
 * GameManager, passing this transform as the spot.
 */
using UnityEngine;

public class ParkingSpotDedector : MonoBehaviour {

	void Start () 
	{
	
	}
	

	void Update ()  
	{

	}




	void OnTriggerEnter(Collider other)
	{
		// Only the collider named bodyMain on a PlayerBus-tagged object counts.
		if(other.gameObject.CompareTag("PlayerBus")  && other.gameObject.name.Equals("bodyMain") )
		{
			// The BusStopManager sits on this spot's grandparent.
			GameManager.ins.busStopEnter(transform.parent.parent.GetComponent<BusStopManager>(), transform);
		}
	}


	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.CompareTag("PlayerBus")  && other.gameObject.name.Equals("bodyMain") )
		{
			GameManager.ins.busStopExit(transform);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(other.gameObject.CompareTag("PlayerBus")  && other.gameObject.name.Equals("bodyMain") )
		{
			GameManager.ins.busStopStay(transform.parent.parent.GetComponent<BusStopManager>(), transform);
		}
	}

}
