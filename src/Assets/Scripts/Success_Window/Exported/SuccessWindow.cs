/*
 * Runs the end-of-level panel, which other scripts reach through the static ins reference.
 * showSuccess and showFail fill the title, earnings, fines, time bonus, damage cost and balance
 * texts from GameManager.ins. In the same call they also charge the damage cost and add the time
 * bonus to GameManager's money and xp. Both methods share the status flag, so a second call with
 * the same value returns before anything is shown or changed. showSuccess also saves the stats and
 * may reveal a play-time bonus button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuccessWindow : MonoBehaviour {

	public Image windowBackground;
	public Text windowText;
	public Button nextButton;
	public Button restartButton;
	public Button backButton;
	public Button oneHourPlayBonusButton;
	public Button twentyMinutePlayBonusButton;
	public Button rateButton;
	public Text titleText;
	public Text detailText;
	public Text totalMoneyText;
	public Text totalXPText;
	public Text timeBonusText;
	public Text moneyFeeText;
	public Text xpFeeText;
	public Text damageCostText;
	public Text balanceText;
	public Image loadingImage;

	/// <summary>
	/// True while the panel is shown. showSuccess and showFail both read it, so once either shows
	/// the panel, a call to the other with true also returns early.
	/// </summary>
	private bool status;
	public static SuccessWindow ins;
	
	void Awake() {
		// Set in Awake so other scripts can use SuccessWindow.ins from their own Start methods.
		ins = this;
	}

	// Use this for initialization
	void Start () {
		status = false;
		windowBackground.gameObject.SetActive (false);
		loadingImage.gameObject.SetActive(false);
		oneHourPlayBonusButton.gameObject.SetActive (false);
		twentyMinutePlayBonusButton.gameObject.SetActive (false);
	}

	public void hideOneHourBonusButton () {
		oneHourPlayBonusButton.gameObject.SetActive (false);
	}

	public void hideTwentyMinuteBonusButton () {
		twentyMinutePlayBonusButton.gameObject.SetActive (false);
	}

	public void showSuccess(bool bshow) {
		// This guard stops a repeat call with the same value from subtracting damage and adding
		// the time bonus a second time.
		if (status==bshow) {
			return;
		}

		// The rate button is hidden for levels below 4, and nothing in this class shows it again.
		if(GameManager.ins.getCurrentLevel()<4){
			rateButton.gameObject.SetActive(false);	
		}

		loadingImage.gameObject.SetActive(false);
		oneHourPlayBonusButton.gameObject.SetActive (false);
		twentyMinutePlayBonusButton.gameObject.SetActive (false);

		Color textColor = new Color (0.0f, 1.0f, 0.0f);
		titleText.color = textColor;
		titleText.text = "LEVEL COMPLETED!";
		detailText.text = string.Empty;
		totalMoneyText.text = "Money earned: $" + (GameManager.ins.money+GameManager.ins.trafficViolationMoney);
		totalXPText.text = "XP earned: " + (GameManager.ins.xp+GameManager.ins.trafficViolationXP);
		// The bonus is the remaining time divided by 3 for money and by 2 for XP, truncated; for
		// example, 50.7 left gives $16 and 25 XP.
		timeBonusText.text = "Time bonus: $" + (int)(GameManager.ins.getTimeLeft() / 3.0f) + ", XP " + 
			(int)(GameManager.ins.getTimeLeft() / 2.0f);
		moneyFeeText.text = "Traffic violation fines: $" + GameManager.ins.trafficViolationMoney + ", XP " + GameManager.ins.trafficViolationXP;
		xpFeeText.text = string.Empty;
		damageCostText.text = "Damage cost: $" + (int)GameManager.ins.damage*1;
		// The cast binds before the multiply, so damage 37.8 costs $37. These changes come before
		// the balance text and saveStats, so both include them.
		GameManager.ins.money -= (int)GameManager.ins.damage*1;
		GameManager.ins.money += (int)GameManager.ins.getTimeLeft()/3;
		GameManager.ins.xp += (int)GameManager.ins.getTimeLeft()/2;
		balanceText.text = "Balance: $" + (GameManager.ins.savedMoney+GameManager.ins.money) + ", XP " + (GameManager.ins.savedXP + GameManager.ins.xp);
		restartButton.gameObject.SetActive (false);
		
		// Next is offered only while a higher level exists, for example on level 5 of 10.
		if (GameManager.ins.getCurrentLevel () < LevelManager.ins.levelCount) {
			nextButton.gameObject.SetActive (true);
		} else {
			nextButton.gameObject.SetActive (false);
		}
		
		windowBackground.gameObject.SetActive (bshow);

		if (bshow) {
			GameManager.ins.saveStats();
			float timePlayed = PlayerPrefs.GetFloat("timePlayed", 0.0f);
			// The twenty-minute button appears once the stored timePlayed reaches 1200; the
			// one-hour button is only ever hidden here.
			if (timePlayed >= 1200) {
				twentyMinutePlayBonusButton.gameObject.SetActive(true);
			}
		}

		status = bshow;
	}

	public void showFail(bool bshow) {
		if (status==bshow) {
			return;
		}

		loadingImage.gameObject.SetActive(false);
		
		rateButton.gameObject.SetActive(false);
		
		Color textColor = new Color (1.0f, 0.0f, 0.0f);
		titleText.color = textColor;
		titleText.text = "LEVEL FAILED!";
		
		// Maximum damage takes priority over time running out. If neither holds, detailText keeps
		// whatever it held before.
		if (GameManager.ins.damage >= 100) {
			detailText.text = "Maximum damage!";
		} else if (GameManager.ins.getTimeLeft () <= 0.0f) {
			detailText.text = "Time is Up!";
		}
		totalMoneyText.text = "Money earned: $" + (GameManager.ins.money+GameManager.ins.trafficViolationMoney);
		totalXPText.text = "XP earned: " + (GameManager.ins.xp+GameManager.ins.trafficViolationXP);
		timeBonusText.text = "Time bonus: $" + (int)(GameManager.ins.getTimeLeft() / 3.0f) + ", XP " + 
			(int)(GameManager.ins.getTimeLeft() / 2.0f);
		moneyFeeText.text = "Traffic violation fines: $" + GameManager.ins.trafficViolationMoney + ", XP " + GameManager.ins.trafficViolationXP;
		xpFeeText.text = string.Empty;
		damageCostText.text = "Damage cost: $" + (int)GameManager.ins.damage*1;
		GameManager.ins.money -= (int)GameManager.ins.damage*1;
		GameManager.ins.money += (int)GameManager.ins.getTimeLeft()/3;
		GameManager.ins.xp += (int)GameManager.ins.getTimeLeft()/2;
		balanceText.text = "Balance: $" + (GameManager.ins.savedMoney+GameManager.ins.money) + ", XP " + (GameManager.ins.savedXP + GameManager.ins.xp);
		restartButton.gameObject.SetActive (true);
		nextButton.gameObject.SetActive (false);
		
		windowBackground.gameObject.SetActive (bshow);
		
		status = bshow;
	}

	public void showLoading() {
		loadingImage.gameObject.SetActive (true);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
