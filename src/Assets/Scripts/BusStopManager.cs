/*
 * Manages the passengers at one bus stop; ins points to whichever stop woke last. initPassengers
 * fills the passengers array in a row at the stop. The coroutines, started by callers, then carry
 * out a stop. loadSinglePassenger walks each passenger to the bus's "LoadingPos" child and hands
 * it to GameManager. unLoadSinglePassenger spawns arrivals at the bus's "UnloadingPos" child. Both
 * remove the stop indicator and set loaded, so each stop does this only once.
 * unloadRandomPassenger spawns extra passengers that are destroyed after 30 s and leaves loaded
 * unchanged.
 */
using UnityEngine;
using System.Collections;

public class BusStopManager : MonoBehaviour {

	public Transform[] passengerModels;
	public Transform[] passengers;

	public int minPassengers;
	public int maxPassengers;

	public static BusStopManager ins;

	public string busStopName;
	public string description;

	int passengerToLoad;
	int passengerToUnLoadRandom;
	bool loaded;
	bool bLastBusStop;

	Transform loadingPos;
	Transform unLoadingPos;


	void Awake(){
		ins = this;
	}

	// Use this for initialization
	void Start () {
		loaded = false;
		passengerToLoad = 0;
		bLastBusStop = false;
		showIndicator(false);
	}

	public void setLastBusStop(bool isLast){
		bLastBusStop = isLast;
		if(bLastBusStop) showIndicator(true);
	}

	public bool isLastBusStop(){
		return bLastBusStop;
	}

	public void showIndicator(bool bShow){
	
		if(transform.FindChild("BusStopIndicator") == null){
			Debug.Log("BusStopIndicator is null. Did you use same bus stop twice in the level?");
			return;
		}
		transform.FindChild("BusStopIndicator").gameObject.SetActive(bShow);
	}

	public void initPassengers(){

		showIndicator(true);

		// The integer Random.Range excludes its maximum, so the +1 makes it inclusive: min 2 and
		// max 5 give 2–5 passengers.
		int numPassengers = Random.Range(minPassengers,maxPassengers  + 1);

		passengers = new Transform[numPassengers];

		// Passengers stand 0.8 apart along the stop's right axis from −4, with a small random
		// forward offset. Models cycle from a random start index.
		float xPos = -4;
		int passengerIndex = Random.Range(0,passengerModels.Length);
		for(int i=0;i<numPassengers;i++){
			Vector3 rightVec = transform.right * xPos;
			Vector3 forwVec = transform.forward * Random.Range(-0.6f,0.85f);
			Vector3 pos = transform.position;
			pos = pos + rightVec + forwVec;
			Transform pass = Instantiate(passengerModels[passengerIndex], new Vector3(pos.x,pos.y + 0.1f,pos.z), transform.rotation) as Transform;
			if(pass != null){
				passengers[i] = pass;
				xPos+=0.8f;
			}
			passengerIndex ++;
			if(passengerIndex > passengerModels.Length - 1){
				passengerIndex = 0;
			}
		}
		
	}

	/// <summary>
	/// initPassengers must run first, because this reads the passengers array. It skips the last
	/// stop and any stop already loaded.
	/// </summary>
	public IEnumerator loadSinglePassenger(){
		if(loaded) yield break;
		if(bLastBusStop) yield break;
		passengerToLoad = 0;
		yield return new WaitForSeconds(0.5f);

		loadingPos = GameManager.ins.getBus().FindChild("LoadingPos");
		while(passengerToLoad < passengers.Length){

			// Every 0.1 s the walk command is reissued until the passenger is within 2.3 units of
			// LoadingPos. A destroyed passenger skips the wait and is passed on as null.
			while(passengers[passengerToLoad] != null && (loadingPos.position - passengers[passengerToLoad].transform.position).magnitude > 2.3f){
				passengers[passengerToLoad].GetComponent<PassengerController>().walkToTarget(loadingPos);
				yield return new WaitForSeconds(0.1f);
			}
			if(passengers[passengerToLoad] != null){
				passengers[passengerToLoad].GetComponent<PassengerController>().sleep();
				passengers[passengerToLoad].GetComponent<PassengerController>().Idle();
			}
			GameManager.ins.OnSinglePassengerLoaded(passengers[passengerToLoad]);
			passengers[passengerToLoad] =  null;
			passengerToLoad++;
			yield return new WaitForSeconds(0.1f);
		}	

		GameManager.ins.OnPassengersLoaded();
		Transform indicator = transform.FindChild("BusStopIndicator");
		if(indicator) Destroy(indicator.gameObject);
		loaded = true;
	}

	/// <summary>
	/// passengerToLoad is the same counter that loading uses. With numPassengers 0, this only waits
	/// 1 s and then finishes the stop.
	/// </summary>
	public IEnumerator unLoadSinglePassenger(int numPassengers){
		if(loaded) yield break;
		passengerToLoad = 0;
		yield return new WaitForSeconds(1f);
		float xPos = -4;
		int passengerIndex = Random.Range(0,passengerModels.Length);
		
		while(passengerToLoad < numPassengers){
			GameManager.ins.OnSinglePassengerUnLoaded();
			xPos+=0.8f;
			putSinglePassenger(xPos,passengerIndex,0);
			passengerToLoad++;
			passengerIndex ++;
			if(passengerIndex > passengerModels.Length - 1){
				passengerIndex = 0;
			}
			yield return new WaitForSeconds(0.5f);
		}
		
		GameManager.ins.OnPassengersUnLoaded();
		Transform indicator = transform.FindChild("BusStopIndicator");
		if(indicator) Destroy(indicator.gameObject);
		loaded = true;
	}

	public IEnumerator unloadRandomPassenger(int numPassengers){
		passengerToUnLoadRandom = 0;
		float xPos = -4;
		int passengerIndex = Random.Range(0,passengerModels.Length);

		while(passengerToUnLoadRandom < numPassengers){
			
			xPos+=0.8f;
			putSinglePassenger(xPos,passengerIndex,30);
			passengerToUnLoadRandom++;
			passengerIndex ++;
			if(passengerIndex > passengerModels.Length - 1){
				passengerIndex = 0;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Each arrival appears 0.15–2.5 units in front of UnloadingPos. A destroyTime of 0 or less
	/// keeps it in the scene.
	/// </summary>
	void putSinglePassenger(float xPos, int passengerIndex,float destroyTime){
		unLoadingPos = GameManager.ins.getBus().FindChild("UnloadingPos");

		Vector3 pos = unLoadingPos.position;
		pos += unLoadingPos.forward * Random.Range(0.15f,2.5f);
		
		Transform pass = Instantiate(passengerModels[passengerIndex], new Vector3(pos.x,pos.y ,pos.z), unLoadingPos.rotation) as Transform;
		
		pass.GetComponent<PassengerController>().walkAfterUnload();
		if(destroyTime > 0) Destroy(pass.gameObject,destroyTime);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
