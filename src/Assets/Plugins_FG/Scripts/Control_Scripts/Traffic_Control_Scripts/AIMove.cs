/*
 * Moves one traffic car around a looped array of waypoint transforms, driven from Update while the
 * game state is Running. Start turns the inspector speed into a target speed, sets current speed
 * to zero, puts the car on a free waypoint, hides it at height 1000 and delays its start at
 * random. Each frame nextWayPoint holds the car hidden or frozen depending on the start time and
 * its distance to the player bus. Otherwise it picks a lane, asks AICollision for a collision,
 * then brakes, waits or accelerates toward a point beside the current waypoint. Outside callers
 * change bStop, moveTime and the lane timers, and nextWayPoint reads them on the next frame.
 */
using UnityEngine;
using System.Collections;

public class AIMove : MonoBehaviour {

	public Transform [] wayPoints;
	public bool reverse;
	public float speed;
	float realSpeed;

	int currentWayPoint;

	float turnSpeed = 2.0f;

	bool bStop;

	Vector3 targetLookAtPoint;

	float moveTime;

	float collisionTime;

	Vector3 rightLane;

	float trafficLightsCounter;

	bool collision;

	float busLaneTime,nextBusLaneTime;

	float laneChangeTime;

	float wayPointRotateTime;

	float wayPointStartTime;

	Transform playerBus;

	AICollision aiCol;

	float cloneTime;

	bool started;

	void Start(){
		started = false;
		bStop = false;
		currentWayPoint = Random.Range(0,wayPoints.Length);
		// The target is 1.8 times the inspector value (10 gives 18), and speed restarts at 0 so
		// smoothAccel builds it up.
		realSpeed = this.speed*1.8f;
		speed = 0;
		initPlayerBus();
		placeCar();
		moveTime = 0;
		collisionTime = 0;
		trafficLightsCounter = 0;
		collision = false;
		busLaneTime = 0; nextBusLaneTime = 0;
		laneChangeTime = 0;
		wayPointRotateTime = 0;
		// nextWayPoint keeps the car hidden at height 1000 until this time, which is 0–10 s after
		// Start.
		wayPointStartTime = Time.time + Random.Range(0f,10f);
		selectLane();
		aiCol = GetComponent<AICollision>();
	}


	public void setCurrentWayPoint(int wp){
		currentWayPoint = wp;
	}

	public void setCloneTime(float cTime){
		this.cloneTime = cTime;
	}


	/// <summary>
	/// Cars named "Clone" return at once, so clones never spawn clones. Otherwise four clones (i =
	/// 1..4) are made about 2 s apart, hidden at height 1000 on the same waypoint index.
	/// </summary>
	IEnumerator initTrafficDensity(){
		if(transform.name == "Clone") yield break;	
		if(speed < realSpeed * 0.5f) yield return new WaitForSeconds(1.0f);

		for(int i=1;i<5;i++){
			Transform clone = Instantiate(this.transform,transform.position,transform.rotation) as Transform; 
			clone.position = new Vector3(transform.position.x,1000,transform.position.z);
			clone.name = "Clone";
			clone.GetComponent<AIMove>().setCloneTime(Time.time + 30);
			clone.GetComponent<AIMove>().setCurrentWayPoint(currentWayPoint);
			yield return new WaitForSeconds(1f + Random.Range(1.0f,1.0f));
		}
	}

	void initPlayerBus(){
		playerBus = GameManager.ins.getBus();
	}

	/// <summary>
	/// Casts down from 15 above and 5 behind the waypoint, over 20 units, for another car. If that
	/// spot is taken it scans every waypoint in order and takes the first free one. If none is free
	/// it uses a random waypoint with up to ±50 of offset. The car ends at height 1000 so it stays
	/// hidden until started.
	/// </summary>
	void placeCar(){
		bool placed = false;
		
		if(!placed){
			transform.position = wayPoints[currentWayPoint].position;
			transform.rotation = wayPoints[currentWayPoint].rotation;		
		
			Vector3 pos = transform.position + new Vector3(0,15,0)  + transform.forward * -5f;
			Vector3 dwn = transform.up * -1;
							 
			RaycastHit hit = GetComponent<AICollision>().getClosestColliderCar(pos,dwn,20.0f);
		
			if(hit.collider == null){
				placed = true;
			} 
			
			if(!placed){
				for(int i=0;i<wayPoints.Length;i++){
					transform.position = wayPoints[i].position;
					pos = transform.position + new Vector3(0,15,0)  + transform.forward * 1f;
					dwn = transform.up * -1;
					hit = GetComponent<AICollision>().getClosestColliderCar(pos,dwn,20.0f);
					if(hit.collider == null){
						placed = true;
						currentWayPoint = i;
						transform.position = wayPoints[currentWayPoint].position;
						transform.rotation = wayPoints[currentWayPoint].rotation;
						break;
					} 		
				}
			}	
		}
		if(!placed){
			currentWayPoint = Random.Range(0,wayPoints.Length);
			transform.position = wayPoints[currentWayPoint].position + new Vector3(Random.Range(-50f,50f),0,Random.Range(-50f,50f));
			transform.rotation = wayPoints[currentWayPoint].rotation;	
			placed = true;
		}
		
		if(reverse){
			transform.eulerAngles+= new Vector3(0,180,0);
		}
		
		transform.position = new Vector3(transform.position.x, 1000 ,transform.position.z);
	}

	public float getRealSpeed(){
		return realSpeed;
	}

	public float getSpeed(){
		return speed;
	}

	public void stopSlowly(){
		bStop = true;
	}

	public void stop(){
		bStop = true;
		// Speed drops to 60% only while it is above 60% of realSpeed: with realSpeed 18, speed 15
		// becomes 9, but 10 is left as it is.
		if(speed <= realSpeed * 0.6f) return;
		speed = speed * 0.6f;
	}

	public void stopAtRedLight(){
		bStop = true;
	}

	public void startMove(){
		bStop = false;
		
	}

	/// <summary>
	/// This acts only while the car is stopped and the last timer has run out. bStop is cleared at
	/// once, but nextWayPoint keeps braking until moveTime passes.
	/// </summary>
	public void startMoveInTime(float mt){
		if(!bStop) return;
		if(moveTime > Time.time)
			return;
		moveTime = Time.time + mt;
		startMove();
	}

	public float getCollisionTime(){
		return collisionTime;
	}

	public void setCollisionTime(float ct){
		collisionTime = ct;
	}

	void turnToWayPoint(){
		// A collision sets a one-second window in which nextWayPoint turns the car but does not
		// move it forward.
		if(collision) wayPointRotateTime = Time.time + 1.0f;

		// This flattens the shared waypoint transform itself to yaw only, so its right vector lies
		// flat.
		wayPoints[currentWayPoint].eulerAngles = new Vector3(0,wayPoints[currentWayPoint].eulerAngles.y,0);
		
		rightLane = wayPoints[currentWayPoint].position;
		// The lane point is 4.2 to the right of the waypoint, or 10 while a bus-lane period runs.
		// It goes to the left when reverse is set.
		float laneOffset = 4.2f;
		if(busLaneTime > Time.time){
			laneOffset = 10;	
		}
		if(reverse){
			rightLane += wayPoints[currentWayPoint].right  * -laneOffset;
		}else{
			rightLane += wayPoints[currentWayPoint].right  * laneOffset;		
		}
		rightLane.y = 0.3f;

		targetLookAtPoint = rightLane - transform.position;
		targetLookAtPoint = new Vector3(targetLookAtPoint.x,transform.position.y,targetLookAtPoint.z);
		targetLookAtPoint.Normalize();

		turnSpeed = 2;

		// Heading turns toward the lane point at a rate of 2 × deltaTime per frame, and then only
		// yaw is kept.
		targetLookAtPoint = Vector3.Slerp(transform.forward,targetLookAtPoint,Time.deltaTime * turnSpeed);
		targetLookAtPoint += transform.position;

		transform.LookAt(targetLookAtPoint);

		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
	}

	public void setTrafficLightsCounter(float counter){
		trafficLightsCounter = counter;
		// Values of 2 or less become 28. The value later sets the wait at a light to 15 − counter
		// × 0.5: 28 gives 1 s and 10 gives 10 s.
		if(trafficLightsCounter <= 2) trafficLightsCounter = 28;
	}

	void smoothBrake(){
		turnToWayPoint();
		
		if(speed > 10) speed = 10;
		
		// Speed is capped at 10, then decays each frame. At deltaTime 0.02 the factor is 0.97, so
		// 10 becomes 9.7.
		speed *= (0.98f - Time.deltaTime*0.5f);
			
		float step =  speed * Time.deltaTime;
      	transform.position = Vector3.MoveTowards(transform.position,transform.position + transform.forward, step);

      	// collisionTime grows only while the car is nearly stopped and colliding. After 60 s of
      	// that, the car respawns near a random waypoint with a random yaw.
      	if(collisionTime > 60){
      		currentWayPoint = Random.Range(0,wayPoints.Length);
			transform.position = wayPoints[currentWayPoint].position + new Vector3(Random.Range(-10f,10f),0,Random.Range(-10f,10f));
			transform.eulerAngles = new Vector3(0,Random.Range(0f,180f),0);
      	}
	}

	void smoothAccel(){
		if(speed < realSpeed){
			// Speed grows by 15% of realSpeed per second, so it takes about 6.7 s from rest. The
			// last step can overshoot realSpeed a little.
			speed += realSpeed * Time.deltaTime * 0.15f;
		}		
	}

	void checkCollision(){
		collision = aiCol.checkCollision();
	}

	void selectLane(){
		if(nextBusLaneTime < Time.time){
			// The integer range is 0–9, so values 6–9 give a 40% chance of a 60–180 s bus-lane
			// period. The next roll comes 60–180 s later.
			int rand = Random.Range(0,10);
			if(rand > 5)
				busLaneTime = Time.time + Random.Range(60f,180f);
			
			nextBusLaneTime = Time.time + Random.Range(60f,180f);
		}
	}

	public void changeLane(){
		
		// Lane changes are limited to one every 20 s. Each call toggles the bus-lane period on or
		// off.
		if(laneChangeTime > Time.time){
			return;
		}
		if(busLaneTime > Time.time){
			busLaneTime = 0;
			nextBusLaneTime = Time.time + Random.Range(60f,180f);
		}else{
			busLaneTime = Time.time + Random.Range(60f,180f);
			nextBusLaneTime = Time.time + Random.Range(60f,180f);
		}
		laneChangeTime = Time.time + 20;
	}

	float getPlayerBusDistance(){
		if(playerBus == null) initPlayerBus();
		return (playerBus.position - transform.position).magnitude;
	}

	public float getWayPointStartTime(){
		return wayPointStartTime;
	}

	void nextWayPoint(){

		if(wayPoints.Length == 0) return;
	
		if(playerBus == null) initPlayerBus();
		
		// Before starting, the car stays at height 1000, and its start keeps moving 1 s later
		// while the player bus is within 1100. This means cars appear only out of the player's
		// range.
		if(wayPointStartTime > Time.time && !started){
			transform.position = new Vector3(transform.position.x, 1000 ,transform.position.z);
			if(getPlayerBusDistance() < 1100.0f){
				wayPointStartTime = Time.time + 1.0f;
			}
			return;
		}else if(wayPointStartTime < Time.time && !started){
			transform.position = new Vector3(transform.position.x, 0.3f ,transform.position.z);
			started = true;
		}else if(wayPointStartTime > Time.time && started){
			transform.position = new Vector3(transform.position.x, 0.3f ,transform.position.z);
			return;
		}

		// Beyond 1200 from the bus, the started car is frozen for another 0–5 s through the third
		// branch above.
		if(getPlayerBusDistance() > 1200.0f && started){
			wayPointStartTime = Time.time + Random.Range(0f,5f);	
			return;
		}
				
		selectLane();
		
		checkCollision();

		if(speed < 1.0f && collision){
			collisionTime+=Time.deltaTime;
		}
		if(!collision){
			startMove();
		}
	
		// The order matters here: a stop or a pending move timer brakes first, and an unresolved
		// collision simply holds the car.
		if(bStop){
			smoothBrake();
			return;
		}else if(moveTime > Time.time){
			smoothBrake();
			return;
		}else if(collision){
			return;
		}
		
		smoothAccel();

		// The waypoint counts as reached when it is less than one frame's travel away.
		if( Vector3.Distance(rightLane,transform.position) < Time.deltaTime * speed){
		
			if(reverse){
				// At a traffic-light waypoint the index still moves past it, but the car stops and
				// is set to restart after 15 − counter × 0.5 seconds.
				if(wayPoints[currentWayPoint].CompareTag("WaitTrafficLightReverse")){
					currentWayPoint = (currentWayPoint + wayPoints.Length - 1) % wayPoints.Length;

					stop();
					stopSlowly();
					collisionTime = 0;
					startMoveInTime(15f - trafficLightsCounter * 0.5f);
					trafficLightsCounter = 0;
					return;
				}
				currentWayPoint --;
			}else{
				if(wayPoints[currentWayPoint].CompareTag("WaitTrafficLight")){
					currentWayPoint = (currentWayPoint + 1) % wayPoints.Length;

					stop();
					stopSlowly();
					collisionTime = 0;
					startMoveInTime(15f - trafficLightsCounter * 0.5f);
					trafficLightsCounter = 0;
					return;
				}
				currentWayPoint ++;
			}
			// This wraps the index in both directions: Length becomes 0 and −1 becomes the last
			// index.
			if(currentWayPoint == wayPoints.Length){
				currentWayPoint = 0;
			}else if(currentWayPoint == -1){
				currentWayPoint = wayPoints.Length -1;
			}
		}
		
		turnToWayPoint();
		
		float step =  speed * Time.deltaTime;
		
		// Forward motion is skipped during the post-collision turn window. Moving also clears
		// collisionTime.
		if(wayPointRotateTime < Time.time){
      		transform.position = Vector3.MoveTowards(transform.position, rightLane, step);
      		collisionTime = 0;
      	}

      	transform.position = new Vector3(transform.position.x, 0.3f, transform.position.z);		
	}

	void Update () {
		if(GameManager.ins.state == GameManager.State.Running){
			nextWayPoint();
		}else if(GameManager.ins.state == GameManager.State.MainMenu){
			// In the main menu, speed is zeroed. Other non-running states leave the car frozen
			// without changing it.
			speed = 0;
		}
	}
}
