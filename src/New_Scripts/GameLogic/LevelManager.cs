/*
 * Keeps per-level arrays of stop lists, images, intro texts and time limits, and walks a cursor
 * through the current level's bus stops. Levels are numbered from 1 and read from index level
 * minus one. In random mission mode, slot 0 is overwritten and used for every level.
 * getNextBusStop advances the cursor and caches the stop after it, and isLastBusStop reads only
 * that cache, so it reflects the most recent getNextBusStop call.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {

	public LevelBusStops[] levelBusStops;
	public Sprite[] levelImages;
	public string[] levelStrings;
	public float[] levelTime;

	public int levelCount;

	public bool randomMission;

	/// <summary>
	/// Index of the next stop to hand out; set to 0 only in Start.
	/// </summary>
	private int currentBusStopIndex;
	private Transform currentBusStop;
	private Transform nextBusStop;
	private int currentLevel;

	public static LevelManager ins;

	void Awake ()
	{
		ins = this;
	}


	void Start () 
	{
		currentBusStopIndex = 0;
	}



	/// <summary>
	/// Replaces the level-1 entries with random mission data. The time limit is 15 * 60 = 900.
	/// </summary>
	public  void initRandomMission()
	{
		randomMission = true;
		levelBusStops [0].initRandomMission ();
		levelTime [0] = 15 * 60f;
		levelImages [0] = null;
		levelStrings [0] = "Being a Spare Driver is a tough job. You never know which bus stop comes next, everytime you will have a different line. Your duty will be helping other drivers in your team, visiting the bus stops where they can't be there in time. Our center will update your GPS and direct you to the busiest bus stops in order to keep up the good service for customers. The greatest challenge is to find your direction against time.";
	}


	/// <summary>
	/// Ignores its argument and uses the level stored by the last getNextBusStop call.
	/// </summary>
	public int getBusStopCount(int icurrentLevel)
	{

		if (randomMission)
			return levelBusStops [0].getLength ();

		return levelBusStops [currentLevel - 1].getLength ();
	}


	public int getCurrentBusStopIndex()
	{
		return currentBusStopIndex;
	}


	public int getCurrentLevel()
	{
		return currentLevel;
	}


	/// <summary>
	/// Example with 3 stops and the cursor at 2: returns stop 2, moves the cursor to 3 and leaves
	/// nextBusStop null. A further call returns null.
	/// </summary>
	public Transform getNextBusStop(int icurrentLevel)
	{
		currentLevel = icurrentLevel;

		currentBusStop = null;
		nextBusStop = null;

		if (randomMission) 
		{
			if(currentBusStopIndex < levelBusStops[0].getLength())
				currentBusStop = levelBusStops [0] [currentBusStopIndex++];

			if(currentBusStopIndex < levelBusStops[0].getLength())
				nextBusStop = levelBusStops [0] [currentBusStopIndex];

			return currentBusStop;
		}


		if(currentBusStopIndex < levelBusStops[currentLevel - 1].getLength())
			currentBusStop = levelBusStops [currentLevel - 1] [currentBusStopIndex++];
		

		if(currentBusStopIndex < levelBusStops[currentLevel - 1].getLength())
			nextBusStop = levelBusStops [currentLevel - 1] [currentBusStopIndex];
		

		return currentBusStop;
	}


	/// <summary>
	/// The argument is unused; true also before any stop has been fetched.
	/// </summary>
	public bool isLastBusStop(int icurrentLevel)
	{
		if (nextBusStop == null)
			return true;
		else
			return false;

	}



	public float getLevelTime(int icurrentLevel)
	{
		if (randomMission) {
			return levelTime [0];	
		}


		// Unlike getBusStopCount, this uses the argument as the level number.
		return levelTime [icurrentLevel - 1];
	}



	void Update ()  
	{
	
	}
}
