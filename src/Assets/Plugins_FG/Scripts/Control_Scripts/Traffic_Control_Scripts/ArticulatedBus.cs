/*
 * Makes the rear section of an articulated bus trail a pivot transform on the front body. Start
 * spawns the rear body at the pivot and moves the brake, signal and reverse lamps from the
 * "Blinkers" child onto it, so they turn with the rear. Each frame the rear's position snaps
 * almost fully to the pivot, but its rotation follows only at a rate proportional to bus speed, so
 * the rear lags in turns. Large angle differences at speed trigger a brake and a "Trailer lock!"
 * warning, and low-gear reversing swings the rear further out.
 */
using UnityEngine;

public class ArticulatedBus : MonoBehaviour {

	public Rigidbody rb;
	public Transform rearBodyPrefab;

	public Transform rearBodyPosition;
	Transform rearBody;

	Transform brakeLampL;
	Transform brakeLampR;
	Transform signalLampL;
	Transform signalLampR;

	Transform brakeLampL2;
	Transform brakeLampR2;
	Transform signalLampL2;
	Transform signalLampR2;

	Transform reverseLampL;
	Transform reverseLampR;

	// Use this for initialization
	void Start () {

		rearBody = Instantiate(rearBodyPrefab, rearBodyPosition.position, rearBodyPosition.rotation) as Transform;
		
		brakeLampL = transform.FindChild("Blinkers").FindChild("BrakeLampL");
		brakeLampR = transform.FindChild("Blinkers").FindChild("BrakeLampR");
		signalLampL = transform.FindChild("Blinkers").FindChild("SignalLampL");
		signalLampR = transform.FindChild("Blinkers").FindChild("SignalLampR");

		brakeLampL2 = transform.FindChild("Blinkers").FindChild("BrakeLampL2");
		brakeLampR2 = transform.FindChild("Blinkers").FindChild("BrakeLampR2");
		signalLampL2 = transform.FindChild("Blinkers").FindChild("SignalLampL2");
		signalLampR2 = transform.FindChild("Blinkers").FindChild("SignalLampR2");
		
		reverseLampL = transform.FindChild("Blinkers").FindChild("ReverseLampL");
		reverseLampR = transform.FindChild("Blinkers").FindChild("ReverseLampR");

		brakeLampL.SetParent(rearBody);
		brakeLampR.SetParent(rearBody);
		brakeLampL2.SetParent(rearBody);
		brakeLampR2.SetParent(rearBody);
		
		signalLampL.SetParent(rearBody);
		signalLampR.SetParent(rearBody);
		signalLampL2.SetParent(rearBody);
		signalLampR2.SetParent(rearBody);

		reverseLampL.SetParent(rearBody);
		reverseLampR.SetParent(rearBody);
	}
	
	// Update is called once per frame
	void Update () {

		// With no GameManager, the rear just follows the pivot, without speed-based lag or lock
		// checks.
		if(GameManager.ins == null){
			rearBody.rigidbody.transform.position = Vector3.Slerp( rearBody.rigidbody.transform.position, rearBodyPosition.position, 60 * Time.deltaTime);
			rearBody.rigidbody.transform.rotation = Quaternion.Slerp( rearBody.rigidbody.transform.rotation, rearBodyPosition.rotation, 60 * Time.deltaTime);
			return;
		}
		float speed = GameManager.ins.getSpeed();
		

		rearBody.rigidbody.transform.position = Vector3.Slerp( rearBody.rigidbody.transform.position, rearBodyPosition.position, 60 * Time.deltaTime);
	
		bool isTrailerLock = false;
	
		if(speed > 1){
			// Below speed 1 the rear's rotation does not follow at all. At speed 20 the slerp
			// factor is 0.6 × deltaTime.
			rearBody.rigidbody.transform.rotation = Quaternion.Slerp( rearBody.rigidbody.transform.rotation, rearBodyPosition.rotation, speed * 0.03f * Time.deltaTime);
		}
		
		// The lock threshold is 50° when the gear is below 1 and 70° otherwise. Either case needs
		// a speed above 3.
		if(GameManager.ins.getGear() < 1 && getAngleDiff(rearBody.rigidbody.transform,rearBodyPosition) > 50 && speed > 3){
			GameManager.ins.startBrake();
			WarningTextManager.ins.printMessage("Trailer lock!");
			isTrailerLock = true;
		}else if(GameManager.ins.getGear() > 0 && getAngleDiff(rearBody.rigidbody.transform,rearBodyPosition) > 70 && speed > 3){
			GameManager.ins.startBrake();
			WarningTextManager.ins.printMessage("Trailer lock!");
			isTrailerLock = true;
		}			

		// When the gear is below 1 and the rear is 5–50° off, its yaw moves 10°/s away from the
		// pivot's yaw value and it slides 20 units/s left. Next frame's position slerp pulls it
		// back.
		if(GameManager.ins.getGear() < 1 && getAngleDiff(rearBody.rigidbody.transform,rearBodyPosition) > 5 && speed > 2 && !isTrailerLock){
			if(rearBodyPosition.transform.eulerAngles.y > rearBody.rigidbody.transform.eulerAngles.y){
				rearBody.rigidbody.transform.eulerAngles += new Vector3(0,-10 * Time.deltaTime,0);
			}else{
				rearBody.rigidbody.transform.eulerAngles += new Vector3(0,10 * Time.deltaTime,0);
			}
			rearBody.rigidbody.transform.position += rearBody.rigidbody.transform.right  *-20f* Time.deltaTime;
		}
	
	}

	float getAngleDiff(Transform t1, Transform t2){
		return Quaternion.Angle(t1.rotation, t2.rotation);
	}

	void FixedUpdate(){

	}


}
