using UnityEngine;

public class TrafficSignViolationManager : MonoBehaviour {

	public string msg;
	private float checkTime;

	// Use this for initialization
	void Start () {
		checkTime = 0;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		// Reports at most once per 30 s. Other colliders neither report nor start the cooldown.
		if (checkTime > Time.time) {
			return;
		}
		if (other.gameObject.CompareTag ("PlayerBus")) {
			GameManager.ins.trafficSignViolation (msg);
			checkTime = Time.time + 30.0f;
		}
	}
}
