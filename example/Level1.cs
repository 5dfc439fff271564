// Scene 3, Level1: one map, many levels. A straight road along +Z with the bus stops on its
// right side; HUD and windows first (their Start hides them), the GameManager last.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// Distance along Z between neighbouring stops: StopZ(1) = 80, StopZ(2) = 230, and StopZ(76),
	/// the last stop built below, is 80 + 150 × 75 = 11330.
	/// </summary>
	public const int StopSpacing = 150;

	// BusStopN stands on the right side of the road, at z = 80 + 150 (N - 1).
	public static float StopZ(int n) { return 80 + StopSpacing * (n - 1); }

	/// <summary>
	/// Runs inside Engine.LoadLevel while building is set, so no Awake fires during it. Afterwards
	/// the objects are awakened in the order they are made here, which puts the canvas and its
	/// windows ahead of the GameManager, made last. Register adds this scene fourth, at build index
	/// 3.
	/// </summary>
	static void Level1() {
		Transform canvas = Obj("Canvas").transform;
		Label("MoneyText", canvas).gameObject.AddComponent<MoneyText>();
		Label("XPText", canvas).gameObject.AddComponent<XPText>();
		Label("TimerText", canvas).gameObject.AddComponent<TimerText>();
		Label("BusStopsText", canvas).gameObject.AddComponent<BusStopsText>();
		Label("SpeedManager", canvas).gameObject.AddComponent<SpeedManager>();
		Label("WarningTextManager", canvas).gameObject.AddComponent<WarningTextManager>();
		Label("FPSCounter", canvas).gameObject.AddComponent<FPSCounter>();
		// The loading panel is an Image carrying LoadingText, with a child Text label named Text.
		LoadingText loading = UI<Image>("LoadingText", canvas).gameObject.AddComponent<LoadingText>();
		Label("Text", loading.transform);

		// Only the two turn signal buttons get a ColorBlock, whose normal colour is white at 0.66
		// alpha.
		foreach (string b in new[] { "LeftSignalButton", "RightSignalButton" }) Button(b, canvas).colors = new ColorBlock { normalColor = new Color(1, 1, 1, 0.66f) };
		foreach (string b in new[] { "SteerLeft", "SteerRight", "PauseButton", "SettingsButton", "CameraButton", "MinimapButton", "LookLeftButton", "LookRightButton" }) Button(b, canvas);
		// Sound gives each of these buttons its own AudioSource, with a clip named after it such
		// as GasSound. GameObject.Find on the next line reaches the Gas button by that name.
		foreach (string b in new[] { "Gas", "Brake", "GearForward", "GearBackward", "DoorOpen", "DoorClose" }) Sound(Button(b, canvas).gameObject);
		GameObject.Find("Gas").audio.loop = true;
		UI<Image>("DamageBar", canvas);
		// Sound returns the AudioSource, so the horn's loop is set in place; the Horn script then
		// goes on the same button.
		Sound(Button("Horn", canvas).gameObject).loop = true;
		GameObject.Find("Horn").AddComponent<Horn>();

		StartupWindow startup = Obj("StartupWindow", canvas).AddComponent<StartupWindow>();
		Transform bg = Background(startup.transform, out startup.windowBackground);
		startup.titleText = Label("titleText", bg);
		startup.levelImage = UI<Image>("levelImage", bg);
		startup.levelText = Label("levelText", bg);
		startup.acceptButton = Button("acceptButton", bg);

		PauseWindow pause = Obj("PauseWindow", canvas).AddComponent<PauseWindow>();
		bg = Background(pause.transform, out pause.windowBackground);
		pause.titleText = Label("titleText", bg, "PAUSED");
		pause.windowText = Label("windowText", bg);
		pause.detailText = Label("detailText", bg);
		pause.resumeButton = Button("resumeButton", bg);
		pause.restartButton = Button("restartButton", bg);
		pause.backButton = Button("backButton", bg);

		SettingsWindow settings = Obj("SettingsWindow", canvas).AddComponent<SettingsWindow>();
		bg = Background(settings.transform, out settings.windowBackground);
		settings.windowText = Label("windowText", bg, "SETTINGS");
		settings.tiltToggle = UI<Toggle>("tiltToggle", bg);
		settings.buttonToggle = UI<Toggle>("buttonToggle", bg);
		settings.steeringWheelToggle = UI<Toggle>("steeringWheelToggle", bg);
		settings.steeringSensitivityText = Label("steeringSensitivityText", bg);
		settings.steeringSensitivitySlider = UI<Slider>("steeringSensitivitySlider", bg);
		Button("resetSensitivityButton", bg);
		settings.acceptButton = Button("acceptButton", bg);

		SuccessWindow success = Obj("SuccessWindow", canvas).AddComponent<SuccessWindow>();
		bg = Background(success.transform, out success.windowBackground);
		success.titleText = Label("titleText", bg);
		success.detailText = Label("detailText", bg);
		success.windowText = Label("windowText", bg);
		success.totalMoneyText = Label("totalMoneyText", bg);
		success.totalXPText = Label("totalXPText", bg);
		success.timeBonusText = Label("timeBonusText", bg);
		success.moneyFeeText = Label("moneyFeeText", bg);
		success.xpFeeText = Label("xpFeeText", bg);
		success.damageCostText = Label("damageCostText", bg);
		success.balanceText = Label("balanceText", bg);
		success.nextButton = Button("nextButton", bg);
		success.restartButton = Button("restartButton", bg);
		success.backButton = Button("backButton", bg);
		success.rateButton = Button("rateButton", bg);
		success.oneHourPlayBonusButton = Button("oneHourPlayBonusButton", bg);
		success.twentyMinutePlayBonusButton = Button("twentyMinutePlayBonusButton", bg);
		// The loading image hangs from the window itself rather than from its background.
		success.loadingImage = UI<Image>("loadingImage", success.transform);

		BonusWindow bonus = Obj("BonusWindow", canvas).AddComponent<BonusWindow>();
		bg = Background(bonus.transform, out bonus.windowBackground);
		bonus.text = Label("text", bg);
		bonus.oneTimeBonusButton = Button("oneTimeBonusButton", bg);
		bonus.acceptButton = Button("acceptButton", bg);

		// Window creates FeedbackWindow at the scene root and then moves it under the canvas.
		Window(Obj("FeedbackWindow").AddComponent<FeedbackWindow>(), canvas);

		SteeringWheelManager wheel = Obj("SteeringWheelManager", canvas).AddComponent<SteeringWheelManager>();
		wheel.steeringWheelImage = UI<Image>("steeringWheelImage", wheel.transform);
		// The wheel image sits at (200, 150) and is 150 by 150.
		wheel.steeringWheelImage.rectTransform.position = new Vector3(200, 150, 0);
		wheel.steeringWheelImage.rectTransform.sizeDelta = new Vector2(150, 150);
		wheel.text = Label("text", wheel.transform);

		MiniMapManager map = Obj("MiniMapManager", canvas).AddComponent<MiniMapManager>();
		map.miniMapImage = UI<RawImage>("miniMapImage", map.transform);
		Obj("MiniMapPlayerBus");
		Obj("MiniMapBusStop");

		// the map
		Transform passenger = Engine.Prefab(() => {
			PassengerController p = new GameObject("Passenger", typeof(Animator), typeof(PassengerController)).GetComponent<PassengerController>();
			p.rigidBodyTransform = Box("RigidBody", p.transform, new Vector3(0, 0.9f, 0), new Vector3(0.5f, 1.8f, 0.5f)).transform;
			p.rigidBodyTransform.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			return p.transform;
		});
		// Each stop N stands at x = 4.5 with yaw -90, so its forward points along -X, across the
		// road. Stop 1 is at z = 80 and stop 76 at z = 11330.
		for (int n = 1; n <= 76; n++) {
			BusStopManager stop = Obj("BusStop" + n, null, 4.5f, 0, StopZ(n), -90).AddComponent<BusStopManager>();
			stop.busStopName = "Stop " + n;
			stop.passengerModels = new[] { passenger };
			// Each stop asks for between two and four passengers, all drawn from the one model.
			stop.minPassengers = 2;
			stop.maxPassengers = 4;
			Transform indicator = Obj("BusStopIndicator", stop.transform).transform;
			foreach (int side in new[] { 1, 2 }) {
				// In the stop's turned frame, local X runs along world +Z and local Z along world
				// -X. The spots therefore land on the road's centre line, three before and three
				// after the stop. For stop 1 at z = 80 they are at (0, 1, 77) and (0, 1, 83), each
				// 1 wide across the road and 3 long along it.
				Box("ParkingSpot" + side, indicator, new Vector3(side == 1 ? -3 : 3, 1, 4.5f), new Vector3(3, 1, 1), "Untagged", true).gameObject.AddComponent<ParkingSpotDedector>();
			}
		}

		LevelManager levels = Obj("LevelManager").AddComponent<LevelManager>();
		// Ten levels; each of the four arrays below is indexed by level - 1.
		levels.levelCount = 10;
		levels.levelBusStops = new LevelBusStops[10];
		levels.levelImages = new Sprite[10];
		levels.levelStrings = new string[10];
		levels.levelTime = new float[10];
		for (int level = 1; level <= 10; level++) {
			// Level L uses stops 3L - 2 to 3L, so level 1 takes stops 1 to 3 and level 10 takes
			// stops 28 to 30. Its start point is 80 before the first of them: z = 0 for level 1
			// and StopZ(4) - 80 = 450 for level 2.
			int first = 3 * level - 2;
			Obj("StartPoint_" + level, null, 0, 0, StopZ(first) - 80);
			// GameObject.Find looks the stops up by the names given in the stop loop above, so
			// that loop has to run first.
			levels.levelBusStops[level - 1] = new LevelBusStops { busStops = new[] { GameObject.Find("BusStop" + first).transform, GameObject.Find("BusStop" + (first + 1)).transform, GameObject.Find("BusStop" + (first + 2)).transform } };
			// Time grows by 30 a level: 180 for level 1, 450 for level 10.
			levels.levelTime[level - 1] = 150 + 30 * level;
			// Odd levels get an empty Sprite named after them (Level1, Level3, …); even levels get
			// null.
			levels.levelImages[level - 1] = level % 2 == 1 ? new Sprite { name = "Level" + level } : null;
			// Levels 3, 5 and 10 get an empty description; the others share one sentence with
			// their number in it.
			levels.levelStrings[level - 1] = level == 3 || level == 5 || level == 10 ? "" : "Level " + level + ": pick up the passengers at the next three stops and bring them to the last one before the time runs out.";
		}
		// The random mission starts at z = -60, behind level 1's start at 0 and ahead of the
		// NoEntry zone that Traffic places at z -81 to -75.
		Obj("StartPointRandomMission", null, 0, 0, -60);
		Traffic();

		GameManager game = Obj("GameManager").AddComponent<GameManager>();
		game.gameObject.AddComponent<AudioSource>().loop = true;
		// Buses builds fresh prefabs on each call, so the GameManager gets its own copies outside
		// the scene. They come in the same order as in VehicleSelect: city bus, then articulated
		// bus.
		game.buses = Buses();
		game.busStopPointer = Obj("BusStopPointer").transform;
		game.turnSignal = new AudioClip { name = "TurnSignal" };
	}

	// Beside level 1's route: a speed limit zone after the first stop, a traffic light, a one-way
	// stretch and road works at the Spare Driver start, an AI car loop 470 to 700 m out, a plane.
	static void Traffic() {
		// A trigger 12 wide and 40 long centred at z = 120, so it covers z 100 to 140 across the
		// whole road, just after stop 1 at z = 80.
		Box("SpeedLimit30", null, new Vector3(0, 1.5f, 120), new Vector3(12, 3, 40), "Untagged", true).gameObject.AddComponent<SpeedLimitManager>().maxSpeed = 30;
		TrafficLightsEU light = Obj("TrafficLight1", null, 6, 0, 150).AddComponent<TrafficLightsEU>();
		// With 20 red and 40 green the light cycles every 60. isRed holds while Time.time % 60 <
		// 20, so the light is red for 0 to 20, green for 20 to 60, and red again from 60.
		light.redTime = 20;
		light.greenTime = 40;
		Collider line = Box("LightViolation", light.transform, Vector3.zero, new Vector3(12, 3, 4), "Untagged", true);
		// The line is parented to the light first and then placed by world position, because local
		// zero would leave it at the light, (6, 0, 150). Here it spans x -6 to 6 and z 150 to 154.
		line.transform.position = new Vector3(0, 1.5f, 152);
		line.gameObject.AddComponent<LightViolation>();
		Transform front = Obj("Front", line.transform).transform;
		front.position = new Vector3(6, 1.5f, 150);
		// Front sits where the light is and is turned 180 degrees, so its forward is -Z, facing
		// traffic that comes up the road along +Z.
		front.rotation = Quaternion.Euler(0, 180, 0);
		Box("NoEntry", null, new Vector3(0, 1.5f, -78), new Vector3(8, 3, 6), "Untagged", true).gameObject.AddComponent<TrafficSignViolationManager>().msg = "No Entry!";
		// The road works are a solid box rather than a trigger, 4 wide at z = -35, between the
		// random mission start at -60 and level 1's start at 0.
		Box("RoadWorks", null, new Vector3(0, 1, -35), new Vector3(4, 2, 1));

		Transform[] loop = new Transform[5];
		// Each row gives the x, z and yaw of one waypoint. The loop runs down x = -8 from z = 700
		// to 470, across to x = -40 and back up, on the left of the road.
		float[,] points = { { -8, 700, 180 }, { -8, 600, 180 }, { -8, 470, 270 }, { -40, 470, 0 }, { -40, 700, 90 } };
		for (int i = 0; i < loop.Length; i++) loop[i] = Obj("WayPoint" + i, null, points[i, 0], 0, points[i, 1], points[i, 2]).transform;
		// Only WayPoint1, at z = 600, carries the WaitTrafficLight tag.
		loop[1].tag = "WaitTrafficLight";
		// Two cars, AICar8 and AICar4, with speeds 8 and 4, share the same waypoint array, and
		// both are made at the origin.
		foreach (int speed in new[] { 8, 4 }) {
			GameObject car = Obj("AICar" + speed, null);
			// The AICar-tagged box is 2.5 high and centred at 1.25, so it rests on the ground; it
			// sits under a body child rather than on the car root.
			Box("collider", Obj("body", car.transform).transform, new Vector3(0, 1.25f, 0), new Vector3(2, 2.5f, 4.5f), "AICar");
			WheelAnimator wheels = Obj("Wheels", car.transform).AddComponent<WheelAnimator>();
			// The wheels are listed front-left, front-right, rear-left, rear-right, 1.4 ahead of
			// and behind the car's centre.
			wheels.wheels = new[] { Obj("WheelFL", wheels.transform, -0.9f, 0.3f, 1.4f).transform, Obj("WheelFR", wheels.transform, 0.9f, 0.3f, 1.4f).transform, Obj("WheelRL", wheels.transform, -0.9f, 0.3f, -1.4f).transform, Obj("WheelRR", wheels.transform, 0.9f, 0.3f, -1.4f).transform };
			car.AddComponent<AICollision>();
			AIMove move = car.AddComponent<AIMove>();
			move.wayPoints = loop;
			move.speed = speed;
		}
		// The plane starts 200 to the right of the road and 300 up, turned to face +X.
		Obj("Plane", null, 200, 300, 0, 90).AddComponent<AIPlane>();
	}

	/// <summary>
	/// The Image goes out through the parameter, so the caller can store it in the window's
	/// windowBackground field in the same call. The returned transform becomes the parent for all
	/// of the window's controls.
	/// </summary>
	static Transform Background(Component window, out Image background) {
		background = UI<Image>("windowBackground", window.transform);
		return background.transform;
	}
}
