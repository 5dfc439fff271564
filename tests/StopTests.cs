/*
 * Plays whole levels through the Game harness, serving stops with ServeStopAt and reading results
 * from GameManager, LevelManager and the printed UI. The main test traces money and xp from stop
 * to stop into the success window and the saved PlayerPrefs. The others cover failure by time, the
 * ad counter kept in fullScreenAds, and the spare driver and free driving modes. GameManager.ins
 * is read between calls while the level keeps running.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StopTests {
	[Fact]
	public void ALevelIsServedStopByStopToTheSuccessWindow() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", 10);
			// Seeded so that the later getTwentyMinuteMoneyBonus call pays out and resets the
			// counter.
			PlayerPrefs.SetFloat("timePlayed", 1150);
			g.StartLevel(1);
			string said = g.ServeStopAt(Scenes.StopZ(1));
			Assert.Contains("Open the doors", said);
			int boarded = GameManager.ins.money;
			// Each boarding passenger adds one to money, so money equals the number of passengers
			// seated under the Com object.
			Assert.InRange(boarded, 2, 4);
			Assert.Equal(boarded, Engine.Objects.Count(o => o.name == "passenger" && o.transform.parent.name == "Com"));
			Assert.Equal(100, GameManager.ins.xp);
			string shown = g.Do("show");
			Assert.Contains("text BusStopsText: 1/3", shown);
			Assert.Contains("text MoneyText: " + (10 + boarded), shown);
			Assert.Equal("BusStop2", GameManager.ins.getCurrentBusStop().name);

			g.ServeStopAt(Scenes.StopZ(2));
			Assert.Equal(200, GameManager.ins.xp);
			// Seats are capped at five, so the seated count is min(money, 5), and at least one
			// passenger is still walking.
			Assert.Equal(System.Math.Min(GameManager.ins.money, 5), Engine.Objects.Count(o => o.name == "passenger" && o.transform.parent.name == "Com"));
			Assert.Contains(Engine.Objects, o => o.name == "Passenger(Clone)" && o.GetComponent<PassengerController>().startWalking);

			// The third stop ends the level, so its output is joined with the window shown
			// afterwards.
			said = g.ServeStopAt(Scenes.StopZ(3)) + g.Do("show");
			Assert.Contains("+50 XP", said);
			Assert.DoesNotContain(Engine.Objects, o => o.name == "passenger");
			Assert.Contains("text titleText (green): LEVEL COMPLETED!", said);
			Assert.Contains("ad: banner shown at the bottom", said);
			Assert.DoesNotContain("interstitial", said);
			// Finishing level 1 unlocks level 2 and adds all three stops to the lifetime total.
			// The saved money is the earlier savings plus what this level earned.
			Assert.Equal(1, PlayerPrefs.GetInt("levelUnlocked2"));
			Assert.Equal(3, PlayerPrefs.GetInt("totalBusStopsCompleted"));
			Assert.Equal(GameManager.ins.savedMoney + GameManager.ins.money, PlayerPrefs.GetInt("money"));
			// XP is 100 + 100 + 50 from the stops, plus half the seconds left, with the cast taken
			// before the division. With 95.7 s left that is 250 + 95 / 2 = 297.
			Assert.Equal(250 + (int)GameManager.ins.getTimeLeft() / 2, PlayerPrefs.GetInt("xp"));

			// The bonus pays $50, forces the interstitial and resets timePlayed to zero.
			said = g.Do("call GameManager.getTwentyMinuteMoneyBonus", "show");
			Assert.Contains("Twenty Minute Play Bonus $50", said);
			Assert.Contains("ad: full-screen interstitial shown", said);
			Assert.Equal(0, PlayerPrefs.GetFloat("timePlayed"));

			// The next level reloads the same Level1 scene, moves on to level 2 and starts the bus
			// at StartPoint_2.
			Assert.Contains("scene: Level1", g.Do("call GameManager.nextLevelSameMap"));
			Assert.Equal(2, GameManager.ins.getCurrentLevel());
			Assert.Equal(GameObject.Find("StartPoint_2").transform.position, Game.Bus.position);
		}
	}

	[Fact]
	public void RunningOutOfTimeFailsTheLevelAndEveryThirdEndShowsTheInterstitial() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", 70);
			PlayerPrefs.SetInt("fullScreenAds", 1);
			g.StartLevel(1);
			// Five seconds of acceleration followed by coasting uses up the level time without
			// serving any stop.
			string said = g.Do("call GameManager.startAccel", "wait 5", "call GameManager.stopAccel", "wait 176", "show");
			Assert.Contains("text titleText (red): LEVEL FAILED!", said);
			Assert.Contains("text detailText: Time is Up!", said);
			Assert.Contains("button restartButton", said);
			Assert.DoesNotContain("interstitial", said);
			// The counter starts at 1. This end raises it to 2 without an ad.
			Assert.Equal(2, PlayerPrefs.GetInt("fullScreenAds"));

			said = g.Do("call GameManager.restartLevel", "show");
			Assert.Contains("scene: Level1", said);
			// Restarting keeps the money at its starting 70 and puts the bus back at StartPoint_1.
			Assert.Contains("text MoneyText: 70", said);
			Assert.Equal(GameObject.Find("StartPoint_1").transform.position, Game.Bus.position);

			// This next failure is the third end counted, so the interstitial shows and
			// fullScreenAds drops back to 0.
			Assert.Contains("ad: full-screen interstitial shown", g.Do("call GameManager.startGame", "wait 182"));
			Assert.Equal(0, PlayerPrefs.GetInt("fullScreenAds"));
			Assert.Contains("scene: LevelSelect", g.Do("call GameManager.loadLevelSelect"));
		}
	}

	[Fact]
	public void SpareDriverHasFiveRandomStopsAndFifteenMinutes() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("oneTimeBonus", 1);
			g.Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect");
			string shown = g.Do("call LevelSelectManager.loadRandomMission", "show");
			Assert.Contains("text titleText (green): Spare Driver", shown);
			Assert.Contains("text levelText: Being a Spare Driver is a tough job.", shown);
			Assert.Equal(GameObject.Find("StartPointRandomMission").transform.position, Game.Bus.position);

			shown = g.Do("call GameManager.startGame", "wait 0.5", "show");
			Assert.Contains("text TimerText: 15:00", shown);
			Assert.Contains("text BusStopsText: 0/5", shown);
			// The mission's stops are picked at random, so the test checks for five distinct
			// BusStop names rather than particular ones. It also checks that the first of them is
			// the current target.
			Transform[] stops = LevelManager.ins.levelBusStops[0].busStops;
			Assert.Equal(5, stops.Select(s => s.name).Distinct().Count(n => n.StartsWith("BusStop")));
			Assert.Equal(stops[0], GameManager.ins.getCurrentBusStop());
		}
	}

	[Fact]
	public void FreeDrivingHasNoStopsAndNoTimer() {
		using (Game g = new Game()) {
			g.Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect");
			string shown = g.Do("call LevelSelectManager.loadFreeDriving", "wait 2", "show");
			// Free driving is running without a startGame call. It has no timer, no stops and no
			// minimap marker.
			Assert.Equal(GameManager.State.Running, GameManager.ins.state);
			Assert.Contains("text WarningTextManager (blue):  / Free Driving", shown);
			Assert.Contains("text TimerText: 00:00", shown);
			Assert.Contains("text BusStopsText: 0/0", shown);
			Assert.Null(GameObject.Find("MiniMapBusStop"));
		}
	}
}
