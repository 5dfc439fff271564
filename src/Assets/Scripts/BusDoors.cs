/*
 * Swings two bus door pivots every frame toward open or closed, as set by openCloseDoors. Opening
 * moves pivot1's local yaw toward 90 and pivot2's toward 270, and closing moves them back to 0 and
 * 360. The Slerp of Euler vectors uses the factor 1.25 × deltaTime. Once pivot1 passes 80 and
 * pivot2 drops below 280, passenger loading starts.
 */
using UnityEngine;

public class BusDoors : MonoBehaviour {

	public Transform doorPivot1;
	public Transform doorPivot2;

	bool doorOpen;

	// Use this for initialization
	void Start () {
		doorOpen = false;
		// A start of 359 instead of 0 keeps pivot2's reported yaw above 270, so the open check and
		// the close target of 360 stay on one side.
		doorPivot2.localEulerAngles = new Vector3(doorPivot2.localEulerAngles.x,359,doorPivot2.localEulerAngles.z);
	}
	
	// Update is called once per frame
	void Update () {
	
		if(doorOpen){
			openDoors();
		}else{
			closeDoors();
		}
		
	}

	public void openCloseDoors(bool open){
		doorOpen = open;
	}

	void openDoors(){
		
		if(doorPivot1.localEulerAngles.y < 90.0f){
			doorPivot1.localEulerAngles = Vector3.Slerp(doorPivot1.localEulerAngles,new Vector3(doorPivot1.localEulerAngles.x,90,doorPivot1.localEulerAngles.z),1.25f * Time.deltaTime);
		}
		if(doorPivot2.localEulerAngles.y > 270.0f){
			doorPivot2.localEulerAngles = Vector3.Slerp(doorPivot2.localEulerAngles,new Vector3(doorPivot2.localEulerAngles.x,270,doorPivot2.localEulerAngles.z),1.25f * Time.deltaTime);
		}
		
		if(doorPivot1.localEulerAngles.y > 80){
			if(doorPivot2.localEulerAngles.y < 280){
				// This call repeats every frame while the doors stay open past both thresholds.
				GameManager.ins.startLoadingPassengers();
			}
		}
	}	
	
	void closeDoors(){
		if(doorPivot1.localEulerAngles.y > 1.0f){
			doorPivot1.localEulerAngles = Vector3.Slerp(doorPivot1.localEulerAngles,new Vector3(doorPivot1.localEulerAngles.x,0,doorPivot1.localEulerAngles.z),1.25f * Time.deltaTime);
		}
		if(doorPivot2.localEulerAngles.y < 359.0f){
			doorPivot2.localEulerAngles = Vector3.Slerp(doorPivot2.localEulerAngles,new Vector3(doorPivot2.localEulerAngles.x,360,doorPivot2.localEulerAngles.z),1.25f * Time.deltaTime);
		}
	}
}
