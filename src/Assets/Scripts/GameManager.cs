/*
 * Runs one bus-driving session: it spawns the chosen bus at the level's start point, passes HUD
 * input (steering, gas, brake, gear, doors, turn signals, camera look) to the bus through
 * SendMessage, and drives a per-frame state machine from Update. A session moves from
 * StartupWindow to Started (via startGame), then Running, then Success or Failed. Bus stop
 * triggers call busStopEnter, busStopStay and busStopExit. Once both parking spots are occupied,
 * startLoadingPassengers runs coroutines on the stop's BusStopManager, which call back
 * OnSinglePassengerLoaded and OnPassengersLoaded (or the unload versions). Session money and XP
 * are kept apart from the totals read from PlayerPrefs, and saveStats adds them together. Awake
 * publishes the instance through the static ins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using GoogleMobileAds.Api;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Update only acts on Started, Running, Success and Failed. In Paused, StartupWindow or
	/// MainMenu it still handles input, camera and pointer, but runs no state handler.
	/// </summary>
	public enum State {
		Paused,
		StartupWindow,
		Started,
		Running,
		Success,
		Failed,
		MainMenu
	};

	/// <summary>
	/// Holds the state before the last real change, so restorePreviousState can swap back after a
	/// pause.
	/// </summary>
	private State prevState;
	public State state;

	/// <summary>
	/// Prefabs indexed by the "selectedVehicle" pref; initBus instantiates buses[selectedBus].
	/// </summary>
	public Transform[] buses;
	public Transform busStopPointer;
	public AudioClip turnSignal;

	/// <summary>
	/// Mirror what was last sent to the bus. startBrake returns early while bBrake is set, so
	/// repeated calls send nothing.
	/// </summary>
	private bool bAccel;
	private bool bBrake;

	private GameObject startPoint;
	private Transform bus;
	private Transform busDoors;
	private Transform brakeLampL;
	private Transform brakeLampR;
	private Transform signalLampL;
	private Transform signalLampR;
	private Transform brakeLampL2;
	private Transform brakeLampR2;
	private Transform signalLampL2;
	private Transform signalLampR2;
	private Transform reverseLampL;
	private Transform reverseLampR;
	private int selectedBus;

	// gear
	private int gear;
	private GameObject gearForwardImage;
	private GameObject gearBackwardImage;

	//doors
	private GameObject doorOpenImage;
	private GameObject doorCloseImage;
	private GameObject doorButtonAlertImage;

	//turn signal
	private Button leftSignalButton;
	private Button rightSignalButton;

	//damage
	private Image damageBar;

	//steer left && right buttons
	private Image steerLeftImage;
	private Image steerRightImage;

	//camera
	private Camera cam;
	private bool camLookLeft;
	private bool camLookRight;
	/// <summary>
	/// After a look button is released, the camera eases back to forward until this time (5 seconds
	/// later); stopLook does nothing after it.
	/// </summary>
	private float lookStopTime;

	//bus stop time, parking spots
	private int parkingSpots;
	/// <summary>
	/// True while a stop's load or unload coroutines run. It blocks the doors and acceleration, and
	/// keeps the timer from failing the level.
	/// </summary>
	private bool loadingPassengers;
	/// <summary>
	/// money and xp are earned this session; savedMoney and savedXP are read from PlayerPrefs at
	/// Start. The HUD always shows their sum.
	/// </summary>
	public int money;
	public int savedMoney;
	public int xp;
	public int savedXP;
	public int trafficViolationMoney;
	public int trafficViolationXP;
	/// <summary>
	/// Earliest time another speed violation may be charged; each charge sets it 30 seconds ahead.
	/// </summary>
	private float speedLimitTime;
	private bool doorOpened;
	private bool canLoadPassenger;
	private bool doorAlerting;
	private bool bSignalLeft;
	private bool bSignalRight;
	/// <summary>
	/// Set by a blink coroutine after its first tick, and a new blink coroutine exits at once while
	/// it is set. The stop*Signal methods clear it so the next signal can start.
	/// </summary>
	private bool bTurnSignal;
	/// <summary>
	/// Set when steering passes about 0.4 while moving. When steering returns to centre, both
	/// signals are cancelled and the lock clears.
	/// </summary>
	public bool bSignalLock = false;
	private BusStopManager currentBusStopManager;
	private int currentLevel;
	private int currentBusStopIndex;
	private Transform currentBusStop;
	private Transform nextBusStop;
	/// <summary>
	/// Throttles pointToBusStop to one update per 0.005 seconds.
	/// </summary>
	private float busStopPointerTime;
	private int passengersLoaded;
	private int busStopsCompleted;
	/// <summary>
	/// Set when the stop just fetched is the level's last one; startLoadingPassengers then unloads
	/// instead of loading.
	/// </summary>
	private bool bLastBusStop;
	/// <summary>
	/// Each flag tracks one of the stop's two trigger spots; loading needs both set.
	/// </summary>
	private bool bParkingSpot1;
	private bool bParkingSpot2;
	/// <summary>
	/// Seconds left in the level, counted down in onGameRunning.
	/// </summary>
	private float timer;
	/// <summary>
	/// Next time the HUD timer text may refresh (every 0.5 seconds).
	/// </summary>
	private float timerUpdateTime;

	//harsh braking time
	private float brakeTime = 0.0f;
	/// <summary>
	/// Cooldown end for the harsh-braking penalty (10 seconds after each charge).
	/// </summary>
	private float nextHarshBrakeTime = 0.0f;

	private GameObject gas;
	private GameObject brake;

	//damage
	public float damage = 0.0f;
	/// <summary>
	/// Cooldown end for crash damage; giveDamage ignores hits for 5 seconds after one counts.
	/// </summary>
	private float nextDamageTime = 0.0f;

	//steering
	/*
	 * 0 : mobile phone's accelerometer to turn
	 * 1 : button steering
	 * 2 : steering wheel
	 */
	public float steer = 0.0f; 
	public bool randomMission = false;
	public bool freeDriving = false;
	/// <summary>
	/// Read from the "SteeringControl" pref at Start, defaulting to 2.
	/// </summary>
	public int steeringControl;

	/// <summary>
	/// The button flags are held by the steer buttons and the Wheel flags by the steering wheel.
	/// resetSteer only decays steer while all four are false.
	/// </summary>
	public bool bSteerLeft = false;
	public bool bSteerRight = false;
	public bool bSteerLeftWheel = false;
	public bool bSteerRightWheel = false;

	//collider
	private Collider col;

	//play time - other
	private float timePlayed;
	/// <summary>
	/// The Success and Failed handlers run every frame; this makes timePlayed get written to
	/// PlayerPrefs once per session.
	/// </summary>
	private bool timeSaved = false;

	//Ads
	private bool fullScreenAdsShown = false;
	/// <summary>
	/// Makes showBanner call Show only once, though the result handlers call it every frame.
	/// </summary>
	private bool bannerShown = false;
	private InterstitialAd interstitial = null;
	private BannerView bannerView = null;
	
	private string androidBannerID;
	private string androidInterstitialID;
	private string iosBannerID;
	private string iosInterstitialID;

	/// <summary>
	/// Scales how fast the steer buttons turn, from the "SteeringSensitivity" pref.
	/// </summary>
	private float steeringSensitivity = 1.0f;

	/// <summary>
	/// Single scene instance, assigned in Awake.
	/// </summary>
	public static GameManager ins;

	/// <summary>
	/// Unity runs every Awake in a scene before any Start, so other scripts can use GameManager.ins
	/// in their Start.
	/// </summary>
	void Awake() {
		ins = this;

		// initBanner and initInterstitial read the Android IDs.
		androidBannerID = "YOUR_ANDROID_BANNER_ID";
		androidInterstitialID = "YOUR_ANDROID_INTERSTITIAL_ID";
		iosBannerID = "YOUR_IOS_BANNER_ID";
		iosInterstitialID = "YOUR_IOS_INTERSTITIAL_ID";
	}

	// Initialization
	void Start () {
		// Keeps the screen on during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Defaults to level 1; a random mission overrides it to 0 below.
		currentLevel = PlayerPrefs.GetInt ("currentLevel", 1);

		timePlayed = PlayerPrefs.GetFloat ("timePlayed", 0.0f);
		timeSaved = false;

		currentBusStopIndex = 0;
		selectedBus = PlayerPrefs.GetInt("selectedVehicle", 0);
		camLookLeft = false;
		camLookRight = false;
		cam = null;
		lookStopTime = 0.0f;
		parkingSpots = 0;
		loadingPassengers = false;
		speedLimitTime = 0.0f;
		doorOpened = false;
		canLoadPassenger = false;
		doorAlerting = false;
		bSignalLeft = false;
		bSignalRight = false;
		bTurnSignal = false;
		bSignalLock = false;
		busStopPointerTime = 0.0f;
		steer = 0.0f;
		passengersLoaded = 0;
		busStopsCompleted = 0;
		bLastBusStop = false;
		bParkingSpot1 = false;
		bParkingSpot2 = false;
		bSteerLeft = false;
		bSteerRight = false;
		bSteerLeftWheel = false;
		bSteerRightWheel = false;

		timerUpdateTime = 0.0f;

		// The HUD starts by showing the saved total, because session money is zero.
		savedMoney = PlayerPrefs.GetInt ("money", 0);
		money = 0;
		MoneyText.ins.updateMoney (savedMoney);

		savedXP = PlayerPrefs.GetInt ("xp", 0);
		xp = 0;
		XPText.ins.updateXP (savedXP);

		trafficViolationMoney = 0;
		trafficViolationXP = 0;

		//start point
		startPoint = GameObject.Find ("StartPoint_" + currentLevel);

		//spare driver
		randomMission = false;
		// A random mission uses level 0, lets LevelManager set it up, and starts from its own
		// start point.
		if (PlayerPrefs.GetInt ("randomMission", 0) == 1) {
			randomMission = true;
			currentLevel = 0;
			LevelManager.ins.initRandomMission();
			startPoint = GameObject.Find ("StartPointRandomMission");
		}

		//free driving
		freeDriving = false;
		// Free driving shares the random-mission start point. The pointer is parked 1000 units up,
		// because pointToBusStop never moves it in this mode.
		if (PlayerPrefs.GetInt ("freeDriving", 0) == 1) {
			freeDriving = true;
			startPoint = GameObject.Find ("StartPointRandomMission");
			busStopPointer.position = new Vector3 (0.0f, 1000f, 0.0f);
		}

		steeringControl = PlayerPrefs.GetInt ("SteeringControl", 2);

		// These must be found before setSteeringControl, which shows or hides them.
		steerLeftImage = GameObject.Find ("SteerLeft").GetComponent<Image>();
		steerRightImage = GameObject.Find ("SteerRight").GetComponent<Image>();
		updateSteeringSensitivity ();

		gas = GameObject.Find ("Gas");
		brake = GameObject.Find ("Brake");
		
		// initBus must run before setSteeringControl, gearForward and closeDoors, which send
		// messages to the bus or toggle its lamps and doors.
		initBus();
		setSteeringControl (steeringControl);

		// Setting gear to 0 keeps gearForward from returning early, so it shows the forward image
		// and sends setGear 1.
		gear = 0;
		gearForwardImage = GameObject.Find("GearForward");
		gearBackwardImage = GameObject.Find("GearBackward");
		gearForward();

		doorOpenImage = GameObject.Find("DoorOpen");
		doorCloseImage = GameObject.Find("DoorClose");
		// Sets the initial door UI; this cannot be blocked here because loadingPassengers is still
		// false.
		closeDoors();

		leftSignalButton = GameObject.Find ("LeftSignalButton").GetComponent<Button>();
		rightSignalButton = GameObject.Find ("RightSignalButton").GetComponent<Button>();

		damage = 0.0f;
		damageBar = GameObject.Find("DamageBar").GetComponent<Image>();
		updateDamageBar ();
		nextDamageTime = 0.0f;
		
		// The game waits in StartupWindow until startGame is called from the startup window.
		state = State.StartupWindow;
		prevState = state;

		brakeTime = 0.0f;
		nextHarshBrakeTime = 0.0f;

		StartupWindow.ins.show (true);

		fullScreenAdsShown = false;
		bannerShown = false;
		initInterstitial ();
		initBanner ();
	}

	/// <summary>
	/// Releases the ad objects created in Start.
	/// </summary>
	void OnDestroy() {
		if (interstitial != null) {
			interstitial.Destroy();
		}

		if (bannerView != null) {
			bannerView.Destroy();
		}
	}

	/// <summary>
	/// The banner is loaded and hidden at once; it only appears when showBanner runs on a result
	/// screen.
	/// </summary>
	private void initBanner() {
		string adUnitID = androidBannerID;

		// NOTE: Create the banner view and load an ad passing in the ad request.
		bannerView = new BannerView(adUnitID, AdSize.Banner, AdPosition.Bottom);
		if (bannerView == null) {
			return;
		}

		AdRequest adRequest = new AdRequest.Builder().Build();
		
		bannerView.LoadAd(adRequest);
		
		hideBanner ();
	}
	
	private void hideBanner() {
		bannerView.Hide ();
	}
	
	/// <summary>
	/// Called every frame from onGameSuccess and onGameFailed; the flag makes it show the banner
	/// once.
	/// </summary>
	private void showBanner() {
		if (bannerShown) {
			return;
		}
		
		bannerView.Show ();
		bannerShown = true;
	}

	public void initInterstitial() {
		string adUnitID = androidInterstitialID;

		// Create an interstitial.
		interstitial = new InterstitialAd(adUnitID);
		
		if (interstitial == null) {
			return;
		}

		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		
		// Load the interstitial with the request.
		interstitial.LoadAd(request);
	}

	/// <summary>
	/// Counts results in the "fullScreenAds" pref and shows the ad on every third. Example: stored
	/// 2 becomes 3; if an ad is loaded it shows and the counter resets to 0. If none is loaded, 3
	/// is stored and the next result tries again at 4. The fullScreenAdsShown flag limits this to
	/// one count per scene, since the handlers call it every frame.
	/// </summary>
	public void showInterstitial() {
		if (fullScreenAdsShown) {
			return;
		}
		if (interstitial == null) {
			return;
		}
		int ads = PlayerPrefs.GetInt ("fullScreenAds", 0);
		ads++;
		if (ads >= 3) {
			if (interstitial.IsLoaded()) {
				interstitial.Show();
				ads = 0;
			}
		}
		
		PlayerPrefs.SetInt("fullScreenAds", ads);
		PlayerPrefs.Save();
		
		fullScreenAdsShown = true;
	}

	/// <summary>
	/// Skips the counter and shows a loaded ad at once; the bonus methods use it.
	/// </summary>
	public void showInterstitialImmediate() {
		if (interstitial == null) {
			return;
		}
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
	}

	/// <summary>
	/// Before switching, the old camera gets one Slerp toward forward with t = deltaTime*90. Slerp
	/// clamps t to 1, so at 60 fps (t about 1.5) the old camera snaps straight ahead.
	/// </summary>
	public void setCamera(Camera c) {
		if (cam != null) {
			lookDirection(0, 90.0f);
		}
		cam = c;
	}
	
	/// <summary>
	/// dir is -1 for left, 1 for right and 0 for forward. The camera aims at a point relative to
	/// the bus, e.g. dir 1 gives right*20 + forward*3. With a BusTrailer present and dir 0, the
	/// rear cameras are moved: direction is forward*2, so RearCamera goes 34 units behind and 12
	/// up, and RearTopcamera 36 behind and 16 up.
	/// </summary>
	private void lookDirection(int dir, float speed) {
		Vector3 direction;

		if (dir != 0) {
			direction = bus.transform.right * 20.0f * dir + bus.transform.forward * 3.0f;
			
			/* Headtrack VR */
			if (cam.name.Equals("DriverFrontPos")) {
				direction = bus.transform.right * 300.0f * dir + bus.transform.forward * 100.0f;
			}
		}
		else {
			direction = bus.transform.forward * 2.0f;
			GameObject trailer = GameObject.FindGameObjectWithTag("BusTrailer");
			if (trailer != null && cam.name.Equals("RearCamera")) {
				cam.transform.position = bus.transform.position + direction * -17.0f + bus.transform.up * 12.0f;
			}
			else if (trailer != null && cam.name.Equals("RearTopcamera")) {
				cam.transform.position = bus.transform.position + direction * -18.0f + bus.transform.up * 16.0f;
			}
			
			/* Headtrack VR */
			if (cam.name.Equals("DriverFrontPos")) {
				direction = bus.transform.right * -1.0f + bus.transform.forward * 100.0f;
			}
		}
		
		// Turns toward the target by deltaTime*speed per call, so speed 1 gives a gradual ease
		// while 90 snaps.
		Quaternion camRot = Quaternion.LookRotation (bus.transform.position + direction - cam.transform.position);
		
		cam.transform.rotation = Quaternion.Slerp (cam.transform.rotation, camRot, Time.deltaTime * speed);
	}

	// Camera looking
	public void lookLeft (bool look) {
		camLookLeft = look;
		
		if (!look) {
			lookStopTime = Time.time + 5.0f;
		}
	}
	
	/// <summary>
	/// startLookLeft and startLookRight set lookStopTime to 0 while a button is held, so the camera
	/// only eases back after a release.
	/// </summary>
	public void stopLook() {
		if (lookStopTime < Time.time) {
			return;
		}
		lookDirection(0, 1.0f);
	}

	public void lookRight (bool look) {
		camLookRight = look;
		
		if (!look) {
			lookStopTime = Time.time + 5.0f;
		}
	}

	/// <summary>
	/// Called every frame from Update; it either keeps turning left or hands off to stopLook.
	/// </summary>
	private void startLookLeft() {
		if (!camLookLeft) {
			stopLook ();
			return;
		}
		lookStopTime = 0.0f;
		lookDirection(-1, 1.0f);
	}
	
	private void startLookRight() {
		if (!camLookRight) {
			stopLook ();
			return;
		}
		lookStopTime = 0.0f;
		lookDirection(1, 1.0f);
	}

	public Transform getBus() {
		return bus;
	}

	public float getTimeLeft() {
		return timer;
	}

	/// <summary>
	/// Example: timer 125.7 gives minutes 2 and seconds floor(5.7) = 5, so "02:05". Free driving
	/// always shows "00:00".
	/// </summary>
	public string getTimeLeftString() {
		int minutes = Mathf.FloorToInt (timer / 60.0f);
		int seconds = Mathf.FloorToInt (timer - minutes * 60);

		if (freeDriving) {
			minutes = 0;
			seconds = 0;
		}

		string niceTime = string.Format("{0:00}:{1:00}", minutes, seconds);
		return niceTime;
	}

	public int getCurrentLevel() {
		return currentLevel;
	}

	// for pausing
	public void setState(State st) {
		if (st == state) {
			return;
		}
		prevState = state;
		state = st;
	}

	/// <summary>
	/// Swaps state and prevState, closes the pause window and releases the brake that pauseGame
	/// applied.
	/// </summary>
	public void restorePreviousState() {
		PauseWindow.ins.show (false);
		stopBrake ();
		State tmp = state;
		state = prevState;
		prevState = tmp;
	}

	/// <summary>
	/// Applies the brake so the bus holds still while paused.
	/// </summary>
	public void pauseGame(bool showPauseWindow) {
		setState (State.Paused);

		if (showPauseWindow) {
			PauseWindow.ins.show (true);
		}

		startBrake ();
	}

	// show / hide settings window
	public void showSettingsWindow(bool bshow) {
		SettingsWindow.ins.showSettings (bshow);
		if (bshow) {
			pauseGame(false);
		}
	}

	/// <summary>
	/// Needs the bus to exist, because it messages the bus before refreshing the on-screen
	/// controls.
	/// </summary>
	public void setSteeringControl(int sc) {

		steeringControl = sc;
		//accelerometer
		bus.SendMessage ("setSteeringControl", steeringControl);
		
		bus.SendMessage ("updateSteeringSensitivity");
		SteeringWheelManager.ins.updateSteeringSensitivity ();

		showSteeringControl ();
	}

	/// <summary>
	/// Hides every control and then shows the chosen one; mode 0 (accelerometer) shows neither the
	/// buttons nor the wheel.
	/// </summary>
	private void showSteeringControl() {
		//button steering
		steerLeftImage.gameObject.SetActive (false);
		steerRightImage.gameObject.SetActive (false);
		
		//steering wheel
		SteeringWheelManager.ins.hide ();

		if (steeringControl == 1) {
			steerLeftImage.gameObject.SetActive (true);
			steerRightImage.gameObject.SetActive (true);
		}
		else if (steeringControl == 2) {
			SteeringWheelManager.ins.show ();
		}
	}

	public void updateSteeringSensitivity() {
		steeringSensitivity = PlayerPrefs.GetFloat ("SteeringSensitivity", 1.0f);
	}

	/// <summary>
	/// Each frame multiplies steer by 0.9 - deltaTime*0.7, about 0.888 at 60 fps, so a full lock of
	/// 1.0 drops below 0.005 in about 45 frames. The loop stops early if any steer flag is set
	/// again. Afterwards it sends the final value and, if the signal lock was set, cancels both
	/// signals.
	/// </summary>
	private IEnumerator resetSteer() {
		while ( !bSteerLeft && 
		       !bSteerRight && 
		       !bSteerLeftWheel && 
		       !bSteerRightWheel &&
		       (steer > 0.005f || steer < -0.005f)) {
			steer *= (0.9f - Time.deltaTime * 0.7f);
			bus.SendMessage ("setButtonSteer", steer);

			yield return new WaitForSeconds(0.0f);
		}

		bus.SendMessage ("setButtonSteer", steer);

		if (bSignalLock) {
			stopLeftSignal ();
			stopRightSignal ();

			bSignalLock = false;
		}
	}

	/// <summary>
	/// Releasing a steer button clears every steer flag and starts the return-to-centre coroutine.
	/// </summary>
	public void stopSteer() {
		bSteerLeft = false;
		bSteerRight = false;
		bSteerLeftWheel = false;
		bSteerRightWheel = false;

		StartCoroutine ("resetSteer");
	}

	/// <summary>
	/// Clears the same flags as stopSteer but leaves steer where it is, without starting
	/// resetSteer.
	/// </summary>
	public void stopSteerWheel() {
		bSteerLeft = false;
		bSteerRight = false;
		bSteerLeftWheel = false;
		bSteerRightWheel = false;
	}

	/// <summary>
	/// Update calls this every frame with the current steer while the wheel flag is set. Each call
	/// stops resetSteer again, clamps the value to -1 and re-sends it.
	/// </summary>
	public void steerLeftWheel(float amount) {
		StopCoroutine ("resetSteer");
		
		steer = amount;
		if (steer < -1.0f) {
			steer = -1.0f;
		}

		if (steer < -0.40f && getSpeed () > 1.0f) {
			bSignalLock = true;
		}

		bSteerLeftWheel = true;

		bus.SendMessage ("setButtonSteer", steer);
	}

	public void steerRightWheel(float amount) {
		StopCoroutine ("resetSteer");

		steer = amount;
		if (steer > 1.0f) {
			steer = 1.0f;
		}

		if (steer > 0.40f && getSpeed () > 1.0f) {
			bSignalLock = true;
		}
		
		bSteerRightWheel = true;

		bus.SendMessage ("setButtonSteer", steer);
	}

	/// <summary>
	/// Holding the button shrinks a rightward steer by 0.8 first, so the direction reverses
	/// quickly. It then subtracts 0.3*sensitivity*deltaTime: at sensitivity 1 and 60 fps that is
	/// 0.005 per frame, reaching -0.3 after about one second. Beyond -0.3 it grows by 1.5% per
	/// frame.
	/// </summary>
	public void steerLeft() {
		StopCoroutine ("resetSteer");

		if (steer > 0.0f) {
			steer *= 0.8f;
		}

		steer -= 0.3f * steeringSensitivity * Time.deltaTime;
		if (steer < -0.3f) {
			steer *= 1.015f;
		}
		
		if (steer < -0.40f && getSpeed () > 1.0f) {
			bSignalLock = true;
		}

		bSteerLeft = true;

		bus.SendMessage ("setButtonSteer", steer);
	}

	/// <summary>
	/// Mirror of steerLeft with the signs reversed.
	/// </summary>
	public void steerRight() {
		StopCoroutine ("resetSteer");

		if (steer < 0.0f) {
			steer *= 0.8f;
		}

		steer += 0.3f * steeringSensitivity * Time.deltaTime;
		if (steer > 0.3f) {
			steer *= 1.015f;
		}
		
		if (steer > 0.40f && getSpeed () > 1.0f) {
			bSignalLock = true;
		}

		bSteerRight = true;

		bus.SendMessage ("setButtonSteer", steer);
	}

	/// <summary>
	/// Changes only the session amount; the HUD shows the saved total plus it.
	/// </summary>
	private void addMoney(int amount) {
		money += amount;
		MoneyText.ins.updateMoney (savedMoney + money);
	}

	private void addXP(int amount) {
		xp += amount;
		XPText.ins.updateXP (savedXP + xp);
	}

	/// <summary>
	/// The collider stored here lets giveDamage ignore contact with the player's own bus or
	/// trailer.
	/// </summary>
	public void setCollider(Collider c) {
		col = c;
	}

	public void resetCollider() {
		col = null;
	}

	/// <summary>
	/// A crash costs 30 XP and adds damage, capped at 100, at which point the level fails. Example:
	/// three 40-point hits give 40, 80, then 120 clamped to 100, which is Failed. After each
	/// counted hit, later hits are ignored for 5 seconds. Free driving takes no damage.
	/// </summary>
	public void giveDamage(float amount) {
		if (nextDamageTime > Time.time) {
			return;
		}
		if (freeDriving) {
			return;
		}
		if (col != null) {
			if (col.gameObject.CompareTag("PlayerBus") || col.gameObject.CompareTag("BusTrailer")) {
				return;
			}
		}

		damage += amount;

		WarningTextManager.ins.printMessage ("Crash! -30 XP");
		addXP (-30);

		if (damage > 100.0f) {
			damage = 100.0f;
		}

		updateDamageBar ();

		if (damage >= 100.0f) {
			setState(State.Failed);
		}
		nextDamageTime = Time.time + 5.0f;
	}

	/// <summary>
	/// Bar width is damage*2, so it spans 0 to 200 units at height 23.
	/// </summary>
	private void updateDamageBar() {
		damageBar.rectTransform.sizeDelta = new Vector2(damage * 2.0f, 23.0f);
	}

	public void toggleMinimap() {
		MiniMapManager.ins.toggleMiniMap ();
	}
	
	public void OnSteeringWheelStartSteer() {
		SteeringWheelManager.ins.onStartSteer ();
	}

	public void OnSteeringWheelSteer() {
		SteeringWheelManager.ins.onSteer ();
	}

	public void OnSteeringWheelEnd() {
		SteeringWheelManager.ins.onEndSteer ();
	}

	/// <summary>
	/// Only works on the success screen. It reads the play time that onGameSuccess saved, and at
	/// 3600 seconds or more adds $50 to the stored money and to the session amount shown on the
	/// HUD. It then resets the play-time counter.
	/// </summary>
	public void getOneHourMoneyBonus() {
		if (state != State.Success) {
			return;
		}

		float playTime = PlayerPrefs.GetFloat ("timePlayed", 0.0f);
		if (playTime >= 3600.0f) {
			int bonus = PlayerPrefs.GetInt("money", 0);
			bonus += 50;
			PlayerPrefs.SetInt("money", bonus);
			PlayerPrefs.Save();

			PlayerPrefs.SetFloat ("timePlayed", 0.0f);
			PlayerPrefs.Save();

			timePlayed = 0.0f;
			
			money += 50;
			MoneyText.ins.updateMoney (savedMoney + money);
			
			SuccessWindow.ins.hideOneHourBonusButton();
			showInterstitialImmediate();
			FeedbackWindow.ins.show (true, "Congratulations! One Hour Play Bonus $50 has been added to your inventory. After every one hour of gameplay you will get a new bonus!");
		}
	}

	/// <summary>
	/// Same as the one-hour bonus but with a 1200-second threshold.
	/// </summary>
	public void getTwentyMinuteMoneyBonus() {
		if (state != State.Success) {
			return;
		}
		
		float playTime = PlayerPrefs.GetFloat ("timePlayed", 0.0f);
		if (playTime >= 1200.0f) {
			int bonus = PlayerPrefs.GetInt("money", 0);
			bonus += 50;
			PlayerPrefs.SetInt("money", bonus);
			PlayerPrefs.Save();
			
			PlayerPrefs.SetFloat ("timePlayed", 0.0f);
			PlayerPrefs.Save();
			
			timePlayed = 0.0f;
			
			money += 50;
			MoneyText.ins.updateMoney (savedMoney + money);
			
			SuccessWindow.ins.hideTwentyMinuteBonusButton();
			showInterstitialImmediate();
			FeedbackWindow.ins.show (true, "Congratulations! Twenty Minute Play Bonus $50 has been added to your inventory. After every 20 minutes of gameplay you will get a new bonus!");
		}
	}

	/// <summary>
	/// The local money and xp shadow the fields, so this.money and this.xp mean the session amounts
	/// here. Setting "oneTimeBonus" keeps showOneTimeBonus from offering it again.
	/// </summary>
	public void getOneTimeBonus() {
		int money = PlayerPrefs.GetInt ("money", 0);
		int xp = PlayerPrefs.GetInt ("xp", 0);
		
		money += 100;
		xp += 200;
		savedMoney += 100;
		savedXP += 200;

		MoneyText.ins.updateMoney (savedMoney + this.money);
		XPText.ins.updateXP (savedXP + this.xp);
		
		PlayerPrefs.SetInt ("money", money);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("xp", xp);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("oneTimeBonus", 1);
		PlayerPrefs.Save ();

		BonusWindow.ins.show (false);
		showInterstitialImmediate ();
		FeedbackWindow.ins.show (true, "Congratulations! $100 and 200 XP have been added to your inventory as a one-time welcome bonus.");
	}

	/// <summary>
	/// Writes saved plus session money and XP, unlocks the next level under "levelUnlocked" +
	/// (currentLevel + 1), and adds this session's passengers and completed stops to the lifetime
	/// totals.
	/// </summary>
	public void saveStats() {
		//save new stats
		PlayerPrefs.SetInt ("money", savedMoney + money);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("xp", savedXP + xp);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("levelUnlocked" + (currentLevel + 1), 1);
		PlayerPrefs.Save ();

		int totalPassengersLoaded = PlayerPrefs.GetInt ("totalPassengersLoaded", 0);
		totalPassengersLoaded += passengersLoaded;
		PlayerPrefs.SetInt ("totalPassengersLoaded", totalPassengersLoaded);
		PlayerPrefs.Save ();
		
		int totalBusStopsCompleted = PlayerPrefs.GetInt ("totalBusStopsCompleted", 0);
		totalBusStopsCompleted += busStopsCompleted;
		PlayerPrefs.SetInt ("totalBusStopsCompleted", totalBusStopsCompleted);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Writes savedMoney and savedXP back, so session earnings and penalties are not kept;
	/// restartLevel uses it.
	/// </summary>
	public void saveOldStats() {
		PlayerPrefs.SetInt ("money", savedMoney);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("xp", savedXP);
		PlayerPrefs.Save ();
	}

	// load levelselect
	public void loadLevelSelect() {
		SuccessWindow.ins.showLoading ();
		Application.LoadLevel ("LevelSelect");
	}
	
	// restart level
	public void restartLevel() {
		saveOldStats ();
		SuccessWindow.ins.showLoading ();
		Application.LoadLevel (Application.loadedLevel);
	}
	
	/// <summary>
	/// Example: with levelCount 10, level 10 becomes 11, is clamped back to 10, and nothing loads.
	/// A random mission stores level 0. The same scene is reloaded.
	/// </summary>
	public void nextLevelSameMap() {
		currentLevel++;
		if (currentLevel > LevelManager.ins.levelCount) {
			currentLevel = LevelManager.ins.levelCount;
			return;
		}
		
		if (randomMission) {
			currentLevel = 0;
		}

		PlayerPrefs.SetInt("currentLevel", currentLevel);
		PlayerPrefs.Save();

		SuccessWindow.ins.showLoading ();
		Application.LoadLevel (Application.loadedLevel);
	}

	// load next level
	public void nextLevel() {
		currentLevel++;
		if (currentLevel > LevelManager.ins.levelCount) {
			currentLevel = LevelManager.ins.levelCount;
			return;
		}

		if (randomMission) {
			currentLevel = 0;
		}

		PlayerPrefs.SetInt ("currentLevel", currentLevel);
		PlayerPrefs.Save ();

		SuccessWindow.ins.showLoading ();
		Application.LoadLevel (currentLevel + 2);
	}
	
	// load a level : int type
	public void loadLevel(int ilevel) {
		if (ilevel > LevelManager.ins.levelCount) {
			return;
		}
		currentLevel = ilevel;
		PlayerPrefs.SetInt ("currentLevel", currentLevel);
		PlayerPrefs.Save ();
		
		//required to load a level
		Application.LoadLevel (currentLevel + 2);
	}

	//load a level : name type
	public void loadLevel(string slevel) {
		Application.LoadLevel (slevel);

		currentLevel = Application.loadedLevel - 2;
		PlayerPrefs.SetInt ("currentLevel", currentLevel);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Shown at most once ever; pauses the game without the pause window while the bonus window is
	/// up.
	/// </summary>
	private void showOneTimeBonus() {
		//check if already seen
		int seen = PlayerPrefs.GetInt ("oneTimeBonus", 0);
		if (seen != 0) {
			return;
		}

		//render one time bonus windows
		BonusWindow.ins.show (true, "The company sent you a gift. Tap below to get your one-time welcome bonus!");
		pauseGame (false);

		return;
	}

	// start game
	public void startGame() {
		StartupWindow.ins.show (false);
		setState(State.Started);
	}

	/// <summary>
	/// Runs once, because it switches to Running first. The bonus window is offered on level 2 and
	/// on levels divisible by 4 (4, 8, 12, and 0 in a random mission). getNextBusStop runs before
	/// the stop index is read for the HUD.
	/// </summary>
	private void onGameStarted() {
		setState (State.Running);

		if (currentLevel == 2 || (currentLevel % 4 == 0)) {
			//show bonus windows
			showOneTimeBonus();
		}

		getNextBusStop ();

		timer = LevelManager.ins.getLevelTime (currentLevel);
		timer ++; //one frame

		BusStopsText.ins.updateBusStops (LevelManager.ins.getCurrentBusStopIndex() - 1, LevelManager.ins.getBusStopCount(currentLevel));

		if (freeDriving) {
			BusStopsText.ins.updateBusStops(0, 0);
			WarningTextManager.ins.printFeedback("Free Driving", true, 5.0f);
		}
		else if (randomMission) {
			WarningTextManager.ins.printFeedback("Spare Driver", true, 5.0f);
		}
		else {
			WarningTextManager.ins.printFeedback ("Level: " + currentLevel, true, 5.0f);
		}
	}

	/// <summary>
	/// timePlayed grows only while Running. When the timer hits zero it stays at 0. Failure waits
	/// until no passengers are loading and is checked every frame, so it triggers once loading
	/// ends.
	/// </summary>
	private void onGameRunning() {
		timePlayed += Time.deltaTime;
		
		timer -= Time.deltaTime;
		if (timer <= 0.0f && !freeDriving) {
			timer = 0.0f;
			//when the bus is stopped, game time is still counted so add a condition here
			if (!loadingPassengers && state == State.Running) {
				setState(State.Failed);
			}
		}

		if (timerUpdateTime < Time.time) {
			string niceTime = getTimeLeftString();
			TimerText.ins.updateTimer (niceTime);
			timerUpdateTime = Time.time + 0.5f;
		}

		//gas
		if (getSpeed() > 5.0f) {
			// The engine sound plays only above speed 5.
			if (!(gas.audio.isPlaying)) {
				gas.audio.Play();
			}
		}
		else if (gas.audio.isPlaying) {
			gas.audio.Stop();
		}

		//harsh braking
		if (getSpeed() > 10.0f && bBrake && !freeDriving) {
			// Holding the brake above speed 10 for over 1.5 seconds costs 10 XP. The penalty
			// cannot repeat for 10 seconds, and releasing the brake or slowing down resets the
			// count.
			brakeTime += Time.deltaTime;

			if (brakeTime > 1.5f && (nextHarshBrakeTime < Time.time)) {
				WarningTextManager.ins.printMessage ("Harsh Braking!\n -10 XP");
				
				addXP (-10);
				brakeTime = 0.0f;
				
				nextHarshBrakeTime = Time.time + 10.0f;
			}
		}
		else {
			brakeTime = 0.0f;
		}

		//accelerometer check
		if (steeringControl == 0) {
			// A tilt past ±0.4 after the 1.8 scale (raw x beyond about ±0.22) sets the signal
			// lock. Returning within ±0.05 cancels both signals.
			if (Input.acceleration.x * 1.8f > 0.4f || Input.acceleration.x * 1.8f < -0.4f) {
				bSignalLock = true;
			}
			else if (Input.acceleration.x < 0.05f && Input.acceleration.x > -0.05f && bSignalLock) {
				stopLeftSignal ();
				stopRightSignal ();

				bSignalLock = false;
			}
		}
	}

	//application pause
	private void OnApplicationPause (bool pauseStatus) {
		if (pauseStatus && (state == State.Running)) {
			pauseGame (true);
		}
	}

	/// <summary>
	/// Called every frame while in Success. setState ignores the repeat, the ad calls and
	/// startBrake guard themselves, and timeSaved makes the play time save once.
	/// </summary>
	private void onGameSuccess() {
		showInterstitial ();
		
		setState (State.Success);
		startBrake ();
		showSuccessWindow (true);

		if (timeSaved == false) {
			PlayerPrefs.SetFloat ("timePlayed", timePlayed);
			PlayerPrefs.Save ();
			
			timeSaved = true;
		}

		showBanner();
	}
	
	private void onGameFailed() {
		showInterstitial ();

		setState (State.Failed);
		startBrake ();
		showFailWindow (true);

		if (timeSaved == false) {
			PlayerPrefs.SetFloat ("timePlayed", timePlayed);
			PlayerPrefs.Save ();
			
			timeSaved = true;
		}

		showBanner();
	}

	/// <summary>
	/// Advances the same "fullScreenAds" counter as showInterstitial, wrapping from 3 to 0, without
	/// showing an ad.
	/// </summary>
	public void showFullScreenAds() {
		if (fullScreenAdsShown) {
			return;
		}
		int ads = PlayerPrefs.GetInt ("fullScreenAds", 0);
		ads ++;
		if (ads >= 3) {
			ads = 0;
		}

		PlayerPrefs.SetInt("fullScreenAds", ads);
		PlayerPrefs.Save ();
		
		fullScreenAdsShown = true;
	}

	private void showSuccessWindow(bool bshow) {
		SuccessWindow.ins.showSuccess (bshow);
	}

	private void showFailWindow(bool bshow) {
		SuccessWindow.ins.showFail (bshow);
	}

	// busStopPointer
	private void pointToBusStop(int index) {
		if (freeDriving) {
			return;
		}
		if (busStopPointerTime > Time.time) {
			return;
		}
		if (state != State.Running) {
			return;
		}
		if (currentBusStop == null) {
			return;
		}

		//transfer position
		float height = 5.0f;
		Vector3 up = new Vector3 (0, 7, 0);

		//for FPS cam
		if (cam.name.Equals("DriverFrontPos")) {
			height = 20.0f;
			up.y = 1.0f;
		}

		Vector3 forward = bus.transform.forward * height;

		busStopPointer.position = bus.transform.position + forward + up;

		//arrow head to busstop
		Quaternion busStopPointerRot = Quaternion.LookRotation (currentBusStop.position - busStopPointer.position);
		float dist = (currentBusStop.position - busStopPointer.position).magnitude;
		
		if (dist > 50.0f) {
			dist = 50.0f;
		}
		if (dist > 20.0f) {
			Vector3 pos = currentBusStop.position + currentBusStop.right * dist * (-0.55f);
			busStopPointerRot = Quaternion.LookRotation (pos - busStopPointer.position);
		}
		

		busStopPointer.rotation = Quaternion.Slerp (busStopPointer.rotation, busStopPointerRot,  Time.deltaTime * 2.0f);
		busStopPointer.eulerAngles = new Vector3 (-5, busStopPointer.eulerAngles.y, 0);

		busStopPointerTime = Time.time + 0.005f;
	}

	public Transform getCurrentBusStop() {
		return currentBusStop;
	}

	// retreive next bus stop for bus 
	private void getNextBusStop () {
		if (freeDriving) {
			currentBusStop = LevelManager.ins.getNextBusStop (currentLevel);
			return;
		}

		//set up commuting by using level manager
		currentBusStop = LevelManager.ins.getNextBusStop (currentLevel);
		if (currentBusStop == null) {
			state = State.Success;
		}
		else {
			//get attached manager
			bool last = LevelManager.ins.isLastBusStop(currentLevel);
			if (!last) {
				currentBusStop.GetComponent<BusStopManager> ().initPassengers ();
			}
			else {
				currentBusStop.GetComponent<BusStopManager> ().setLastBusStop (true);
				bLastBusStop = true;
			}
		}
	}

	// blinkers
	IEnumerator signalRight() {
		if (bTurnSignal) {
			yield break;
		}
		
		while(bSignalRight) {
			ColorBlock cb = rightSignalButton.colors;
			
			if (cb.normalColor.a < 1.0f) {
				cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				rightSignalButton.colors = cb;
				toggleRenderer(signalLampR, true);
				toggleRenderer(signalLampR2, true);
			}
			else {
				cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
				rightSignalButton.colors = cb;
				toggleRenderer(signalLampR, false);
				toggleRenderer(signalLampR2, false);
			}
			bTurnSignal = true;
			yield return new WaitForSeconds(0.35f);
		}
		
		bSignalRight = false;
	}
	
	/// <summary>
	/// Pressing again turns the signal off. stopLeftSignal runs before the clip plays because it
	/// calls audio.Stop and clears bTurnSignal, which the new coroutine checks.
	/// </summary>
	public void startRightSignal() {
		if (bSignalRight) {
			stopRightSignal();
			return;
		}
		bSignalRight = true;
		bSignalLeft = false;
		
		stopLeftSignal ();
		StartCoroutine ("signalRight");

		audio.clip = turnSignal;
		audio.Play ();
	}
	
	public void stopRightSignal() {
		StopCoroutine("signalRight");
		
		bSignalRight = false;
		bTurnSignal = false;
		
		toggleRenderer(signalLampR, false);
		toggleRenderer(signalLampR2, false);
		
		ColorBlock cb = rightSignalButton.colors;
		cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
		rightSignalButton.colors = cb;

		audio.Stop ();
	}
	
	/// <summary>
	/// Mirror of signalRight for the left button and lamps.
	/// </summary>
	IEnumerator signalLeft() {
		if (bTurnSignal) {
			yield break;
		}
		
		while(bSignalLeft) {
			ColorBlock cb = leftSignalButton.colors;
			
			if (cb.normalColor.a < 1.0f) {
				cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				leftSignalButton.colors = cb;
				toggleRenderer(signalLampL, true);
				toggleRenderer(signalLampL2, true);
			}
			else {
				cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
				leftSignalButton.colors = cb;
				toggleRenderer(signalLampL, false);
				toggleRenderer(signalLampL2, false);
			}
			bTurnSignal = true;
			yield return new WaitForSeconds(0.35f);
		}
		
		bSignalLeft = false;
	}
	
	/// <summary>
	/// Mirror of startRightSignal; calling stopRightSignal before playing keeps its audio.Stop from
	/// cutting off the new clip.
	/// </summary>
	public void startLeftSignal() {
		if (bSignalLeft) {
			stopLeftSignal();
			return;
		}
		bSignalLeft = true;
		bSignalRight = false;
		
		stopRightSignal ();

		StartCoroutine ("signalLeft");

		audio.clip = turnSignal;
		audio.Play ();
	}
	
	public void stopLeftSignal() {
		StopCoroutine("signalLeft");
		
		bSignalLeft = false;
		bTurnSignal = false;
		
		toggleRenderer(signalLampL, false);
		toggleRenderer(signalLampL2, false);
		
		ColorBlock cb = leftSignalButton.colors;
		cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
		leftSignalButton.colors = cb;

		audio.Stop ();
	}

	/// <summary>
	/// Blinks both door buttons red and white every 0.4 seconds while the doors are wrong: closed
	/// when loading is possible, or open when it is not. When the state matches, it restores white
	/// at alpha 0.66.
	/// </summary>
	IEnumerator alertDoor() {
		if (doorAlerting) {
			yield break;
		}

		ColorBlock cb = doorOpenImage.transform.GetComponent<Button>().colors;
		while((canLoadPassenger && !doorOpened) || (!canLoadPassenger && doorOpened)) {
			if (cb.normalColor.a < 1.0f) {
				cb.normalColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			}
			else {
				cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
			}
			
			doorOpenImage.transform.GetComponent<Button>().colors = cb;
			doorCloseImage.transform.GetComponent<Button>().colors = cb;

			doorAlerting = true;
			yield return new WaitForSeconds(0.4f);
		}
		
		cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
		doorOpenImage.transform.GetComponent<Button>().colors = cb;
		doorCloseImage.transform.GetComponent<Button>().colors = cb;
		
		doorAlerting = false;
	}
	
	//called when loading done
	public void OnPassengersLoaded() {
		StopCoroutine(currentBusStopManager.loadSinglePassenger ());
		StopCoroutine(currentBusStopManager.unloadRandomPassenger (0));
		
		loadingPassengers = false;
		canLoadPassenger = false;
		parkingSpots = 0;
		bParkingSpot1 = false;
		bParkingSpot2 = false;
		stopBrake ();
		LoadingText.ins.showLoading (false);

		//xp
		addXP(100);
		WarningTextManager.ins.printFeedback("+100 XP", true, 3.0f);

		//loop door alert ui
		StartCoroutine(alertDoor());

		//get next bus stop
		getNextBusStop ();

		//gravity effect
		bus.rigidbody.isKinematic = false;

		//stats
		busStopsCompleted ++;
	}
	
	//called per passenger
	public void OnSinglePassengerLoaded(Transform passenger) {
		//money
		addMoney (1);
		WarningTextManager.ins.printFeedback("$ +1", true, 1.5f);
		
		passengersLoaded ++;
		
		if (passengersLoaded <= 5) {
			//have a seat
			sitPassenger(passenger);
		}
		else {
			Destroy (passenger.gameObject);
		}
	}
	
	//called when unloading done 
	public void OnPassengersUnLoaded() {
		StopCoroutine(currentBusStopManager.unLoadSinglePassenger(0));
		
		loadingPassengers = false;
		canLoadPassenger = false;
		parkingSpots = 0;
		bParkingSpot1 = false;
		bParkingSpot2 = false;
		stopBrake ();
		LoadingText.ins.showUnloading (false);
		
		//xp
		addXP(50);
		WarningTextManager.ins.printFeedback("+50 XP", true, 3.0f);
		
		//loop door alert ui
		StartCoroutine(alertDoor());
		
		//get next bus stop
		getNextBusStop ();
		
		//gravity effect
		bus.rigidbody.isKinematic = false;
		
		//stats
		busStopsCompleted ++;
	}
	
	//called per passenger
	public void OnSinglePassengerUnLoaded() {
		//remove a passenger from the bus
		Transform body = bus.FindChild ("Com");
		Transform child = body.FindChild ("passenger");
		if (child != null) {
			Destroy (child.gameObject);
		}
	}

	/// <summary>
	/// Needs canLoadPassenger, which busStopStay sets once the bus is parked. A repeat call during
	/// loading just reapplies the brake. The bus is made kinematic so it cannot move. Normal stops
	/// load passengers, and from stop index 2 onward also unload 1 to 5 (Random.Range's upper bound
	/// is exclusive). The last stop unloads 7 to 10.
	/// </summary>
	public void startLoadingPassengers() {
		if (!canLoadPassenger) {
			return;
		}
		if (loadingPassengers) {
			startBrake();
			return;
		}

		bus.rigidbody.isKinematic = true;
		
		if (bLastBusStop == false) {
			//load passengers
			StartCoroutine (currentBusStopManager.loadSinglePassenger ());
			
			//unload : from the second
			if (LevelManager.ins.getCurrentBusStopIndex() > 1) {
				StartCoroutine (currentBusStopManager.unloadRandomPassenger (Random.Range(1, 6)));
			}
			
			loadingPassengers = true;
			LoadingText.ins.showLoading (true);
		}
		else {
			//unload passengers
			StartCoroutine (currentBusStopManager.unLoadSinglePassenger (Random.Range (7, 11)));
			
			loadingPassengers = true;
			LoadingText.ins.showUnloading (true);
		}
		
		BusStopsText.ins.updateBusStops (LevelManager.ins.getCurrentBusStopIndex(), LevelManager.ins.getBusStopCount(currentLevel));
	}

	/// <summary>
	/// Places the passenger at a random point within ±2 sideways and -8 to +5 forward of "Com", at
	/// a fixed world height of 1.4. It is renamed so OnSinglePassengerUnLoaded can find it.
	/// </summary>
	private void sitPassenger(Transform passenger) {
		Transform body = bus.FindChild ("Com");
		Vector3 left = body.right * Random.Range(-2.0f, 2.0f);
		Vector3 forward = body.forward * Random.Range(-8.0f, 5.0f);
		
		passenger.position = body.position + left + forward;
		passenger.position = new Vector3 (passenger.position.x, 1.4f, passenger.position.z);

		passenger.name = "passenger";
		passenger.rotation = body.rotation;
		passenger.parent = body;
	}

	/// <summary>
	/// Each call marks one spot. Loading becomes possible once both spots are marked and speed is
	/// 15 or less. From then on, calls only hold the brake and reset the harsh-brake count so the
	/// stop is not penalised.
	/// </summary>
	public void busStopStay(BusStopManager ins, Transform spot) {
		if (canLoadPassenger) {
			startBrake ();
			brakeTime = 0.0f;
			return;
		}
		currentBusStopManager = ins;

		parkingSpots = 1;

		if (spot.name.Equals("ParkingSpot1")) {
			bParkingSpot1 = true;
		}
		else if (spot.name.Equals("ParkingSpot2")) {
			bParkingSpot2 = true;
		}

		if (bParkingSpot1 && bParkingSpot2) {
			parkingSpots = 2;
		}

		if (parkingSpots == 2 && getSpeed () <= 15.0f) {
			startBrake();
			brakeTime = 0.0f;
			canLoadPassenger = true;

			// alert user
			StartCoroutine(alertDoor());

			// alert message
			WarningTextManager.ins.printMessage ("Open the doors");
		}
	}

	/// <summary>
	/// Marks the spot like busStopStay but never enables loading; above speed 15 it only warns.
	/// </summary>
	public void busStopEnter(BusStopManager ins, Transform spot) {
		if (canLoadPassenger) {
			startBrake ();
			brakeTime = 0.0f;
			return;
		}

		currentBusStopManager = ins;

		if (spot.name.Equals("ParkingSpot1")) {
			bParkingSpot1 = true;
		}
		else if (spot.name.Equals("ParkingSpot2")) {
			bParkingSpot2 = true;
		}

		if (bParkingSpot1 && bParkingSpot2) {
			parkingSpots = 2;
		}

		if (getSpeed () > 15.0f) {
			//alert message
			WarningTextManager.ins.printMessage ("Slow Down!");
		}
	}

	/// <summary>
	/// Leaving either spot drops the count below 2, which revokes loading permission and the
	/// loading flag. The count never goes below 0.
	/// </summary>
	public void busStopExit(Transform spot) {
		parkingSpots --;
		if (spot.name.Equals("ParkingSpot1")) {
			bParkingSpot1 = false;
		}
		else if (spot.name.Equals("ParkingSpot2")) {
			bParkingSpot2 = false;
		}

		if (parkingSpots < 0) {
			parkingSpots = 0;
		}

		if (parkingSpots < 2) {
			canLoadPassenger = false;
			loadingPassengers = false;
		}
	}
	
	// gear related =================================================
	public int getGear() {
		return gear;
	}
	
	// doors 
	public void toggleDoors() {
		//unable to open and close while loading passengers
		if (loadingPassengers) {
			WarningTextManager.ins.printMessage ("You can't operate doors\n while loading passengers.");
			return;
		}
		
		if (doorOpened) {
			closeDoors();
		}
		else {
			openDoors ();
		}
	}

	/// <summary>
	/// Plays the sound on the close button, which is the one now visible, and opens the bus doors
	/// through BusDoors.
	/// </summary>
	public void openDoors(){
		if (doorOpened) {
			return;
		}
		doorOpened = true;
		doorOpenImage.gameObject.SetActive(false);
		doorCloseImage.gameObject.SetActive(true);
		doorCloseImage.gameObject.audio.Play ();
		
		busDoors.GetComponent<BusDoors> ().openCloseDoors (true);
		StopCoroutine ("alertDoor");
		doorAlerting = false;
	}
	
	/// <summary>
	/// Also resets both door buttons to white at alpha 0.66 in case an alert left them red.
	/// </summary>
	public void closeDoors() {
		//unable to open and close while loading passengers
		if (loadingPassengers) {
			WarningTextManager.ins.printMessage ("You can't operate doors\n while loading passengers.");
			return;
		}
		
		doorOpened = false;
		doorOpenImage.gameObject.SetActive(true);
		doorCloseImage.gameObject.SetActive(false);
		doorOpenImage.gameObject.audio.Play ();
		
		busDoors.GetComponent<BusDoors> ().openCloseDoors (false);
		StopCoroutine ("alertDoor");
		doorAlerting = false;
		
		ColorBlock cb = doorOpenImage.transform.GetComponent<Button>().colors;
		cb.normalColor = new Color(1.0f, 1.0f, 1.0f, 0.66f);
		doorOpenImage.transform.GetComponent<Button>().colors = cb;
		doorCloseImage.transform.GetComponent<Button>().colors = cb;
	}

	// reverseing control
	public void gearForward() {
		if (gear == 1) {
			//do nothing
			return;
		}
		gear = 1;

		gearForwardImage.gameObject.SetActive (true);
		gearBackwardImage.gameObject.SetActive (false);
		
		toggleRenderer (reverseLampL, false);
		toggleRenderer (reverseLampR, false);
		
		bus.SendMessage ("setGear", gear);
	}
	
	public void gearBackward() {
		if (gear == -1) {
			//do nothing
			return;
		}
		
		if (state != State.Running) {
			return;
		}
		
		gear = -1;

		gearForwardImage.gameObject.SetActive (false);
		gearBackwardImage.gameObject.SetActive (true);
		gearBackwardImage.gameObject.audio.Play ();
		
		toggleRenderer (reverseLampL, true);
		toggleRenderer (reverseLampR, true);
		
		bus.SendMessage ("setGear", gear);
	}

	/// <summary>
	/// Deducts XP and money and also adds to the trafficViolation totals, which track penalties
	/// separately.
	/// </summary>
	public void redLightViolation() {
		if (freeDriving) {
			return;
		}
		WarningTextManager.ins.printMessage ("Red Light Violation!\n -100 XP, -$30");

		addXP (-100);
		trafficViolationXP += 100;
		addMoney (-30);
		trafficViolationMoney += 30;
	}

	/// <summary>
	/// Allows 17% over the limit: with maxSpeed 50 it only fires above 58.5. A charge blocks
	/// further charges for 30 seconds.
	/// </summary>
	public void checkSpeedViolation(int maxSpeed) {
		if (speedLimitTime > Time.time) {
			return;
		}
		if (freeDriving) {
			return;
		}
		if (getSpeed() > maxSpeed * 1.17f) { //insert tolerance 17 %
			WarningTextManager.ins.printMessage ("Speed Limit Violation!\n -50 XP, -$15 ");
			
			addXP (-50);
			trafficViolationXP += 50;
			addMoney (-15);
			trafficViolationMoney += 15;
			
			speedLimitTime = Time.time + 30.0f;
		}
	}

	public void trafficSignViolation(string msg) {
		if (freeDriving) {
			return;
		}
		WarningTextManager.ins.printMessage (msg + "\n -50 XP, -$10");
		
		addXP (-50);
		trafficViolationXP += 50;
		addMoney (-10);
		trafficViolationMoney += 10;
	}

	/// <summary>
	/// Projects velocity onto the bus's forward and right axes, ignoring vertical motion, and
	/// scales by 3. Example: 10 forward and 0 sideways gives 30.
	/// </summary>
	public float getSpeed() {
		//bus local axis
		float dotForward = Vector3.Dot (bus.rigidbody.velocity, bus.transform.forward);
		float dotRight = Vector3.Dot (bus.rigidbody.velocity, bus.transform.right);
		
		float speed = Mathf.Sqrt (dotForward * dotForward + dotRight * dotRight) * 3.0f;
		
		if (speed < 0.0f) {
			speed *= -1.0f;
		}

		return speed;
	}

	/// <summary>
	/// FindChild returns null for a missing child, and such lamps are skipped here.
	/// </summary>
	private void toggleRenderer (Transform t, bool toggle) {
		if (t == null) {
			return;
		}
		t.GetComponent<MeshRenderer> ().enabled = toggle;
	}

	/// <summary>
	/// The prefab must have "body_main/Doors" and a "Blinkers" child; lamps missing under Blinkers
	/// are tolerated by toggleRenderer. All lamps start off.
	/// </summary>
	private void initBus() {
		//bus setup
		if (startPoint == null) {
			Debug.Log ("StartPoint is null!");
		}

		bus = Instantiate (buses [selectedBus], startPoint.transform.position, startPoint.transform.rotation) as Transform;
		if (bus == null) {
			Debug.Log ("Bus couldn't found! : null");
		}

		//deactivate unwanted objects
		busDoors = bus.FindChild ("body_main").FindChild("Doors");
		brakeLampL = bus.FindChild ("Blinkers").FindChild("BrakeLampL");
		brakeLampR = bus.FindChild ("Blinkers").FindChild("BrakeLampR");
		signalLampL = bus.FindChild ("Blinkers").FindChild ("SignalLampL");
		signalLampR = bus.FindChild ("Blinkers").FindChild ("SignalLampR");
		brakeLampL2 = bus.FindChild ("Blinkers").FindChild("BrakeLampL2");
		brakeLampR2 = bus.FindChild ("Blinkers").FindChild("BrakeLampR2");
		signalLampL2 = bus.FindChild ("Blinkers").FindChild ("SignalLampL2");
		signalLampR2 = bus.FindChild ("Blinkers").FindChild ("SignalLampR2");
		reverseLampL = bus.FindChild ("Blinkers").FindChild ("ReverseLampL");
		reverseLampR = bus.FindChild ("Blinkers").FindChild ("ReverseLampR");
		
		toggleRenderer (brakeLampL, false);
		toggleRenderer (brakeLampR, false);
		toggleRenderer (signalLampL, false);
		toggleRenderer (signalLampR, false);
		toggleRenderer (brakeLampL2, false);
		toggleRenderer (brakeLampR2, false);
		toggleRenderer (signalLampL2, false);
		toggleRenderer (signalLampR2, false);
		toggleRenderer (reverseLampL, false);
		toggleRenderer (reverseLampR, false);
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.Escape)) {
			Application.LoadLevel("LevelSelect");
		}

		// if looking left & right
		startLookLeft ();
		startLookRight ();

		//button steering
		if (bSteerLeft) {
			steerLeft();
		}
		else if (bSteerRight) {
			steerRight();
		}

		//steering wheel
		if (bSteerLeftWheel) {
			steerLeftWheel(steer);
		}
		else if (bSteerRightWheel) {
			steerRightWheel(steer);
		}

		//bus stop pointer
		pointToBusStop (currentBusStopIndex);

		//open door alert if the speed is over 5.0f
		if (getSpeed () > 5.0f && doorOpened && !canLoadPassenger && (!doorAlerting)) {
			StartCoroutine(alertDoor());
		}
		
		if (state == State.Started) {
			onGameStarted();
		}
		else if (state == State.Running) {
			onGameRunning ();
		}
		else if (state == State.Success) {
			onGameSuccess ();
		}
		else if (state == State.Failed) {
			onGameFailed ();
		}
	}

	/// <summary>
	/// Asks the bus to switch to its next camera.
	/// </summary>
	public void nextCamera() {
		bus.SendMessage("Next");
	}
	
	/// <summary>
	/// Creates the bus if it is missing. Does nothing while loading or when not Running; with the
	/// doors open (outside free driving) it starts the door alert instead. Any brake is released
	/// before accelerating.
	/// </summary>
	public void startAccel() {
		if (bus == null) {
			initBus ();
		}

		if (loadingPassengers) {
			return;
		}

		if (state != State.Running) {
			return;
		}

		if (doorOpened && !freeDriving) {
			WarningTextManager.ins.printMessage ("Close the doors");
			
			StartCoroutine(alertDoor());
			return;
		}

		if (bBrake) {
			stopBrake();
		}
		bus.SendMessage ("startAccel");
		bAccel = true;
	}
	
	/// <summary>
	/// Creates the bus if missing, then tells it to stop accelerating.
	/// </summary>
	public void stopAccel() {
		if (bus == null) {
			initBus ();
		}

		bus.SendMessage ("stopAccel");
		bAccel = false;
	}
	
	/// <summary>
	/// Releases the accelerator first, plays the brake sound only when moving faster than 0.1, and
	/// lights all four brake lamps.
	/// </summary>
	public void startBrake() {
		if (bBrake) {
			return;
		}
		if (bus == null) {
			initBus ();
		}

		if (bAccel) {
			stopAccel ();
		}

		if (!brake.audio.isPlaying && getSpeed () > 0.1f) {
			brake.audio.Play();
		}

		bus.SendMessage ("startBrake");
		toggleRenderer (brakeLampL, true);
		toggleRenderer (brakeLampR, true);
		toggleRenderer (brakeLampL2, true);
		toggleRenderer (brakeLampR2, true);
		
		bBrake = true;
	}
	
	/// <summary>
	/// Has no guard, so it always messages the bus and turns the brake lamps off.
	/// </summary>
	public void stopBrake() {
		if (bus == null) {
			initBus ();
		}

		bus.SendMessage ("stopBrake");
		toggleRenderer (brakeLampL, false);
		toggleRenderer (brakeLampR, false);
		toggleRenderer (brakeLampL2, false);
		toggleRenderer (brakeLampR2, false);
		
		bBrake = false;
	}

	//rate the game
	public void rateGame() {
		Application.OpenURL ("market://details?id=com.lorravel.citybusdriver");
	}

	//facebook profile
	public void facebookLike() {
		Application.OpenURL ("fb://profile/000000000000000");
	}
}
