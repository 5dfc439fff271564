// Test helper: one game as the example starts it, with an empty save file, driven by commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable {
	readonly StringWriter output = new StringWriter();
	readonly string prefs = Path.GetTempFileName();
	public readonly Runner Runner;

	public Game() {
		File.WriteAllText(prefs, "");
		Runner = new Runner(prefs, output);
	}

	// Runs the commands and returns what they printed.
	public string Do(params string[] commands) {
		// Only text written after this offset is returned, so each call sees just its own
		// commands' output.
		int start = output.GetStringBuilder().Length;
		foreach (string c in commands) Runner.Run(c);
		return output.ToString().Substring(start);
	}

	// From the main menu to level N with the selected vehicle; startGame when asked.
	public string StartLevel(int level, bool start = true) {
		// The save file starts empty, so the level is marked unlocked before the menus are driven
		// to it.
		PlayerPrefs.SetInt("levelUnlocked" + level, 1);
		return Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect", "call LevelSelectManager.loadMap1Level " + level)
			+ (start ? Do("call GameManager.startGame") : "");
	}

	// Drives up to z at no more than 10 m/s, brakes to a stop there, then serves the stop.
	public string ServeStopAt(float z) {
		string said = Do("call GameManager.startAccel");
		float v;
		// until it would stop there, or the stop's own braking has stopped it
		for (int i = 0; (v = Bus.rigidbody.velocity.magnitude) * v / 12 < z - Bus.position.z - 1 && (i < 10 || v > 0.01f); i++) {
			Assert.True(i < 3000, "the bus did not get to " + z);
			said += Do(v < 10 ? "call GameManager.startAccel" : "call GameManager.stopAccel");
		}
		said += Do("call GameManager.startBrake", "wait 3", "show", "call GameManager.toggleDoors", "wait 3");
		// Polls every half second, for at most 50 s.
		for (int i = 0; GameObject.Find("LoadingText").GetComponent<UnityEngine.UI.Image>().enabled; i++) {
			Assert.True(i < 100, "the passengers did not get on");
			said += Do("wait 0.5");
		}
		return said + Do("call GameManager.toggleDoors", "wait 2");
	}

	public static Transform Bus { get { return GameManager.ins.getBus(); } }
	public static float Heading { get { return Bus.eulerAngles.y; } }
	public static bool Lit(string lamp) { return GameObject.Find(lamp).GetComponent<MeshRenderer>().enabled; }
	public static bool Playing(string name) { return GameObject.Find(name).audio.isPlaying; }

	/// <summary>
	/// Gives the first match in Engine.Objects order, or null if no object has one.
	/// </summary>
	public static T Live<T>() where T : Component {
		foreach (GameObject g in Engine.Objects) {
			T c = g.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	public void Dispose() {
		// Runs before the delete, so a game that logged errors fails its test and keeps its save
		// file.
		Assert.Empty(Engine.Errors);
		File.Delete(prefs);
	}
}
