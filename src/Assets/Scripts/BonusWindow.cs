/*
 * A single on-screen bonus window, reached through ins. show changes visibility only when the
 * requested state differs from the current one. On opening, it shows the one-time bonus button
 * only if the saved "oneTimeBonus" flag is still 0. On closing, it asks GameManager to restore its
 * previous state. dontShowBonusAgain saves the flag as 1 and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusWindow : MonoBehaviour {

	public Image windowBackground;
	public Button acceptButton;
	public Button oneTimeBonusButton;
	public Text text;

	bool status;

	int oneTimeBonus;

	public static BonusWindow ins;

	void Awake(){
		ins = this;
		status = false;
		windowBackground.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	
	}

	public void show(bool bshow, string msg){
		// The early return keeps repeated calls from restoring the GameManager state twice.
		if(status == bshow) return;
		oneTimeBonusButton.gameObject.SetActive(false);
		if(bshow){
			oneTimeBonus = PlayerPrefs.GetInt("oneTimeBonus", 0);
			if(oneTimeBonus == 0)
				oneTimeBonusButton.gameObject.SetActive(true);
		}
		text.text = msg;
		windowBackground.gameObject.SetActive(bshow);
		status = bshow;
		if(!bshow){
			GameManager.ins.restorePreviousState();
		}
	}
	
	public void show(bool bshow){
		if(status == bshow) return;

		oneTimeBonusButton.gameObject.SetActive(false);
		if(bshow){	
			oneTimeBonus = PlayerPrefs.GetInt("oneTimeBonus", 0);
			if(oneTimeBonus == 0){
				oneTimeBonusButton.gameObject.SetActive(true);
			}
		}
		windowBackground.gameObject.SetActive(bshow);
		status = bshow;
		if(!bshow){
			GameManager.ins.restorePreviousState();
		}
	}

	public void dontShowBonusAgain(){
		PlayerPrefs.SetInt("oneTimeBonus", 1);
		PlayerPrefs.Save();
		oneTimeBonusButton.gameObject.SetActive(false);
		show(false);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
