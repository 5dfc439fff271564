using UnityEngine;
using UnityEngine.UI;

public class XPText : MonoBehaviour {

	private Text text;
	private int xp;
	public static XPText ins;

	void Awake() {
		ins = this;
		xp = 0;
		text = GetComponent<Text> ();
	}

	// Use this for initialization
	void Start () {
	}

	public void updateXP(int amount) {
		xp = amount;
		text.text = xp.ToString ();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
