/*
 * Serializable list of bus-stop transforms with an indexer. initRandomMission replaces it with
 * five stops picked from BusStop1-BusStop76.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class LevelBusStops
{

	public Transform[] busStops;


	public Transform this[int index]
	{
		get{ return busStops[index];}
		set{ busStops[index] = value;}
	}


	public int getLength()
	{
		return busStops.Length;
	}




	public  void initRandomMission()
	{
		busStops = new Transform[5];

		int index = Random.Range (1, 77);
		busStops [0] = GameObject.Find ("BusStop"+index).transform;



		for (int i = 1; i < 5; i++) 
		{
			// Advances 3-7 stops and wraps to 1 past 76: 74 plus 5 gives 79, which is reset to 1.
			index += Random.Range(3,8);
			if (index > 76)
				index = 1;

			busStops [i] = GameObject.Find ("BusStop"+index).transform;
		}



	}






}
