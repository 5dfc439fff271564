/*
 * Overlay that shows or hides a background image and its child label together, with fixed text for
 * loading or unloading passengers. It starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour {

	private Image image;
	private Text text;

	public static LoadingText ins;

	/// <summary>
	/// Publishes the instance so other scripts can reach it through ins.
	/// </summary>
	void Awake () 
	{
		ins = this;
	}



	void Start () 
	{
		image = GetComponent<Image>();
		text = transform.FindChild ("Text").GetComponent<Text>();

		image.enabled = false;
		text.enabled = false;
	}

	public void showLoading(bool bshow)
	{
		image.enabled = bshow;
		text.enabled = bshow;
		text.text = "Loading Passengers...";
	}
	public void showUnloading(bool bshow)
	{
		image.enabled = bshow;
		text.enabled = bshow;
		text.text = "Last stop.\nUnloading Passengers...";
	}


	void Update ()  
	{

	}
}
