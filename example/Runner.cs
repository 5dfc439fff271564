// Plays Unity's part: loads the scenes, runs the frames, and turns typed commands into
// what the UI's buttons, touches and keys do. The tests drive the same runner.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps only the output writer. The state it drives lives in the static Engine, Input and
/// PlayerPrefs, which the constructor resets or points at this run's file before scene 0 loads.
/// </summary>
public class Runner {
	readonly TextWriter output;

	public Runner(string prefsFile, TextWriter output) {
		this.output = output;
		Engine.Reset();
		Engine.Output = output.WriteLine;
		UnityEngine.Random.seed = 1;
		// This is set before scene 0 loads, so any script that reads preferences while the first
		// scene starts reads this file.
		PlayerPrefs.FilePath = prefsFile;
		Scenes.Register();
		Engine.LoadLevel(0);
	}

	public bool Quit { get { return Engine.QuitRequested; } }

	public void Run(string line) {
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0]) {
			// A call runs one frame even when no target is given, so the method's effects get a
			// frame to show.
			case "call": if (w.Length > 1) Call(w[1], w.Skip(2).ToArray()); Frame(); break;
			case "wait": Wait(Number(w, 1)); break;
			case "key":
				KeyCode key;
				// Case is ignored. Enum.TryParse also accepts a number, so "key 27" holds key code
				// 27 whether or not that value has a name.
				if (Enum.TryParse(w.Length > 1 ? w[1] : "None", true, out key)) Input.HoldKey(key);
				else output.WriteLine("no key " + w[1]);
				Frame(); break;
			case "touch":
				// Clearing first means "touch" with no coordinates lifts the finger. Like tilt,
				// touch runs no frame, so it takes effect in the frame of the next call or wait.
				Input.touches.Clear();
				if (w.Length > 2) Input.touches.Add(new Touch { position = new Vector2(Number(w, 1), Number(w, 2)) });
				break;
			case "set": Set(w.Length > 1 ? w[1] : "", w.Length > 2 ? w[2] : ""); Frame(); break;
			case "tilt": Input.acceleration = new Vector3(Number(w, 1), 0, 0); break;
			case "pause": Engine.ApplicationPause(true); Frame(); break;
			case "show": Show(); break;
			case "where": Where(w.Length > 1 ? w[1] : ""); break;
			default: output.WriteLine("commands: call TYPE.METHOD [ARGS], set NAME VALUE, wait SECONDS, key NAME, touch [X Y], tilt X, pause, show, where NAME"); break;
		}
		if (Quit) output.WriteLine("application quit");
	}

	static float Number(string[] w, int i) {
		float f;
		// A missing or unparsable word gives 0. The invariant culture reads 1.5 the same way in
		// every locale.
		return w.Length > i && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
	}

	public void Wait(float seconds) {
		// Seconds become whole fixed steps, rounded: with a 0.02 s step, wait 0.36 runs 18 frames
		// and wait 0.001 runs none. The loop stops early once the game asks to quit.
		for (int i = (int)Math.Round(seconds / Engine.FixedStep); i > 0 && !Quit; i--) Frame();
	}

	// One frame; a scene loaded at its end gets its first frame too, so what shows has started.
	void Frame() {
		int loads = Engine.Loads;
		Engine.Frame();
		// Only one extra frame is run; a scene loaded by that second frame waits for the next
		// command.
		if (Engine.Loads != loads) Engine.Frame();
	}

	// The public method on the live component of that type, arguments converted to its parameters.
	void Call(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		// The type is split off at the last dot and looked up by full name in the game scripts'
		// assembly. With no dot, or a dot first, nothing is found. The component taken is the
		// first in Engine.Objects order that is of that type or derives from it.
		Type type = dot > 0 ? typeof(GameManager).Assembly.GetType(target.Substring(0, dot)) : null;
		Component live = type == null ? null : Engine.Objects.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c));
		if (live == null) { output.WriteLine("no live " + target.Substring(0, Math.Max(dot, 0)) + " in this scene"); return; }
		// Overloads with the right argument count are tried in turn. One whose arguments don't all
		// convert from their strings is skipped, and the message below means none fitted.
		foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length == args.Length)) {
			object[] values;
			try { values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray(); }
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { continue; }
			// An exception thrown inside the method is logged instead of ending the run. It still
			// counts as a call made, so no other overload is tried.
			try { m.Invoke(live, values); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return;
		}
		output.WriteLine("no method " + target + " taking " + args.Length + " argument(s)");
	}

	// What a touch on a toggle or a slider does; a toggle turned on turns its siblings off, as a toggle group.
	void Set(string name, string value) {
		GameObject g = GameObject.Find(name);
		Toggle toggle = g == null ? null : g.GetComponent<Toggle>();
		Slider slider = g == null ? null : g.GetComponent<Slider>();
		if (toggle != null) {
			// Only "on" or "true" turn a toggle on; any other value, or none, turns it off.
			toggle.isOn = value == "on" || value == "true";
			if (toggle.isOn) {
				// Siblings are toggles with the same parent, so "set buttonToggle on" turns
				// steeringWheelToggle off when the two share a parent. Turning a toggle off leaves
				// its siblings as they are.
				foreach (Toggle other in Engine.Objects.Select(o => o.GetComponent<Toggle>()).Where(t => t != null && t != toggle && t.transform.parent == toggle.transform.parent)) other.isOn = false;
			}
		}
		else if (slider != null) slider.value = Number(new[] { value }, 0);
		else output.WriteLine("no toggle or slider " + name + " on screen");
	}

	// Every UI element active and enabled on screen, one a line.
	void Show() {
		foreach (GameObject g in Engine.Objects) {
			Graphic graphic = g.GetComponent<Graphic>();
			Selectable selectable = g.GetComponent<Selectable>();
			// Each object prints at most one line: an enabled toggle, slider or button first, then
			// its text, then any other enabled graphic. An object whose control is disabled is
			// listed by its graphic instead.
			if (selectable is Toggle && selectable.enabled) output.WriteLine("toggle " + g.name + (((Toggle)selectable).isOn ? " on" : " off"));
			else if (selectable is Slider && selectable.enabled) output.WriteLine("slider " + g.name + " " + ((Slider)selectable).value.ToString("0.0", CultureInfo.InvariantCulture));
			else if (selectable is Button && selectable.enabled) output.WriteLine("button " + g.name + Colour(selectable.colors.normalColor));
			else if (graphic is Text) {
				Text t = (Text)graphic;
				if (t.enabled && t.text != "" && t.color.a > 0) output.WriteLine("text " + g.name + Colour(t.color) + ": " + t.text.Replace("\n", " / "));
			}
			else if (graphic != null && graphic.enabled) output.WriteLine((graphic is RawImage ? "raw image " : "image ") + g.name);
		}
	}

	static string Colour(Color c) {
		// Only clear hues are named, and red is tested first. For example, (0, 1, 0) gives "
		// (green)", white gives nothing, and white at alpha 0.66 gives " (alpha 0.66)".
		string name = c.r > 0.5f && c.g < 0.5f ? "red" : c.b > 0.5f && c.r < 0.5f ? "blue" : c.g > 0.5f && c.r < 0.5f ? "green" : "";
		if (c.a < 0.99f) name += (name == "" ? "" : ", ") + "alpha " + Math.Max(c.a, 0).ToString("0.00", CultureInfo.InvariantCulture);
		return name == "" ? "" : " (" + name + ")";
	}

	void Where(string name) {
		// This also matches an instantiated copy, which Unity names with "(Clone)" appended; the
		// first match in Engine.Objects wins.
		GameObject g = Engine.Objects.FirstOrDefault(o => o.name == name || o.name == name + "(Clone)");
		if (g == null) { output.WriteLine("no " + name + " in this scene"); return; }
		Vector3 p = g.transform.position;
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.0}, {2:0.0}, {3:0.0}) heading {4:0.0}", g.name, p.x, p.y, p.z, g.transform.eulerAngles.y));
	}
}
