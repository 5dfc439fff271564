// Stand-in for the Unity engine (UnityEngine.dll): time, input, application, player prefs,
// random numbers, screen and debug log, as the scripts use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode { None, Escape }

	public struct Touch {
		public Vector2 position;
	}

	// What the player's hands do, as the host sets it.
	public static class Input {
		public static Vector3 acceleration { get; set; }
		public static readonly List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
		// Holds the key down during the next frame.
		public static void HoldKey(KeyCode key) { Engine.keys.Add(key); }
	}

	public static class Application {
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		// Replaces the scene at the end of the frame.
		public static void LoadLevel(string name) {
			int index = Engine.LevelIndex(name);
			if (index < 0) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.pendingLevel = index;
		}
		public static void LoadLevel(int index) {
			if (index < 0 || index >= Engine.scenes.Count) {
				Debug.LogError("Level '' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.pendingLevel = index;
		}
		/// <summary>
		/// Only writes the address to the host's output; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("open URL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	// Kept in a file between runs; the host names the file.
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		public static string FilePath {
			get { return file; }
			set {
				file = value;
				values = new Dictionary<string, object>();
				if (file == null || !File.Exists(file)) return;
				foreach (string line in File.ReadAllLines(file)) {
					string[] p = line.Split('\t');
					if (p[1] == "i") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
					else if (p[1] == "f") values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
					else values[p[0]] = Uri.UnescapeDataString(p[2]);
				}
			}
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void Save() {
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string text = kv.Value is string ? Uri.EscapeDataString((string)kv.Value) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(kv.Key + "\t" + type + "\t" + text);
			}
			File.WriteAllLines(file, lines);
		}
	}

	public static class Random {
		static System.Random rng = new System.Random();
		public static int seed { set { rng = new System.Random(value); } }
		// int: max exclusive; float: max inclusive.
		public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (max - min) * (float)(rng.Next(0, (1 << 24) + 1) / (double)(1 << 24)); }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	// On standard error: a player never sees it.
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) {
			Engine.Errors.Add(message.ToString());
			Console.Error.WriteLine("Error: " + message);
		}
		public static void LogException(Exception e) { LogError(e.ToString()); }
		// Draws a line in the editor's scene view; there is none here.
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
