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
		int start = output.GetStringBuilder().Length;
		foreach (string c in commands) Runner.Run(c);
		return output.ToString().Substring(start);
	}

	// From the main menu to level N with the selected vehicle; startGame when asked.
	public string StartLevel(int level, bool start = true) {
		PlayerPrefs.SetInt("levelUnlocked" + level, 1);
		return Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect", "call LevelSelectManager.loadMap1Level " + level)
			+ (start ? Do("call GameManager.startGame") : "");
	}

	public static Transform Bus { get { return GameManager.ins.getBus(); } }
	public static float Heading { get { return Bus.eulerAngles.y; } }
	public static bool Lit(string lamp) { return GameObject.Find(lamp).GetComponent<MeshRenderer>().enabled; }
	public static bool Playing(string name) { return GameObject.Find(name).audio.isPlaying; }

	public static T Live<T>() where T : Component {
		foreach (GameObject g in Engine.Objects) {
			T c = g.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	public void Dispose() {
		Assert.Empty(Engine.Errors);
		File.Delete(prefs);
	}
}
