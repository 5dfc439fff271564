/*
 * Turns a touch drag on an on-screen wheel image into steering calls to GameManager. onStartSteer
 * records the finger's starting angle. onSteer rotates the image by the finger's change in angle,
 * then uses whether the image's z angle rose or fell to grow a signed value fangle and send it on.
 * onEndSteer snaps the image back to 0 and stops steering. A PlayerPrefs sensitivity scales how
 * fast fangle grows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SteeringWheelManager : MonoBehaviour {

	public Image steeringWheelImage;
	public Text text;

	private float baseAngle;
	private bool canSteer;
	private int direction;
	private int prevDirection;
	private float prevZ;

	private float fangle;

	private float steeringSensitivity;
	public static SteeringWheelManager ins;

	void Awake() {
		ins = this;
	}

	// Use this for initialization
	void Start () {
		canSteer = false;
		direction = 0;
		prevDirection = 0;
		prevZ = 0.0f;
		fangle = 0.0f;
		updateSteeringSensitivity ();
	}

	// Update is called once per frame
	void Update () {
	}

	public void updateSteeringSensitivity () {
		// Defaults to 1 when nothing is saved; call again after the setting changes.
		steeringSensitivity = PlayerPrefs.GetFloat ("SteeringSensitivity", 1.0f);
	}

	public void show() {
		steeringWheelImage.gameObject.SetActive (true);
	}

	public void hide() {
		steeringWheelImage.gameObject.SetActive (false);
	}

	/// <summary>
	/// Returns the first touch inside a box around the wheel position that extends its full
	/// sizeDelta plus 10 pixels each way. Returns Vector2.zero if no touch is there.
	/// </summary>
	public Vector2 getTouchPosition() {
		int i = 0;
		int length = Input.touchCount;
		while (i < length) {
			Touch touch = Input.GetTouch(i);
			if (touch.position.x >= steeringWheelImage.rectTransform .position.x - (steeringWheelImage.rectTransform.sizeDelta.x+10)) {
				if (touch.position.x <= steeringWheelImage.rectTransform.position.x + (steeringWheelImage.rectTransform.sizeDelta.x+10)) {
					if (touch.position.y >= steeringWheelImage.rectTransform.position.y - (steeringWheelImage.rectTransform.sizeDelta.y+10)) {
						if (touch.position.y <= steeringWheelImage.rectTransform.position.y + (steeringWheelImage.rectTransform.sizeDelta.y+10)) {
							return touch.position;
						}
					}
				}
			}
			i++;
		}
		return Vector2.zero;
	}

	public void onSteer() {
		Vector3 steeringWheelPosition = steeringWheelImage.rectTransform.position;
		Vector2 currentLocation = new Vector2(steeringWheelPosition.x, steeringWheelPosition.y);
		Vector2 vector = getTouchPosition() - currentLocation;
		
		// Subtracting baseAngle turns the wheel by how far the finger moved around it, instead of
		// jumping to the finger's absolute angle.
		float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg - baseAngle;
		
		steeringWheelImage.rectTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		
		// A falling z means a right turn. A z above prevZ+300 is the wrap past 0: prevZ 5 then z
		// 358 still counts as right. If z is unchanged, neither branch runs and nothing is sent.
		if (prevZ > steeringWheelImage.rectTransform.eulerAngles.z || steeringWheelImage.rectTransform.eulerAngles.z > prevZ+300) {
			direction = 1;
			if (prevDirection!=direction) {
				// Stops the previous turn before the first call in the new direction.
				GameManager.ins.stopSteerWheel();
			}
			
			prevDirection = direction;
			// Leftover opposite steering decays by 15% per call. The value then grows 0.4 times
			// sensitivity per second, about 0.008 per frame at 50 fps, and past 0.3 it also
			// compounds by 2.5% per call.
			if (fangle<0) {
				fangle*=0.85f;
			}
			fangle+=0.4f*steeringSensitivity*Time.deltaTime;
			if (fangle>0.3f) {
				fangle*=1.025f;
			}
			GameManager.ins.steerRightWheel(fangle);
			
		} else if (prevZ < steeringWheelImage.rectTransform.eulerAngles.z || prevZ > steeringWheelImage.rectTransform.eulerAngles.z+300) {
			direction = -1;
			if (prevDirection!=direction) {
				GameManager.ins.stopSteerWheel();
			}
			if (fangle>0) {
				fangle*=0.85f;
			}
			fangle-=0.4f*steeringSensitivity*Time.deltaTime;
			if (fangle<-0.3f) {
				fangle*=1.025f;
			}
			prevDirection = direction;
			GameManager.ins.steerLeftWheel(fangle);
		} 

		prevZ = steeringWheelImage.rectTransform.eulerAngles.z;
	}

	public void onStartSteer() {
		Vector3 steeringWheelPosition = steeringWheelImage.rectTransform.position;
		Vector2 currentLocation = new Vector2(steeringWheelPosition.x, steeringWheelPosition.y);
		Vector2 vector = getTouchPosition() - currentLocation;
		// Recorded so onSteer measures rotation relative to where the finger first touched.
		baseAngle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;

		direction = 0;
		fangle = 0.0f;
		// Seeds prevZ so the first onSteer compares against the wheel's current angle.
		prevZ = steeringWheelImage.rectTransform.eulerAngles.z;
	}

	public void onEndSteer() {
		steeringWheelImage.rectTransform.eulerAngles = new Vector3 (
			steeringWheelImage.rectTransform.eulerAngles.x, 
			steeringWheelImage.rectTransform.eulerAngles.y, 
			0.0f);
		
		// Clears accumulated steering so the next gesture starts from zero.
		fangle = 0.0f;
		
		GameManager.ins.stopSteer ();
	}

	/// <summary>
	/// Turns the wheel 200 degrees per second toward upright, waiting 0.01 s per step. It stops
	/// once z reaches 340 after a right turn or 20 after a left one, then snaps z to 0.
	/// </summary>
	IEnumerator resetSteer() {
		if (direction == 1) {
			while(steeringWheelImage.rectTransform.eulerAngles.z < 340.0f) {
				steeringWheelImage.rectTransform.eulerAngles += new Vector3 (
					steeringWheelImage.rectTransform.eulerAngles.x, 
					steeringWheelImage.rectTransform.eulerAngles.y, 
					200*Time.deltaTime);

				yield return new WaitForSeconds(0.01f);
			}
			direction = 0;
		} else if (direction == -1) {
			while(steeringWheelImage.rectTransform.eulerAngles.z > 20.0f) {
				steeringWheelImage.rectTransform.eulerAngles += new Vector3 (
					steeringWheelImage.rectTransform.eulerAngles.x, 
					steeringWheelImage.rectTransform.eulerAngles.y, 
					-200*Time.deltaTime);

				yield return new WaitForSeconds(0.01f);
			}
			direction = 0;
		}
		
		steeringWheelImage.rectTransform.eulerAngles = new Vector3 (
			steeringWheelImage.rectTransform.eulerAngles.x, 
			steeringWheelImage.rectTransform.eulerAngles.y, 
			0.0f);
	}
}
