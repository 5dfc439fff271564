/*
 * Shows the money amount passed to updateMoney.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyText : MonoBehaviour {

	private Text text;

	private int money;

	public static MoneyText ins;

	void Awake ()
	{
		ins = this;

		// Fetched in Awake so updateMoney works when called from any other script's Start.
		text = GetComponent<Text>();
		money = 0;
	}


	void Start () 
	{

	}
	


	public void updateMoney(int amount)
	{
		money = amount;
		text.text = money.ToString();
	}



	void Update ()  
	{
	
	}
}
