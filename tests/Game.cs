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
