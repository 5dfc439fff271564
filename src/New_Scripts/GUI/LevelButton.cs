/*
 * Tracks whether one level button is locked and shows or hides its lock overlay to match.
 * setLocked and setUnLocked keep the flag and the overlay in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {

	public Image lockedImage;
	public Image image;
	

	private bool locked;

	
	void Start () 
	{
		locked = false;
	}



	void Update ()    {


	}


	
	public void setLocked()
	{
		lockedImage.gameObject.SetActive (true);
		locked = true;
	}



	public void setUnLocked()
	{
		lockedImage.gameObject.SetActive (false);
		locked = false;
	}


	public bool isLocked()
	{

		return locked;
	}









}
