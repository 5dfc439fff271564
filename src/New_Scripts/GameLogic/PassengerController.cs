/*
 * Controls a passenger's walk animation through the Animator's Speed value and turns the passenger
 * toward targets. Walking passengers reverse direction every 60-180 seconds. sleep and wake switch
 * a separate body between non-kinematic without a collider and kinematic with one.
 */
using UnityEngine;

public class PassengerController : MonoBehaviour {

	private Animator anim;

	public Transform rigidBodyTransform;

	public bool startWalking;

	private float turnTime;

	void Start () 
	{
		anim = GetComponent<Animator>();

		turnTime = Time.time + Random.Range(60f,180f);

		// Integer Random.Range excludes the upper bound, so rand is 1 or 2, giving Speed 0 or 0.5.
		int rand = Random.Range (1, 3);
		
		if (startWalking) 
		{
			anim.SetFloat("Speed",1f);
		} else if (rand == 1)
		{
			anim.SetFloat("Speed",0f);
		} else if (rand == 2) 
		{
			anim.SetFloat("Speed",0.5f);
		}

	}
	

	void Update ()  
	{
		if (startWalking) 
		{
			if(turnTime < Time.time)
			{
				transform.eulerAngles = transform.eulerAngles + new Vector3(0,180,0);
				turnTime = Time.time + Random.Range(60f,180f);
				anim.SetFloat("Speed",1f);
			}

		}
	}







	public void Walk()
	{
		anim.SetFloat("Speed",1f);


	}


	public void walkToTarget(Transform target)
	{
		Vector3 posDif = target.position - transform.position;
		posDif = new Vector3 (posDif.x, transform.position.y, posDif.z);
		posDif.Normalize ();
		
		
		float speed = 30;
		
		// Slerp clamps its factor to 1, so at 60 fps each call turns halfway toward the target.
		// The next lines then drop pitch and roll.
		posDif = Vector3.Slerp(transform.forward, posDif, Time.deltaTime * speed);
		posDif += transform.position;
		
		transform.LookAt(posDif);
		transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, 0);
		
		anim.SetFloat("Speed",1f);


	}



	public void walkAfterUnload()
	{
		anim = GetComponent<Animator>();

		// rand is -2 to 1, so two of the four values go left and two go right.
		int rand = Random.Range(-2,2);
		int i;
		if(rand < 0)  i = -1;
		else  i = 1;

		Vector3 target = transform.position + transform.right * 1000 * i;


		Vector3 posDif = target - transform.position;
		posDif = new Vector3 (posDif.x, transform.position.y, posDif.z);
		posDif.Normalize ();


		float speed = 180;

		// With a factor of deltaTime * 180, the turn is nearly always completed in one call.
		posDif = Vector3.Slerp(transform.forward, posDif, Time.deltaTime * speed);
		posDif += transform.position;

		transform.LookAt(posDif);
		transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, 0);


		anim.SetFloat("Speed",1f);

		startWalking = true;
	}



	public void Idle()
	{
		anim = GetComponent<Animator>();
		anim.SetFloat("Speed",0f);
	}



	public void sleep()
	{
		rigidBodyTransform.collider.enabled = false;
		rigidBodyTransform.rigidbody.isKinematic = false;
	}

	public void wake()
	{
		rigidBodyTransform.collider.enabled = true;
		rigidBodyTransform.rigidbody.isKinematic = true;
	}

}
