/*
 * Spins the wheels of an AI vehicle at its AIMove speed times 30 degrees per second about the
 * local left axis. It finds the PlayerBus-tagged object on the first Update.
 */
using UnityEngine;

public class WheelAnimator : MonoBehaviour {

	public Transform[] wheels;
	private float speed;
	private float realSpeed;
	private AIMove aiMove;
	private Transform playerBus;

	// Use this for initialization
	void Start () {
		playerBus = null;
		aiMove = transform.parent.GetComponent<AIMove> ();
		realSpeed = 13.0f;
		speed = realSpeed*50.0f;
	}

	// Update is called once per frame
	void Update () {
		if (playerBus == null) {
			playerBus = GameObject.FindGameObjectWithTag("PlayerBus").transform;
		}
		// Wheels farther than 100 units from the player bus stay still.
		if ((playerBus.position-transform.position).magnitude > 100.0f) {
			return;
		}
		speed = aiMove.getSpeed () * 30.0f;
		for (int i = 0; i < wheels.Length; i++) {
			wheels [i].transform.Rotate (Vector3.left * Time.deltaTime * -speed, Space.Self);
		}
	}
}
