/*
 * Each frame, casts three rays from the car: one forward and one angled to each side. The rays
 * look for other AI cars or the player bus, and the car is nudged backwards when one is close.
 * getClosestColliderCar returns the nearest matching hit and also sets the shared collision flag.
 * checkCollision clears that flag first and may later narrow it using the side distances.
 */
using UnityEngine;

public class AICollision : MonoBehaviour {

	private bool col;
	private bool collision;
	private float checkFrontTime;
	private int rayIndex;

	private float leftDist;
	private float rightDist;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		checkCollision ();
	}

	float getAngleDiff(Transform t1, Transform t2) {
		float angle = Quaternion.Angle (t1.rotation, t2.rotation);
		return angle;
	}

	// Relative to transform tag.
	bool checkColliderTag(Transform self, RaycastHit hit, string tag) {
		bool check = false;
		if (hit.collider!=null&&hit.collider.gameObject.CompareTag (tag)) {
			// See whether its itself.
			if (hit.collider.gameObject.transform.parent.parent!=self) {
				check = true;
			}
		}
		return check;
	}

	// Returns the closest car
	public RaycastHit getClosestColliderCar(Vector3 rayStart, Vector3 rayEnd, float rayDist) {
		RaycastHit closestHit = new RaycastHit ();
		RaycastHit[] hits = Physics.RaycastAll (rayStart, rayEnd, rayDist);
		foreach (RaycastHit one in hits) {
			if ((checkColliderTag (transform, one, "AICar") || checkColliderTag (transform, one, "PlayerBus"))) {
				collision = true;
				// Some is closest..
				if (closestHit.collider==null) {
					closestHit = one;
				} else if (closestHit.distance > one.distance) {
					closestHit = one;
				}
			}
		}
		return closestHit;
	}

	public bool checkCollision () {
		// check front
		collision = false;
		// Starts 2 units up and 10 units behind the car, so the 26-unit ray reaches about 16 units
		// ahead.
		Vector3 rayStart = transform.position + new Vector3 (0.0f, 2.0f, 0.0f) + transform.forward*-10;
		Vector3 rayEnd = transform.forward;
		RaycastHit frontHit = getClosestColliderCar (rayStart, rayEnd, 26);
		Debug.DrawRay (rayStart, rayEnd * 26.0f, Color.green);

		// Left and right - conditional
		rayStart = transform.position + new Vector3 (0.0f, 2.0f, 0.0f) + transform.forward*0;
		rayEnd = transform.forward + transform.right*0.5f;
		RaycastHit hitLeft = getClosestColliderCar (rayStart, rayEnd, 15);
		Debug.DrawRay (rayStart, rayEnd * 15.0f, Color.green);

		rayStart = transform.position + new Vector3 (0.0f, 2.0f, 0.0f) + transform.forward*0;
		rayEnd = transform.forward + transform.right*-0.5f;
		RaycastHit hitRight = getClosestColliderCar (rayStart, rayEnd, 15);
		Debug.DrawRay (rayStart, rayEnd * 15.0f, Color.green);

		float angle = 0.0f;
		if (frontHit.collider!=null) {
			angle = getAngleDiff (transform, frontHit.collider.gameObject.transform.parent.parent.transform);
		}

		if (collision) {
			// Front Collision, adjust accordingly
			if (frontHit.collider!=null) {
				// Within 10 units the car is pushed back between 0.1 and 1 unit this frame.
				if (frontHit.distance < 10) {
					transform.position += transform.forward * Random.Range(-0.1f, -1.0f);
				}
			}
			// Check left/right collisions
			if (hitLeft.collider!=null) {
				// With nothing ahead and this side hit more than 3 units away, the block stays
				// only if the other side has a hit within 3 units. Example: no front hit, hitLeft
				// at 5 and hitRight at 6 gives false.
				if (frontHit.collider==null&&hitLeft.distance > 3.0f) {
					// Assume its parked or trying to turn
					collision = hitRight.collider!=null&&hitRight.distance <= 3.0f;
				} else {
					transform.position += transform.forward * Random.Range(-0.01f,-0.1f);
				}
			}
			// Runs after the left check and can overwrite the flag it set.
			if (hitRight.collider!=null) {
				if (frontHit.collider==null&&hitRight.distance > 3.0f) {
					// Assume its parked or trying to turn
					collision = hitLeft.collider!=null&&hitLeft.distance <= 3.0f;
				} else {
					transform.position += transform.forward * Random.Range(-0.01f,-0.1f);
				}
			}
		}

		rayStart = transform.position + new Vector3 (0.0f, 2.0f, 0.0f) + transform.forward*-1;
		rayEnd = transform.forward;
		if (frontHit.collider!=null) {
			Debug.Log ("front:" + collision + ":" + frontHit.collider.gameObject.transform.parent.parent.name + ":" + frontHit.distance);
		}

		return collision;
	}
}
