/*
 * Runs the vehicle choice screen. Start reads money, XP, level flags and vehicle unlock flags from
 * PlayerPrefs, then initVehicle spawns the vehicle at vehicleIndex and checks its requirements.
 * nextVehicle and previousVehicle step through the vehicles array and replace the spawned model.
 * loadLevelSelect buys the vehicle if it is not yet unlocked, stores the choice and loads the
 * level select scene, but only when initVehicle left locked false.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleSelectManager : MonoBehaviour {

	// Variables
	public Transform[] vehicles;
	public Transform vehiclePosition;
	public string[] vehicleMoney;
	public string[] vehicleXP;
	public string[] vehicleLevel;

	public Text neededMoneyText;
	public Text neededXPText;
	public Text neededLevelText;
	public Text lockedText;
	public Image requirementsBar;
	public Button acceptButton;
	public Image loadingImage;

	private int vehicleIndex;
	private int previousVehicleIndex;
	private Transform currentVehicle;
	/// <summary>
	/// Unlock flags per level and per vehicle, where 1 means unlocked. vehicleLevel values index
	/// levelUnlocked, so they must lie in 0 to 99, and the vehicles array must have no more than 20
	/// entries to fit vehicleUnlocked.
	/// </summary>
	private int[] levelUnlocked;
	private int[] vehicleUnlocked;
	private bool locked;
	private int money;
	private int xp;
	private bool loading;

	// Use this for initialization
	void Start () {
		locked = false;
		currentVehicle = null;

		money = PlayerPrefs.GetInt ("money", 0);
		xp = PlayerPrefs.GetInt ("xp", 0);
		levelUnlocked = new int[100];
		// Levels 0 and 1 count as unlocked whatever is stored.
		levelUnlocked [0] = 1;
		levelUnlocked [1] = 1;
		for (int i = 2; i < levelUnlocked.Length; i++) {
			levelUnlocked [i] = PlayerPrefs.GetInt ("levelUnlocked" + i.ToString (), 0);
		}

		vehicleUnlocked = new int[20];
		vehicleUnlocked [0] = 1;
		// The first vehicle is stored as unlocked, so initVehicle returns early for it and it can
		// be picked without cost.
		PlayerPrefs.SetInt("vehicleUnlocked0", 1);
		PlayerPrefs.Save ();
		for (int i = 1; i < vehicleUnlocked.Length; i++) {
			vehicleUnlocked[i]=PlayerPrefs.GetInt("vehicleUnlocked"+i.ToString(), 0);
		}

		vehicleIndex = 0;
		previousVehicleIndex = -1;

		initVehicle ();

		loadingImage.gameObject.SetActive(false);
		loading = false;
	}

	// Update is called once per frame
	void Update () {

		if (Input.GetKey(KeyCode.Escape)) {
			Application.LoadLevel("MainMenu");
		}
	}

	void initVehicle () {
		lockedText.text = string.Empty;
		locked = false;
		acceptButton.gameObject.SetActive (true);
		currentVehicle = Instantiate (vehicles [vehicleIndex], vehiclePosition.position, vehiclePosition.rotation) as Transform;
		// Recording the spawned index lets nextVehicle and previousVehicle see when a clamped
		// index did not change, so they skip respawning.
		previousVehicleIndex = vehicleIndex;

		if (vehicleUnlocked[vehicleIndex]==1) {
			requirementsBar.gameObject.SetActive(false);
			return;
		}

		requirementsBar.gameObject.SetActive (true);
		Color textColor = new Color (0.0f, 1.0f, 0.0f);
		neededMoneyText.color = textColor;
		neededXPText.color = textColor;
		neededLevelText.color = textColor;

		neededMoneyText.text = vehicleMoney[vehicleIndex];
		neededXPText.text = vehicleXP[vehicleIndex];
		neededLevelText.text = vehicleLevel [vehicleIndex];

		// Check for unlocked/locked
		if (levelUnlocked [int.Parse (vehicleLevel [vehicleIndex])] == 0) {
			lockedText.text = "LOCKED";
			Color textNotAvailableColor = new Color (1.0f, 0.0f, 0.0f);
			neededLevelText.color = textNotAvailableColor;
			locked = true;
			acceptButton.gameObject.SetActive(false);
		}
		if (money < int.Parse (vehicleMoney [vehicleIndex])) {
			lockedText.text = "LOCKED";
			Color textNotAvailableColor = new Color (1.0f, 0.0f, 0.0f);
			neededMoneyText.color = textNotAvailableColor;
			locked = true;
			acceptButton.gameObject.SetActive(false);
		}
		if (xp < int.Parse (vehicleXP[vehicleIndex])) {
			lockedText.text = "LOCKED";
			Color textNotAvailableColor = new Color (1.0f, 0.0f, 0.0f);
			neededXPText.color = textNotAvailableColor;
			locked = true;
			acceptButton.gameObject.SetActive(false);
		}
	}

	public void nextVehicle () {
		vehicleIndex++;
		if (vehicleIndex >= vehicles.Length) {
			vehicleIndex = vehicles.Length-1;
		}
		if (previousVehicleIndex==vehicleIndex) {
			return;
		}
		// The old model and any object tagged BusTrailer are removed before the new vehicle is
		// spawned.
		Destroy (currentVehicle.gameObject);
		GameObject bustrailer = GameObject.FindGameObjectWithTag("BusTrailer");
		if (bustrailer != null) {
			Destroy(bustrailer);
		}
		initVehicle ();
	}

	public void previousVehicle () {
		vehicleIndex--;
		if (vehicleIndex < 0) {
			vehicleIndex = 0;
		}
		if (previousVehicleIndex==vehicleIndex) {
			return;
		}
		Destroy (currentVehicle.gameObject);
		GameObject bustrailer = GameObject.FindGameObjectWithTag("BusTrailer");
		if (bustrailer != null) {
			Destroy(bustrailer);
		}
		initVehicle ();
	}

	public void loadLevelSelect () {
		if (locked) {
			return;
		}

		if (loading) {
			return;
		}

		// They earned it, they deserve it.
		if (!locked&&vehicleUnlocked[vehicleIndex]==0) {
			PlayerPrefs.SetInt("vehicleUnlocked"+vehicleIndex.ToString(),1);
			PlayerPrefs.Save ();
			vehicleUnlocked[vehicleIndex]=1;
			money -= int.Parse (vehicleMoney[vehicleIndex]);
			PlayerPrefs.SetInt("money",money);
			PlayerPrefs.Save ();
		}

		PlayerPrefs.SetInt ("selectedVehicle", vehicleIndex);
		PlayerPrefs.Save ();

		loadingImage.gameObject.SetActive (true);
		// The loading flag blocks repeat presses while the scene loads.
		loading = true;
		Application.LoadLevel ("LevelSelect");
	}
}
