/*
 * Shows red warnings and blue feedback in one self-clearing Text. Each message sets an erase time;
 * Update fades the text in its last second and blanks it once that time passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningTextManager : MonoBehaviour {

	private Text text;
	private float eraseTime;
	private float displayTime = 5.0f;
	private string prevMsg;
	public static WarningTextManager ins;

	// Use this for initialization
	void Start () {
		ins = this;
		text = GetComponent<Text> ();
		prevMsg = string.Empty;
	}

	// Update is called once per frame
	void Update () {
		// Alpha drops by 2 per second, so the text is gone about half a second into the fade.
		if (eraseTime - Time.time <= 1 && eraseTime > Time.time) {
			text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a-(2*Time.deltaTime));
		}
		if (eraseTime < Time.time) {
			text.text = string.Empty;
		}
	}

	public void printMessage(string msg) {
		Color textColor = new Color (1.0f, 0.0f, 0.0f);
		text.color = textColor;
		// A repeated message replaces the text instead of stacking.
		if (text.text!=string.Empty && !prevMsg.Equals(msg)) {
			text.text = text.text + "\n" + msg;
		} else {
			text.text = msg;
		}
		prevMsg = msg;
		eraseTime = Time.time + displayTime;
	}

	// Debriefing on success stop
	public void printFeedback(string msg, bool erase, float dur) {
		float displayTime = dur;
		if (erase) {
			text.text = string.Empty;
		}
		// Only empty text sets a new deadline, so appended feedback keeps the earlier one.
		if (text.text == string.Empty) {
			eraseTime = Time.time + displayTime;
		}
		// blue
		Color textColor = new Color (0.0f, 0.4f, 0.85f);
		text.color = textColor;
		text.text = text.text + "\n" + msg;
		
	}	
}
