/*
 * Drives the bus and the AI traffic through the Game harness and checks fines, damage, AI car
 * movement and the articulated bus's rear body. Fines are read from GameManager's
 * trafficViolationXP and trafficViolationMoney and from the warning text. Each run of waits and
 * control calls is timed to put the bus at a given place during a given light phase. The
 * SpareDriver helper seeds oneTimeBonus and walks the menus into a mission, which the no-entry,
 * free driving and crash tests use. Some tests advance time in one-second steps and measure scene
 * objects between steps.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class TrafficTests {
	[Fact]
	public void CrossingAtRedAndSpeedingAreFinedOnce() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			// Full throttle for 13 s carries the bus past TrafficLight1 while it is red and while
			// it is over the limit.
			string shown = g.Do("call GameManager.startAccel", "wait 13", "show");
			Assert.True(GameObject.Find("TrafficLight1").GetComponent<TrafficLightsEU>().isRed());
			Assert.Contains("Speed Limit Violation! /  -50 XP, -$15  / Red Light Violation! /  -100 XP, -$30", shown);
			// Each fine is counted once: 50 + 100 = 150 XP and 15 + 30 = 45 money, so the money
			// shown goes from 0 to -45.
			Assert.Equal(150, GameManager.ins.trafficViolationXP);
			Assert.Equal(45, GameManager.ins.trafficViolationMoney);
			Assert.Contains("text MoneyText: -45", shown);
		}
	}

	[Fact]
	public void AtGreenAndWithinToleranceNothingIsFined() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			// The 25 s wait and the throttle pulses put the bus at z 93 to 96 at a speed of 30.5
			// to 35. The next 7 s then carry it past z 147 while the light is not red and without
			// a fine.
			g.Do("wait 25", "call GameManager.startAccel", "wait 4.6", "call GameManager.stopAccel", "wait 5", "call GameManager.startAccel", "wait 1", "call GameManager.stopAccel", "wait 0.4");
			Assert.InRange(Game.Bus.position.z, 93, 96);
			Assert.InRange(GameManager.ins.getSpeed(), 30.5f, 35);
			g.Do("wait 7");
			Assert.True(Game.Bus.position.z > 147);
			Assert.False(GameObject.Find("TrafficLight1").GetComponent<TrafficLightsEU>().isRed());
			Assert.Equal(0, GameManager.ins.trafficViolationXP);
		}
	}

	/// <summary>
	/// Walks main menu, vehicle select and level select into the named LevelSelectManager mission
	/// and starts it, returning all of the output.
	/// </summary>
	static string SpareDriver(Game g, string mission) {
		PlayerPrefs.SetInt("oneTimeBonus", 1);
		return g.Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect", "call LevelSelectManager." + mission, "call GameManager.startGame");
	}

	[Fact]
	public void TheNoEntrySignFines() {
		using (Game g = new Game()) {
			SpareDriver(g, "loadRandomMission");
			// From the random mission start, reversing for 5 s passes the No Entry sign.
			string shown = g.Do("call GameManager.gearBackward", "call GameManager.startAccel", "wait 5", "show");
			Assert.Contains("No Entry! /  -50 XP, -$10", shown);
			Assert.Equal(10, GameManager.ins.trafficViolationMoney);
		}
	}

	[Fact]
	public void FreeDrivingHasNoFinesAndNoDamage() {
		using (Game g = new Game()) {
			SpareDriver(g, "loadFreeDriving");
			// The same reverse run as the no-entry test, then braking and driving forward, must
			// cost nothing in free driving.
			g.Do("call GameManager.gearBackward", "call GameManager.startAccel", "wait 5", "call GameManager.startBrake", "wait 2", "call GameManager.stopBrake");
			g.Do("call GameManager.gearForward", "call GameManager.startAccel", "wait 9");
			Assert.True(Game.Bus.position.z > -30);
			Assert.Equal(0, GameManager.ins.trafficViolationXP);
			Assert.Equal(0, GameManager.ins.damage);
		}
	}

	[Fact]
	public void ACrashGivesDamageOnceInFiveSecondsAndFullDamageFails() {
		using (Game g = new Game()) {
			SpareDriver(g, "loadRandomMission");
			// From the random mission start, 4 s of throttle ends in a crash.
			string shown = g.Do("call GameManager.startAccel", "wait 4", "show");
			Assert.Contains("Crash! -30 XP", shown);
			Assert.Contains("text XPText: -30", shown);
			float damage = GameManager.ins.damage;
			Assert.InRange(damage, 15, 25);
			// The damage bar is two units wide per damage point, compared to two decimal places.
			Assert.Equal(damage * 2, GameObject.Find("DamageBar").GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.x, 2);

			// A second hit within five seconds of the first is ignored, so damage is unchanged.
			g.Do("call GameManager.giveDamage 50");
			Assert.Equal(damage, GameManager.ins.damage);

			// After 5 s the hit counts. A first value of 15 to 25 plus 90 passes 100, so damage is
			// held at 100 and the level fails.
			shown = g.Do("wait 5", "call GameManager.giveDamage 90", "show");
			Assert.Equal(100, GameManager.ins.damage);
			Assert.Contains("text titleText (red): LEVEL FAILED!", shown);
			Assert.Contains("text detailText: Maximum damage!", shown);
		}
	}

	[Fact]
	public void AICarsDriveTheirLoopAndStopBehindACar() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			Transform[] cars = { GameObject.Find("AICar8").transform, GameObject.Find("AICar4").transform };
			Transform plane = GameObject.Find("Plane").transform;
			Vector3 planeStart = plane.position;
			bool stoppedBehind = false;
			float[] driven = new float[2];
			// Runs eighty one-second steps. Distance is added only for a car that was below y 1 at
			// the step's start, so a car lifted out of the way adds nothing. A car counts as
			// stopped behind when it moved less than 0.1 in the step while the other car lies 5 to
			// 20 ahead along its own forward axis.
			for (int second = 0; second < 80; second++) {
				Vector3[] before = cars.Select(c => c.position).ToArray();
				g.Do("wait 1");
				for (int i = 0; i < 2; i++) {
					if (before[i].y < 1) driven[i] += (cars[i].position - before[i]).magnitude;
					float ahead = Vector3.Dot(cars[1 - i].position - cars[i].position, cars[i].forward);
					stoppedBehind |= (cars[i].position - before[i]).magnitude < 0.1f && ahead > 5 && ahead < 20;
				}
			}
			// After the run both cars are on the road at y 0.3 and each has driven over 300. The
			// plane has moved 30 per second along x, 2400 in all.
			Assert.All(cars, c => Assert.Equal(0.3f, c.position.y, 2));
			Assert.All(driven, d => Assert.True(d > 300));
			Assert.True(stoppedBehind);
			Assert.Equal(planeStart.x + 30 * 80, plane.position.x, 0);
		}
	}

	[Fact]
	public void AICarsGoOnPastALightAtEitherEndOfTheLoopAndANewCarStartsWhenEveryWaypointIsTaken() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			AIMove car8 = GameObject.Find("AICar8").GetComponent<AIMove>();
			// Reversing car 4 and tagging the loop's end waypoints as lights checks that cars
			// waiting at either end move on. After 100 s, car 8 must still move more than 1 in 2
			// s.
			GameObject.Find("AICar4").GetComponent<AIMove>().reverse = true;
			GameObject.Find("WayPoint0").tag = "WaitTrafficLightReverse";
			GameObject.Find("WayPoint4").tag = "WaitTrafficLight";
			g.Do("wait 100");
			Vector3 before = car8.transform.position;
			g.Do("wait 2");
			Assert.True((car8.transform.position - before).magnitude > 1);

			Transform stop = new GameObject("WayPointUnderTheBus").transform;
			stop.position = Game.Bus.position;
			stop.rotation = Game.Bus.rotation;
			// The copy gets a single waypoint placed under the bus.
			Transform added = Object.Instantiate(car8.transform, stop.position, stop.rotation) as Transform;
			added.GetComponent<AIMove>().wayPoints = new[] { stop };
			// Placement runs on a background thread with a 5 s join, so a hang fails the assertion
			// instead of blocking the test run.
			Thread placing = new Thread(() => g.Do("wait 0.1")) { IsBackground = true };
			placing.Start();
			Assert.True(placing.Join(5000), "placing the new car hangs");
			// With its only waypoint taken, the new car is parked at y 1000.
			Assert.Equal(1000, added.position.y);
		}
	}

	[Fact]
	public void AICarWheelsTurnOnlyNearTheBus() {
		using (Game g = new Game()) {
			g.StartLevel(1);
			Transform wheel = GameObject.Find("AICar8").transform.FindChild("Wheels").FindChild("WheelFL");
			// Ten seconds in, the car is far from the bus, and its wheel must not turn within 0.1
			// s (angle 0 to three decimals).
			g.Do("wait 10");
			Quaternion far = wheel.localRotation;
			g.Do("wait 0.1");
			Assert.Equal(0, Quaternion.Angle(far, wheel.localRotation), 3);
			// After 26 s of driving, the bus is within 100 of the wheel, which now turns more than
			// one degree in 0.1 s.
			g.Do("call GameManager.startAccel", "wait 26");
			Assert.True((Game.Bus.position - wheel.position).magnitude < 100);
			Quaternion near = wheel.localRotation;
			g.Do("wait 0.1");
			Assert.True(Quaternion.Angle(near, wheel.localRotation) > 1);
		}
	}

	[Fact]
	public void TheArticulatedBusRearBodyFollowsCarriesTheLampsAndLocks() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", 500);
			PlayerPrefs.SetInt("xp", 1000);
			PlayerPrefs.SetInt("levelUnlocked3", 1);
			// Exactly 500 money buys vehicle 1, whose rear body carries the brake lamps.
			g.Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.nextVehicle", "call VehicleSelectManager.loadLevelSelect", "call LevelSelectManager.loadMap1Level 1", "call GameManager.startGame");
			Transform rear = GameObject.FindGameObjectWithTag("BusTrailer").transform;
			Assert.Equal("RearBody(Clone)", GameObject.Find("BrakeLampL").transform.parent.name);

			g.Do("call GameManager.startAccel", "wait 3", "call GameManager.startBrake");
			// While braking, the rear body sits exactly at the bus's RearBodyPosition child and
			// BrakeLampL is lit.
			Assert.Equal(Game.Bus.FindChild("RearBodyPosition").position, rear.position);
			Assert.True(Game.Lit("BrakeLampL"));

			// Reversing while steering left must give the trailer lock warning rather than a
			// crash, and cause no damage.
			string shown = g.Do("wait 3", "call GameManager.stopBrake", "call GameManager.gearBackward", "call GameManager.startAccel", "call GameManager.steerLeft", "wait 4", "show");
			Assert.Contains("Trailer lock!", shown);
			Assert.DoesNotContain("Crash!", shown);
			Assert.Equal(0, GameManager.ins.damage);
		}
	}
}
