/*
 * Shows or hides the level intro window, filled with the text and image LevelManager holds for the
 * current level. When no window is shown because of free driving or an empty level text,
 * GameManager is put straight into the Started state.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartupWindow : MonoBehaviour {

	public Image windowBackground;
	public Image levelImage;

	public Text levelText;
	public Text titleText;

	public Button acceptButton;

	private bool status;

	public static StartupWindow ins;
	
	void Awake ()
	{
		ins = this;
	}
	
	
	void Start () 
	{
		status = false;
		windowBackground.gameObject.SetActive (false);
	}


	
	public void show(bool bshow)
	{
		// Calling with the state already shown does nothing, so repeated calls are cheap.
		if (status == bshow)
			return;
		
		// In free driving the window is always hidden and the game started, whatever bshow asks.
		if (GameManager.ins.freeDriving) 
		{
			windowBackground.gameObject.SetActive (false);
			status = false;
			GameManager.ins.setState(GameManager.State.Started);
			return;
		}
		
		if (bshow) 
		{		
			// Levels count from 1 and the arrays from 0, so level 3 reads index 2; anything below
			// index 0 is clamped to 0.
			int lev = GameManager.ins.getCurrentLevel()-1;
			if(lev < 0) lev = 0;
			string title = "Level: " + GameManager.ins.getCurrentLevel();

			if(GameManager.ins.randomMission)
			{
				lev = 0;
				title = "Spare Driver";
			}

			
			Color c = new Color (0, 1, 0);
			titleText.color = c;				
			titleText.text = title;


			levelText.text = LevelManager.ins.levelStrings [lev];
			

			// At index 9, an empty text is replaced by a fixed notice until the
			// randomMissionActivated preference is set.
			if(levelText.text == string.Empty && lev == 9 && PlayerPrefs.GetInt("randomMissionActivated",0) == 0)
			{
				levelText.text = "Things are getting serious. Spare Driver mode is now activated and you will be in unlimited challenging missions. Check out the Level Selection menu for details.";
			}





			levelImage.sprite = LevelManager.ins.levelImages [lev];
			if(levelImage.sprite == null)
			{
				levelImage.gameObject.SetActive (false);

			}


			// A level with no intro text skips the window and starts play at once.
			if(levelText.text == string.Empty)
			{
				bshow = false;
				GameManager.ins.setState(GameManager.State.Started);
			}
		}
		
		
		windowBackground.gameObject.SetActive (bshow);
		status = bshow;
		
	}
	

	void Update ()  
	{
	
	}
}
