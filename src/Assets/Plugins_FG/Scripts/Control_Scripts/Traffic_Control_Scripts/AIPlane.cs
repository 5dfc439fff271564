using UnityEngine;

public class AIPlane : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position,transform.position + transform.forward, 30f * Time.deltaTime);
	}
}
