/*
 * Plays levels end to end through Game and its Runner, checking the printed screen listing, the
 * saved preferences and GameManager.ins. Every test opens its own Game on an empty save file
 * inside using, so Dispose's check that no errors were logged runs after each one. StartLevel
 * unlocks the level before opening it; passing false leaves the level on its startup window until
 * startGame is called. Waits count fixed frames, and the expected times assume the 50 frames a
 * second that the HUD test reads off the FPS counter.
 */
using UnityEngine;
using Xunit;

public class LevelTests {
	[Fact]
	public void ALevelStartsAtItsPointWithTheStartupWindowThenRuns() {
		using (Game g = new Game()) {
			// These are saved before the level loads, so the HUD can show them when the level
			// opens.
			PlayerPrefs.SetInt("money", 120);
			PlayerPrefs.SetInt("xp", 340);
			string shown = g.StartLevel(1, false) + g.Do("show");
			Assert.Contains("scene: Level1", shown);
			// The stub's Vector3 equality allows 1e-5, so the bus must stand on the start point to
			// within that.
			Assert.Equal(GameObject.Find("StartPoint_1").transform.position, Game.Bus.position);
			Assert.Contains("text MoneyText: 120", shown);
			Assert.Contains("text XPText: 340", shown);
			Assert.Contains("text titleText (green): Level: 1", shown);
			Assert.Contains("text levelText: Level 1: pick up the passengers", shown);

			shown = g.Do("call GameManager.startGame", "wait 2", "show");
			Assert.DoesNotContain("titleText", shown);
			// Show turns newlines into " / ", so this warning starting with an empty line appears
			// with a leading " / " after the colon.
			Assert.Contains("text WarningTextManager (blue):  / Level: 1", shown);
			Assert.Contains("text TimerText: 02:59", shown);
			Assert.Contains("text BusStopsText: 0/3", shown);
			Assert.Contains("text TimerText: 02:54", g.Do("wait 5", "show"));
		}
	}

	[Fact]
	public void ALevelWithoutTextSkipsTheStartupWindow() {
		using (Game g = new Game()) {
			g.StartLevel(3, false);
			// Level 3 has no startup text, so it is expected to be running without startGame.
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);
			Assert.Equal(GameObject.Find("StartPoint_3").transform.position, Game.Bus.position);
		}
	}

	[Fact]
	public void TheWelcomeBonusOnLevelTwoIsGivenOnce() {
		using (Game g = new Game()) {
			string shown = g.StartLevel(2) + g.Do("show");
			Assert.Contains("The company sent you a gift", shown);
			Assert.Contains("button oneTimeBonusButton", shown);
			Assert.Equal(GameManager.State.Paused, GameManager.ins.state);

			shown = g.Do("call GameManager.getOneTimeBonus", "show");
			Assert.Contains("$100 and 200 XP have been added", shown);
			Assert.Contains("text MoneyText: 100", shown);
			// Starting from an empty save, the gift leaves exactly 100 money and 200 XP.
			Assert.Equal(200, PlayerPrefs.GetInt("xp"));
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);

			// After a restart the gift is not offered again, so startGame leaves the level
			// running.
			g.Do("call GameManager.restartLevel", "call GameManager.startGame");
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);
		}
	}

	[Fact]
	public void DontShowBonusAgainOnLevelFourGivesNothing() {
		using (Game g = new Game()) {
			Assert.Contains("The company sent you a gift", g.StartLevel(4) + g.Do("show"));
			g.Do("call BonusWindow.dontShowBonusAgain");
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);
			// Declining gives no money but still sets oneTimeBonus to 1.
			Assert.Equal(0, PlayerPrefs.GetInt("money"));
			Assert.Equal(1, PlayerPrefs.GetInt("oneTimeBonus"));
		}
	}

	[Fact]
	public void DrivingAcceleratesBrakesReversesAndNotWithDoorsOpen() {
		using (Game g = new Game()) {
			g.StartLevel(1, false);
			g.Do("call GameManager.gearBackward");
			// Changing gear before startGame is expected to leave the forward gear, 1.
			Assert.Equal(1, GameManager.ins.getGear());

			g.Do("call GameManager.startGame", "call GameManager.startAccel", "wait 4");
			Assert.InRange(GameManager.ins.getSpeed(), 29, 31);
			Assert.Contains("text SpeedManager: 30", g.Do("show"));
			Assert.True(Game.Playing("Gas"));

			g.Do("call GameManager.startBrake");
			Assert.True(Game.Lit("BrakeLampL") && Game.Lit("BrakeLampR2"));
			Assert.True(Game.Playing("Brake"));
			g.Do("wait 1");
			// One second of braking must bring the speed to between 10 and 14, and three seconds
			// to a full stop.
			Assert.InRange(GameManager.ins.getSpeed(), 10, 14);
			g.Do("wait 2", "call GameManager.stopBrake");
			Assert.False(Game.Lit("BrakeLampL"));
			Assert.Equal(0, GameManager.ins.getSpeed());

			float z = Game.Bus.position.z;
			g.Do("call GameManager.gearBackward", "call GameManager.startAccel", "wait 2");
			Assert.True(Game.Lit("ReverseLampL") && Game.Lit("ReverseLampR"));
			// Reverse must carry the bus back along -Z; the check assumes the bus still faces
			// roughly +Z.
			Assert.True(Game.Bus.position.z < z - 2);
			// stopBrake is called on a bus that is not braking; then a second of braking ends the
			// reverse roll before the gear goes forward.
			g.Do("call GameManager.stopBrake", "call GameManager.startBrake", "wait 1", "call GameManager.stopBrake", "call GameManager.gearForward");
			Assert.False(Game.Lit("ReverseLampL"));

			// With the doors open, throttle only brings a warning and the bus stays at 0.
			Assert.Contains("Close the doors", g.Do("call GameManager.toggleDoors", "call GameManager.startAccel", "wait 1", "show"));
			Assert.Equal(0, GameManager.ins.getSpeed());
		}
	}

	[Fact]
	public void HarshBrakingCostsTenXP() {
		using (Game g = new Game()) {
			g.StartLevel(3, false);
			string shown = g.Do("call GameManager.startAccel", "wait 8", "call GameManager.startBrake", "wait 2", "show");
			// Braking hard after eight seconds of throttle costs 10 XP, taking an empty save to
			// -10.
			Assert.Contains("Harsh Braking! /  -10 XP", shown);
			Assert.Contains("text XPText: -10", shown);
		}
	}

	[Fact]
	public void ButtonsTheWheelAndTiltTurnTheBus() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			g.Do("call GameManager.startAccel", "wait 3", "call GameManager.stopAccel", "call GameManager.steerLeft", "wait 1");
			// The heading wraps, so a small left turn from 0 reads just under 360.
			Assert.InRange(Game.Heading, 340, 359);
			g.Do("call GameManager.stopSteer", "wait 0.5");
			float heading = Game.Heading;
			g.Do("call GameManager.steerRight", "wait 2", "call GameManager.stopSteer", "wait 0.5");
			// Either the heading grew by more than 10, or it wrapped past 360 to below 180.
			Assert.True(Game.Heading > heading + 10 || Game.Heading < 180 && heading > 180);

			heading = Game.Heading;
			g.Do("touch 300 150", "call GameManager.OnSteeringWheelStartSteer");
			// Drags the touch from y 150 down to y 5 in steps of 5, with one steer call each.
			for (int y = 145; y > 0; y -= 5) g.Do("touch 300 " + y, "call GameManager.OnSteeringWheelSteer");
			g.Do("wait 1");
			Assert.True(GameManager.ins.steer > 0.2f);
			Assert.InRange(Mathf.Repeat(Game.Heading - heading, 360), 5, 90);
			g.Do("call GameManager.OnSteeringWheelEnd", "touch", "wait 0.5");
			// Precision 1 rounds to one decimal, so the wheel must be back within 0.05 of centre
			// once the finger lifts.
			Assert.Equal(0, GameManager.ins.steer, 1);

			heading = Game.Heading;
			// In tilt mode with the default sensitivity of 1, -0.3 gives a steer of -0.54 in
			// BusController, which is a left turn.
			g.Do("call GameManager.setSteeringControl 0", "tilt -0.3", "call GameManager.startAccel", "wait 1");
			Assert.InRange(Mathf.Repeat(heading - Game.Heading, 360), 10, 90);
		}
	}

	[Fact]
	public void TurnSignalsBlinkToggleAndCancelAfterATurn() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			g.Do("call GameManager.startAccel", "wait 3", "call GameManager.stopAccel", "call GameManager.startLeftSignal");
			Assert.True(Game.Lit("SignalLampL") && Game.Lit("SignalLampL2"));
			Assert.True(GameManager.ins.audio.isPlaying);
			// After 0.36 s the blink is in its off half, with the lamp dark and the button at
			// alpha 0.66; another 0.36 s lights it again.
			Assert.Contains("button LeftSignalButton (alpha 0.66)", g.Do("wait 0.36", "show"));
			Assert.False(Game.Lit("SignalLampL"));
			// The newline right after the name proves no colour or alpha follows it.
			Assert.Contains("button LeftSignalButton\n", g.Do("wait 0.36", "show"));
			Assert.True(Game.Lit("SignalLampL"));

			g.Do("call GameManager.startRightSignal");
			Assert.True(Game.Lit("SignalLampR") && !Game.Lit("SignalLampL"));
			// Pressing the lit signal again cancels it, turning both the lamp and the sound off.
			g.Do("call GameManager.startRightSignal");
			Assert.False(Game.Lit("SignalLampR") || GameManager.ins.audio.isPlaying);

			g.Do("call GameManager.startLeftSignal", "call GameManager.steerLeft", "wait 2");
			Assert.True(GameManager.ins.bSignalLock);
			g.Do("call GameManager.stopSteer", "wait 2");
			// Two seconds of driving straight release the lock taken during the turn, and the
			// signal then goes off by itself.
			Assert.False(GameManager.ins.bSignalLock);
			Assert.Contains("button LeftSignalButton (alpha 0.66)", g.Do("wait 0.4", "show"));
			Assert.False(Game.Lit("SignalLampL") || GameManager.ins.audio.isPlaying);
		}
	}

	[Fact]
	public void SettingsSwitchTheControlModeAndKeepIt() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			Assert.Contains("image steeringWheelImage", g.Do("show"));
			string shown = g.Do("call GameManager.showSettingsWindow true", "show");
			Assert.Contains("toggle steeringWheelToggle on", shown);
			Assert.Equal(GameManager.State.Paused, GameManager.ins.state);

			// The two control toggles share a parent, so the runner's set turns the wheel toggle
			// off.
			shown = g.Do("set buttonToggle on", "set steeringSensitivitySlider 1.6", "wait 0.1", "show");
			Assert.Contains("toggle steeringWheelToggle off", shown);
			Assert.Contains("Steering Sensitivity: 1.6", shown);
			Assert.Contains("Steering Sensitivity: 1.0", g.Do("call SettingsWindow.resetSteeringSensitivity", "show"));
			shown = g.Do("set steeringSensitivitySlider 1.6", "call SettingsWindow.applySettings", "show");
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);
			Assert.Contains("button SteerLeft", shown);
			Assert.DoesNotContain("steeringWheelImage", shown);
			Assert.DoesNotContain("toggle", shown);
			Assert.Equal(1.6f, PlayerPrefs.GetFloat("SteeringSensitivity"), 3);
			g.Do("call GameManager.steerLeft");
			// One call runs one frame: -2 × 0.3 × 1.6 × 0.02 = -0.0192, with 1.6 the saved
			// sensitivity, checked to four decimals.
			Assert.Equal(-2 * 0.3f * 1.6f * 0.02f, GameManager.ins.steer, 4);

			shown = g.Do("call GameManager.restartLevel", "call GameManager.showSettingsWindow true", "show");
			Assert.Contains("toggle buttonToggle on", shown);
			Assert.Contains("button SteerLeft", shown);
		}
	}

	[Fact]
	public void PauseStopsTheTimerAndEscapeLeaves() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			g.Do("wait 1", "call GameManager.pauseGame true");
			float left = GameManager.ins.getTimeLeft();
			Assert.Contains("button resumeButton", g.Do("wait 3", "show"));
			// While the level is paused, the time left must not move at all.
			Assert.Equal(left, GameManager.ins.getTimeLeft());
			g.Do("call GameManager.restorePreviousState", "wait 1");
			Assert.True(GameManager.ins.getTimeLeft() < left - 0.9f);

			Assert.Contains("button resumeButton", g.Do("pause", "show"));
			Assert.Equal(GameManager.State.Paused, GameManager.ins.state);
			// The runner's pause command pauses the level too, and Escape from there leaves for
			// the level select.
			Assert.Contains("scene: LevelSelect", g.Do("key Escape"));
		}
	}

	[Fact]
	public void CamerasPointerMinimapAndHorn() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			g.Do("call GameManager.startAccel", "wait 1");
			Camera[] cameras = Game.Bus.GetComponent<BusController>().cameras;
			Transform pointer = GameManager.ins.busStopPointer;
			Assert.True(cameras[0].enabled);
			Assert.Equal(Game.Bus.position.y + 7, pointer.position.y, 2);
			// 355 is a -5° turn about X, written in the stub's 0 to 360 range.
			Assert.Equal(355, pointer.eulerAngles.x, 1);

			g.Do("call GameManager.nextCamera", "call GameManager.nextCamera", "wait 0.1");
			Assert.True(cameras[2].enabled && !cameras[0].enabled && !cameras[1].enabled);
			Assert.Equal(Game.Bus.position.y + 1, pointer.position.y, 2);

			// Two calls from camera 0 showed camera 2; with three cameras the third call wraps
			// back to 0 in BusController.Next, so looking left is checked on camera 0.
			g.Do("call GameManager.nextCamera", "call GameManager.lookLeft true", "wait 3");
			Assert.True(Vector3.Dot(cameras[0].transform.forward, Game.Bus.right) < -0.3f);
			g.Do("call GameManager.lookLeft false", "wait 4");
			Assert.True(Vector3.Dot(cameras[0].transform.forward, Game.Bus.right) > -0.1f);

			Transform stop = GameManager.ins.getCurrentBusStop();
			// The minimap icons are compared with VectorClose: the bus icon within 20, and the
			// stop icon, 40 along X from the stop, within 0.01.
			Assert.Equal(new Vector3(Game.Bus.position.x, 825, Game.Bus.position.z), GameObject.Find("MiniMapPlayerBus").transform.position, new VectorClose(20));
			Assert.Equal(new Vector3(stop.position.x + 40, 820, stop.position.z), GameObject.Find("MiniMapBusStop").transform.position, new VectorClose(0.01f));
			Assert.DoesNotContain("miniMapImage", g.Do("call GameManager.toggleMinimap", "show"));
			Assert.DoesNotContain("miniMapImage", g.Do("call GameManager.restartLevel", "show"));

			g.Do("call Horn.startHorn");
			Assert.True(Game.Playing("Horn"));
			g.Do("call Horn.stopHorn", "wait 0.1");
			Assert.InRange(GameObject.Find("Horn").audio.volume, 0.5f, 0.7f);
			g.Do("wait 0.5");
			// The horn fades after release: partly down after 0.1 s and silent 0.6 s after
			// release.
			Assert.Equal(0, GameObject.Find("Horn").audio.volume);
		}
	}

	[Fact]
	public void HudCountsFramesStacksRedWarningsAndFadesThem() {
		using (Game g = new Game()) {
			g.StartLevel(3, false);
			string shown = g.Do("wait 1", "show");
			// Fixed steps make the counter read exactly 50.
			Assert.Contains("text FPSCounter: 50.00", shown);
			Assert.Contains("text WarningTextManager (blue):  / Level: 3", shown);

			shown = g.Do("call GameManager.startAccel", "wait 8", "call GameManager.toggleDoors", "call GameManager.startAccel", "show");
			// Two red warnings stack, joined by " / "; the newline after the second proves nothing
			// follows it.
			Assert.Contains("text WarningTextManager (red): Slow Down! / Close the doors\n", shown);
			Assert.Contains("text WarningTextManager (red, alpha 0.", g.Do("wait 4.2", "show"));
			// The warning is faint after 4.2 s and gone a second later, since Show skips empty or
			// fully transparent text.
			Assert.DoesNotContain("WarningTextManager", g.Do("wait 1", "show"));
		}
	}

	class VectorClose : System.Collections.Generic.IEqualityComparer<Vector3> {
		readonly float tolerance;
		public VectorClose(float tolerance) { this.tolerance = tolerance; }
		public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= tolerance; }
		/// <summary>
		/// Every vector hashes alike, so the comparer's Equals alone decides.
		/// </summary>
		public int GetHashCode(Vector3 v) { return 0; }
	}
}
