// The scenes in build order, built in code with the objects, names, tags and inspector fields
// that the scripts look up. Unity's scenes and art are not in the project: art is left blank.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// The order here is the build index that Engine.LoadLevel takes: MainMenu 0, VehicleSelect 1,
	/// LevelSelect 2, Level1 3.
	/// </summary>
	public static void Register() {
		Engine.AddScene("MainMenu", MainMenu);
		Engine.AddScene("VehicleSelect", VehicleSelect);
		Engine.AddScene("LevelSelect", LevelSelect);
		Engine.AddScene("Level1", Level1);
	}

	/// <summary>
	/// The parent is set before position and rotation, so x, y, z and yaw are relative to it; with
	/// no parent they are world values. Yaw turns about Y only.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float yaw = 0) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent);
		g.transform.localPosition = new Vector3(x, y, z);
		g.transform.localRotation = Quaternion.Euler(0, yaw, 0);
		return g;
	}

	/// <summary>
	/// The RectTransform is among the constructor types, and Engine.Copy keeps a RectTransform when
	/// such an object is instantiated.
	/// </summary>
	static T UI<T>(string name, Transform parent) where T : Component {
		GameObject g = new GameObject(name, typeof(RectTransform), typeof(T));
		if (parent != null) g.transform.SetParent(parent);
		return g.GetComponent<T>();
	}

	// A button with its image, as Unity makes one.
	static Button Button(string name, Transform parent) {
		Button b = UI<Button>(name, parent);
		b.gameObject.AddComponent<Image>();
		return b;
	}

	static Text Label(string name, Transform parent, string text = "") {
		Text t = UI<Text>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>
	/// The box takes a local position with no rotation of its own, so it inherits any turn of its
	/// parent. The tag lands on the new object, which carries only this collider.
	/// </summary>
	static Collider Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = "Untagged", bool trigger = false) {
		Collider c = Obj(name, parent, position.x, position.y, position.z).AddComponent<Collider>();
		c.size = size;
		c.tag = tag;
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>
	/// The clip is named after the object, so a button named Horn gets HornSound.
	/// </summary>
	static AudioSource Sound(GameObject g) {
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = new AudioClip { name = g.name + "Sound" };
		return a;
	}

	static void MainMenu() {
		Transform canvas = Obj("Canvas").transform;
		Label("Title", canvas, "CityBus Driver");
		foreach (string b in new[] { "PlayButton", "ResetButton", "RateButton", "FacebookButton" }) Button(b, canvas);
		MainMenuManager menu = Obj("MainMenuManager").AddComponent<MainMenuManager>();
		menu.loadingImage = UI<Image>("loadingImage", canvas);
	}

	// The two vehicles, as prefabs: a city bus and an articulated bus.
	public static Transform[] Buses() {
		// Everything here is made inside Engine.Prefab, so it stays outside the scene, and each
		// call builds a new pair. Index 0 is the city bus and index 1 the articulated bus, the
		// order that VehicleSelect's money, XP and level arrays follow.
		return Engine.Prefab(() => {
			// The rear body is a separate kinematic template tagged BusTrailer, held only through
			// rearBodyPrefab. Its box is centred 4.3 behind its origin and is 8 long, so it spans
			// z -8.3 to -0.3.
			GameObject rear = new GameObject("RearBody", typeof(Rigidbody));
			rear.tag = "BusTrailer";
			rear.GetComponent<Rigidbody>().isKinematic = true;
			Collider rearBox = rear.AddComponent<Collider>();
			rearBox.center = new Vector3(0, 1.5f, -4.3f);
			rearBox.size = new Vector3(2.6f, 3, 8);
			Transform articulated = Bus("ArticulatedBus");
			ArticulatedBus a = articulated.gameObject.AddComponent<ArticulatedBus>();
			a.rb = articulated.rigidbody;
			a.rearBodyPrefab = rear.transform;
			// The hitch point is 6.3 behind the bus origin, 0.3 past the back of bodyMain, which
			// spans z -6 to 6.
			a.rearBodyPosition = Obj("RearBodyPosition", articulated, 0, 0, -6.3f).transform;
			return new[] { Bus("CityBus"), articulated };
		});
	}

	static Transform Bus(string name) {
		// The root's Rigidbody is left non-kinematic, so Physics.Step moves the bus by its
		// velocity and its PlayerBus boxes under body_main can raise collisions.
		Transform bus = new GameObject(name, typeof(Rigidbody)).transform;
		Transform body = Obj("body_main", bus).transform;
		BusDoors doors = Obj("Doors", body).AddComponent<BusDoors>();
		// The door pivots and the LoadingPos and UnloadingPos points share z 4.5 and 0.5. The
		// pivots sit on the right side at x = 1.3, and the positions 3.5 out, turned to face +X.
		doors.doorPivot1 = Obj("DoorPivot1", doors.transform, 1.3f, 0, 4.5f).transform;
		doors.doorPivot2 = Obj("DoorPivot2", doors.transform, 1.3f, 0, 0.5f).transform;
		Box("bodyMain", body, new Vector3(0, 1.5f, 0), new Vector3(2.6f, 3, 12), "PlayerBus");
		Box("bodyFront", body, new Vector3(0, 1.5f, 5.8f), new Vector3(2.6f, 3, 0.4f), "PlayerBus");
		Transform blinkers = Obj("Blinkers", bus).transform;
		foreach (string lamp in new[] { "BrakeLampL", "BrakeLampR", "BrakeLampL2", "BrakeLampR2", "SignalLampL", "SignalLampR", "SignalLampL2", "SignalLampR2", "ReverseLampL", "ReverseLampR" }) {
			// The side comes from the name with any trailing 2 trimmed, and only the Signal lamps
			// ending in 2 go to the front. So SignalLampL2 is placed at (-1.2, 1, 5.9) and
			// BrakeLampR2 at (1.2, 1, -5.9).
			Obj(lamp, blinkers, lamp.TrimEnd('2').EndsWith("L") ? -1.2f : 1.2f, 1, lamp.StartsWith("Signal") && lamp.EndsWith("2") ? 5.9f : -5.9f).AddComponent<MeshRenderer>();
		}
		Obj("Com", bus, 0, 1, 0);
		Obj("LoadingPos", bus, 3.5f, 0, 4.5f, 90);
		Obj("UnloadingPos", bus, 3.5f, 0, 0.5f, 90);
		BusController controller = bus.gameObject.AddComponent<BusController>();
		// The cameras are in this order: rear, high rear, driver's view.
		controller.cameras = new[] {
			Obj("RearCamera", bus, 0, 6, -15).AddComponent<Camera>(),
			Obj("RearTopcamera", bus, 0, 12, -18).AddComponent<Camera>(),
			Obj("DriverFrontPos", bus, 0, 2.5f, 5.5f).AddComponent<Camera>()
		};
		return bus;
	}

	static void VehicleSelect() {
		Transform canvas = Obj("Canvas").transform;
		VehicleSelectManager select = Obj("VehicleSelectManager").AddComponent<VehicleSelectManager>();
		select.vehicles = Buses();
		select.vehiclePosition = Obj("VehiclePosition", null, 0, 0, 10, 150).transform;
		// These arrays follow the order of Buses. The city bus is free at level 1; the articulated
		// bus needs 500 money, 1000 XP and level 3.
		select.vehicleMoney = new[] { "0", "500" };
		select.vehicleXP = new[] { "0", "1000" };
		select.vehicleLevel = new[] { "1", "3" };
		select.requirementsBar = UI<Image>("requirementsBar", canvas);
		select.neededMoneyText = Label("neededMoneyText", select.requirementsBar.transform);
		select.neededXPText = Label("neededXPText", select.requirementsBar.transform);
		select.neededLevelText = Label("neededLevelText", select.requirementsBar.transform);
		select.lockedText = Label("lockedText", canvas);
		foreach (string b in new[] { "PreviousButton", "NextButton" }) Button(b, canvas);
		select.acceptButton = Button("acceptButton", canvas);
		select.loadingImage = UI<Image>("loadingImage", canvas);
	}

	static void LevelSelect() {
		Transform canvas = Obj("Canvas").transform;
		// Ten buttons, Level_1 to Level_10, one for each of the ten levels that Level1 sets up.
		for (int i = 1; i <= 10; i++) {
			LevelButton level = Button("Level_" + i, canvas).gameObject.AddComponent<LevelButton>();
			level.lockedImage = UI<Image>("lockedImage", level.transform);
		}
		LevelSelectManager select = Obj("LevelSelectManager").AddComponent<LevelSelectManager>();
		// The button named SpareDriverButton is the one wired as randomMissionButton.
		select.randomMissionButton = Button("SpareDriverButton", canvas);
		Button("FreeDrivingButton", canvas);
		Button("BackButton", canvas);
		select.loadingImage = UI<Image>("loadingImage", canvas);
		Window(Obj("FeedbackWindow").AddComponent<FeedbackWindow>(), canvas);
	}

	static void Window(FeedbackWindow w, Transform canvas) {
		w.transform.SetParent(canvas);
		Background(w, out w.windowBackground);
		w.text = Label("text", w.windowBackground.transform);
		w.acceptButton = Button("acceptButton", w.windowBackground.transform);
	}
}
