/*
 * Moves the bus body each frame from the controls that its public methods set, and picks which of
 * its cameras shows. Update takes the rigidbody's signed forward speed and moves it toward a
 * target at a fixed rate: braking wins over accelerating, and coasting applies otherwise. It then
 * turns the body by a yaw rate from speed and steer, and writes the velocity back along the new
 * forward. Collisions report the collider, plus damage proportional to impact speed, to
 * GameManager.ins; Start, Update and both collision callbacks do nothing while that is null.
 */
using UnityEngine;

public class BusController : MonoBehaviour {

	public float topSpeed = 20.0f;
	public float reverseSpeed = 4.0f;
	public float acceleration = 2.5f;
	public float brakeDeceleration = 6.0f;
	public float coastDeceleration = 0.5f;
	public float wheelBase = 6.0f;
	public float maxWheelAngle = 35.0f;
	public float damagePerSpeed = 2.0f;
	public Camera[] cameras;

	private int steeringControl;
	private float steeringSensitivity = 1.0f;
	private float buttonSteer;
	private int gear = 1;
	private bool accel;
	private bool brake;
	private int cameraIndex;

	// Use this for initialization
	void Start () {
		if (GameManager.ins == null) {
			return;
		}
		cameraIndex = 0;
		showCamera ();
	}

	// Update is called once per frame
	void Update () {
		if (GameManager.ins == null) {
			return;
		}

		float speed = Vector3.Dot (rigidbody.velocity, transform.forward);
		if (brake) {
			speed = Mathf.MoveTowards (speed, 0.0f, brakeDeceleration * Time.deltaTime);
		}
		else if (accel) {
			// In a gear of 0 or below the target is -reverseSpeed, so accelerating while still
			// rolling forward first slows the bus.
			float target = gear > 0 ? topSpeed : -reverseSpeed;
			speed = Mathf.MoveTowards (speed, target, acceleration * Time.deltaTime);
		}
		else {
			speed = Mathf.MoveTowards (speed, 0.0f, coastDeceleration * Time.deltaTime);
		}

		// turn as it moves, by the steer value
		float steer = Mathf.Clamp (buttonSteer, -1.0f, 1.0f);
		if (steeringControl == 0) {
			// Tilt mode replaces the button value: with sensitivity 1, a tilt of -0.3 gives -0.3 ×
			// 1.8 = -0.54.
			steer = Mathf.Clamp (Input.acceleration.x * 1.8f * steeringSensitivity, -1.0f, 1.0f);
		}
		// Worked example: speed 10, wheel base 6 and steer 1 give tan 35° ≈ 0.70, so 10 / 6 × 0.70
		// ≈ 1.17 rad/s, about 67° a second. A negative speed turns the other way.
		float yawRate = speed / wheelBase * Mathf.Tan (steer * maxWheelAngle * Mathf.Deg2Rad) * Mathf.Rad2Deg;
		transform.Rotate (new Vector3 (0.0f, yawRate * Time.deltaTime, 0.0f));

		Vector3 velocity = transform.forward * speed;
		// Only the vertical part of the physics velocity survives, so any sideways slide is
		// dropped every frame.
		velocity.y = rigidbody.velocity.y;
		rigidbody.velocity = velocity;
	}

	public void setSteeringControl(int sc) {
		steeringControl = sc;
	}

	public void updateSteeringSensitivity() {
		steeringSensitivity = PlayerPrefs.GetFloat ("SteeringSensitivity", 1.0f);
	}

	public void setButtonSteer(float s) {
		buttonSteer = s;
	}

	public void setGear(int g) {
		gear = g;
	}

	public void startAccel() {
		accel = true;
	}

	public void stopAccel() {
		accel = false;
	}

	public void startBrake() {
		brake = true;
	}

	public void stopBrake() {
		brake = false;
	}

	// next camera
	public void Next() {
		cameraIndex = (cameraIndex + 1) % cameras.Length;
		showCamera ();
	}

	private void showCamera() {
		for (int i = 0; i < cameras.Length; i++) {
			cameras [i].enabled = (i == cameraIndex);
		}
		GameManager.ins.setCamera (cameras [cameraIndex]);
	}

	void OnCollisionEnter(Collision collision) {
		if (GameManager.ins == null) {
			return;
		}
		GameManager.ins.setCollider (collision.collider);
		GameManager.ins.giveDamage (collision.relativeVelocity.magnitude * damagePerSpeed);
	}

	void OnCollisionExit(Collision collision) {
		if (GameManager.ins == null) {
			return;
		}
		GameManager.ins.resetCollider ();
	}
}
