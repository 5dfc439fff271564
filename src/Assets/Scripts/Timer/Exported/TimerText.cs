using UnityEngine;
using UnityEngine.UI;

public class TimerText : MonoBehaviour {

	private Text text;
	public static TimerText ins;
	
	void Awake() {
		ins = this;
		text = GetComponent<Text> ();
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void updateTimer(string timer) {
		text.text = timer;
	}
}
