/*
 * Main menu controller. It keeps the screen awake, quits on Escape, moves to vehicle selection
 * behind a loading image, opens external pages and resets saved progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {

	public Image loadingImage;

	private bool loading;

	public static MainMenuManager ins;

	void Awake ()
	{
		ins = this;
	}


	void Start () 
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		loadingImage.gameObject.SetActive (false);
		loading = false;
	}
	

	void Update ()  
	{
	
		if(Input.GetKey(KeyCode.Escape)) 
		{
			Application.Quit ();
		}

	}


	public void levelSelect()
	{
		// Blocks repeated taps while the next scene loads.
		if (loading)
			return;


		loadingImage.gameObject.SetActive (true);
		loading = true;



		Application.LoadLevel("VehicleSelect");
	}

	/// <summary>
	/// Zeroes money, xp, counters and mode flags, sets currentLevel to 1, and relocks levels 1-99
	/// and vehicles 1-19. Index 0 of each is left as saved, and LevelSelectManager re-unlocks level
	/// 1 on its next start.
	/// </summary>
	public void resetGame()
	{
		PlayerPrefs.SetInt ("money", 0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("xp", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt("randomMissionActivated",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("totalPassengersLoaded",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("totalBusStopsCompleted",0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt("randomMission",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("currentLevel",1);
		PlayerPrefs.Save ();


		for(int i = 1; i< 100; i++)
		{
			PlayerPrefs.SetInt ("levelUnlocked"+i, 0);
			PlayerPrefs.Save ();
		}


		for(int i = 1; i< 20; i++)
		{
			PlayerPrefs.SetInt ("vehicleUnlocked"+i, 0);
			PlayerPrefs.Save ();
		}

	}



	public void rateGame()
	{
		Application.OpenURL("market://details?id=com.lorravel.citybusdriver");

	}



	public void facebookLike()
	{
		Application.OpenURL("fb://profile/100000000000001");
	}

}
