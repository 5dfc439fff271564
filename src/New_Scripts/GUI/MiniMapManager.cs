/*
 * Drives a minimap. Once per second while the game is running, it rotates the map image by the
 * bus's heading, places a marker above the bus and another near the current stop, and pulses the
 * stop marker. Visibility is saved in the showMiniMap pref and flipped by toggleMiniMap.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMapManager : MonoBehaviour {

	public RawImage miniMapImage;


	private float updateTime;
	private Transform bus;
	private Transform miniMapBus;
	private Transform miniMapBusStop;
	private Vector3 miniBusStopScale;
	private Vector3 miniBusScale;
	private int scaleDirBus;
	private int scaleDirBusStop;
	private bool miniMapEnabled;

	public static MiniMapManager ins;



	void Awake ()
	{
		ins = this;

	}
	void Start () 
	{
		updateTime = 0f;
		scaleDirBus = 0;
		// Starting at 1 makes the first pulse tick set the base scale. Later ticks alternate
		// between 1.2x and the base scale.
		scaleDirBusStop = 1;
		initMiniMap ();
		initBus ();
		initMiniMapBus ();
		initMiniMapBusStop ();

	}
	
	private void initMiniMap()
	{
	
		// ToString writes True or False and bool.Parse ignores case, so the value saved by
		// toggleMiniMap reads back correctly.
		miniMapEnabled = bool.Parse(PlayerPrefs.GetString("showMiniMap", "true"));

		miniMapImage.gameObject.SetActive (miniMapEnabled);

	}



	private void initBus()
	{
		bus = GameManager.ins.getBus ();
	}


	private void initMiniMapBus()
	{
		miniMapBus = GameObject.Find ("MiniMapPlayerBus").transform;
		miniBusScale = miniMapBus.localScale;
		
	}


	private void initMiniMapBusStop()
	{
		miniMapBusStop = GameObject.Find ("MiniMapBusStop").transform;
		miniBusStopScale = miniMapBusStop.localScale;
		
	}


	private void flushBusStop()
	{

		if (GameManager.ins.state != GameManager.State.Running)
			return;


		if(GameManager.ins.freeDriving)
		{
			if(miniMapBusStop.gameObject.activeSelf)
				miniMapBusStop.gameObject.SetActive(false);
			return;
		}


		if (scaleDirBusStop == 0)
		{
			miniMapBusStop.localScale = miniBusStopScale * 1.2f;
		}
		else
		{
			miniMapBusStop.localScale = miniBusStopScale;
		}



		
		scaleDirBusStop++;
		if(scaleDirBusStop > 1)
			scaleDirBusStop = 0;
	}



	private void flushBus()
	{
		
		if (GameManager.ins.state != GameManager.State.Running)
			return;
		
		
		if (scaleDirBus == 0)
		{
			miniMapBus.localScale = miniBusScale * 1.2f;
		}
		else
		{
			miniMapBus.localScale = miniBusScale;
		}
		
		
		
		scaleDirBus++;
		if(scaleDirBus > 1)
			scaleDirBus = 0;
	}





	private void updateMap()
	{

		if (!miniMapEnabled)
			return;


		// updateTime starts at 0, so the first frame updates. It is advanced only at the end, so
		// frames that return early while the game is not running keep rechecking.
		if (updateTime > Time.time)
			return;

		if (GameManager.ins.state != GameManager.State.Running)
			return;


		// References still null from Start are looked up again here.
		if (bus == null)
			initBus ();

		if (miniMapBus == null)
			initMiniMapBus ();

		if (miniMapBusStop == null)
			initMiniMapBusStop ();


		miniMapImage.rectTransform.eulerAngles = new Vector3(miniMapImage.rectTransform.eulerAngles.x,miniMapImage.rectTransform.eulerAngles.y,bus.eulerAngles.y * 1);

		Transform busStop = GameManager.ins.getCurrentBusStop ();



		flushBusStop ();


		miniMapBus.position = new Vector3 (bus.position.x, 825, bus.position.z);

		if (busStop != null)
		{
			miniMapBusStop.position = new Vector3(busStop.position.x, 820, busStop.position.z);
			// Shifts the marker 40 units against the stop's forward: a stop at (100, y, 200)
			// facing +z gives a marker at (100, 820, 160).
			miniMapBusStop.position += busStop.transform.forward * -40f;
		}




		updateTime = Time.time + 1f;

	}


	public void toggleMiniMap ()
	{

		miniMapEnabled = !miniMapEnabled;

		miniMapImage.gameObject.SetActive (miniMapEnabled);
		PlayerPrefs.SetString("showMiniMap", miniMapEnabled.ToString()); 
		PlayerPrefs.Save(); 

	}






	void Update ()  
	{
	
		updateMap ();
	}
}
