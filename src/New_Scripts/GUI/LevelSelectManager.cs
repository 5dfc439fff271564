/*
 * Builds the level-select screen from saved unlock flags, locking or unlocking each Level_N button
 * and revealing the random-mission button once level 10 is unlocked. It then starts one of three
 * play modes. Each mode writes currentLevel, randomMission and freeDriving together before loading
 * Level1. A loading flag blocks a second start while the scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class LevelSelectManager : MonoBehaviour {

	public Image loadingImage;
	public Button randomMissionButton;

	private bool loading;

	private int[] levelUnlocked;

	private BannerView bannerView;

	void Start () 
	{
		levelUnlocked = new int[100];
		levelUnlocked[0] = 1;
		levelUnlocked[1] = 1;

		// Levels 0 and 1 are saved as unlocked before the loop reads prefs, so level 1 stays
		// playable even after a reset zeroed it.
		PlayerPrefs.SetInt("levelUnlocked0",1);
		PlayerPrefs.Save();
		PlayerPrefs.SetInt("levelUnlocked1",1);
		PlayerPrefs.Save();

		for(int i = 1; i< levelUnlocked.Length; i++)
		{
			levelUnlocked[i] = PlayerPrefs.GetInt("levelUnlocked"+i,0);

			GameObject g = GameObject.Find("Level_"+i);
			if(g != null && levelUnlocked[i] == 0)
				g.GetComponent<LevelButton>().setLocked();
			else if (g != null && levelUnlocked[i] == 1)
				g.GetComponent<LevelButton>().setUnLocked();


		}

		randomMissionButton.gameObject.SetActive (false);

		// The button appears once level 10's saved flag is 1. The randomMissionActivated flag
		// makes the notice show only the first time, until a reset clears it.
		if (levelUnlocked [10] == 1) 
		{
			randomMissionButton.gameObject.SetActive (true);

			if(PlayerPrefs.GetInt("randomMissionActivated",0) == 0)
			{
				FeedbackWindow.ins.show(true,"Spare Driver mod is activated.");
				PlayerPrefs.SetInt("randomMissionActivated",1);
				PlayerPrefs.Save();
			}
		}


		loadingImage.gameObject.SetActive (false);
		loading = false;
	}


	void OnDestroy()
	{
		if (bannerView != null)
			bannerView.Destroy();
	}	

	void initBanner()
	{

		bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
		if(bannerView == null) return;
		AdRequest request = new AdRequest.Builder()
			.Build();
		bannerView.LoadAd(request);

	}


	void Update ()
	{
	
		if(Input.GetKey(KeyCode.Escape)) 
		{
			Application.LoadLevel("VehicleSelect");
		}
	}


	public void loadMap1Level(int i)
	{
		if (loading)
			return;


		// Locked levels are ignored before the loading flag is set, so tapping a locked level does
		// not block later taps.
		if (levelUnlocked [i] != 1)
			return;
		

		loadingImage.gameObject.SetActive (true);
		loading = true;

		PlayerPrefs.SetInt("currentLevel",i);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("randomMission",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("freeDriving",0);
		PlayerPrefs.Save ();

		Application.LoadLevel("Level1");
	}

	public void loadRandomMission()
	{
		
		if (loading)
			return;
		
		
		loadingImage.gameObject.SetActive (true);
		loading = true;

		PlayerPrefs.SetInt("currentLevel",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("randomMission",1);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("freeDriving",0);
		PlayerPrefs.Save ();

		Application.LoadLevel("Level1");
	}


	public void loadFreeDriving()
	{
		
		if (loading)
			return;
		
		
		loadingImage.gameObject.SetActive (true);
		loading = true;

		PlayerPrefs.SetInt("currentLevel",1);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("randomMission",0);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt("freeDriving",1);
		PlayerPrefs.Save ();

		Application.LoadLevel("Level1");
	}


	public void loadVehicleSelect()
	{
		Application.LoadLevel("VehicleSelect");
	}

}
