/*
 * Singleton popup that shows or hides a background panel with a message, keeping its visibility in
 * status so that requests for the state it already has do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackWindow : MonoBehaviour {

	public Image windowBackground;
	public Button acceptButton;
	public Text text;

	bool status;

	public static FeedbackWindow ins;

	void Awake(){
		ins = this;
		status = false;
		windowBackground.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	
	}

	public void show(bool bshow, string msg){
		// Returns before setting the text, so a new message sent while the window is already shown
		// is dropped.
		if(status == bshow) return;
		text.text = msg;
		windowBackground.gameObject.SetActive(bshow);
		status = bshow;
	}
	
	public void show(bool bshow){
		if(status == bshow) return;

		windowBackground.gameObject.SetActive(bshow);
		status = bshow;
	}

	// Update is called once per frame
	void Update () {

	}
}
