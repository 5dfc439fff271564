/*
 * Drives the menu scenes through the Game harness, whose Do method runs text commands (call, key,
 * show) and returns what they printed, and checks that output together with PlayerPrefs and scene
 * objects. Each test seeds PlayerPrefs first, because money, xp and the unlock keys decide what
 * the menus allow. The tests follow the path a player takes: main menu, then vehicle select, then
 * level select and into a level, with Escape stepping back.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
	[Fact]
	public void MainMenuResetsOpensLinksLoadsAndQuits() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", 300);
			PlayerPrefs.SetInt("xp", 50);
			PlayerPrefs.SetInt("levelUnlocked5", 1);
			PlayerPrefs.SetInt("vehicleUnlocked1", 1);
			PlayerPrefs.SetInt("totalBusStopsCompleted", 9);
			// resetGame must zero every seeded key. Reading with a default of -1 tells a key set
			// to 0 apart from one that was deleted.
			g.Do("call MainMenuManager.resetGame");
			foreach (string key in new[] { "money", "xp", "levelUnlocked5", "vehicleUnlocked1", "totalBusStopsCompleted" }) {
				Assert.Equal(0, PlayerPrefs.GetInt(key, -1));
			}

			// Two calls in one Do give one combined output, so both URLs are searched in the same
			// string.
			string links = g.Do("call MainMenuManager.rateGame", "call MainMenuManager.facebookLike");
			Assert.Contains("open URL: market://details?id=com.lorravel.citybusdriver", links);
			Assert.Contains("open URL: fb://profile/", links);

			// The loading image is fetched before the scene change so that it can still be checked
			// afterwards.
			Image loading = MainMenuManager.ins.loadingImage;
			Assert.Contains("scene: VehicleSelect", g.Do("call MainMenuManager.levelSelect"));
			Assert.True(loading.gameObject.activeSelf);

			// The harness reports an unknown key name and presses nothing, so the next Escape is
			// still the first press.
			Assert.Contains("no key Escpe", g.Do("key Escpe"));
			// The first Escape does not quit. Only the second press gives the quit message.
			g.Do("key Escape");
			Assert.Contains("application quit", g.Do("key Escape"));
		}
	}

	[Fact]
	public void VehicleSelectBuysTheArticulatedBusWithItsTrailer() {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", 600);
			PlayerPrefs.SetInt("xp", 1000);
			PlayerPrefs.SetInt("levelUnlocked3", 1);
			g.Do("call MainMenuManager.levelSelect");
			Assert.Contains("CityBus(Clone)", g.Do("where CityBus"));

			// With 1000 xp and level 3 unlocked, the second vehicle's other needs are met, so with
			// 600 money its price shows green and nothing is locked.
			string shown = g.Do("call VehicleSelectManager.nextVehicle", "show");
			Assert.Contains("text neededMoneyText (green): 500", shown);
			Assert.DoesNotContain("LOCKED", shown);
			Assert.NotNull(GameObject.FindGameObjectWithTag("BusTrailer"));

			Assert.Contains("scene: LevelSelect", g.Do("call VehicleSelectManager.loadLevelSelect"));
			// 600 minus the 500 price leaves 100, and vehicle 1 is now both unlocked and selected.
			Assert.Equal(100, PlayerPrefs.GetInt("money"));
			Assert.Equal(1, PlayerPrefs.GetInt("vehicleUnlocked1"));
			Assert.Equal(1, PlayerPrefs.GetInt("selectedVehicle"));

			// bought once: the second time costs nothing
			g.Do("call LevelSelectManager.loadVehicleSelect", "call VehicleSelectManager.nextVehicle", "call VehicleSelectManager.loadLevelSelect");
			Assert.Equal(100, PlayerPrefs.GetInt("money"));
		}
	}

	/// <summary>
	/// Each row misses exactly one need by the smallest step: 499 of 500 money, 999 of 1000 xp, or
	/// level 3 not unlocked. That need's text must be the red one.
	/// </summary>
	[Theory]
	[InlineData(499, 1000, 1, "neededMoneyText")]
	[InlineData(500, 999, 1, "neededXPText")]
	[InlineData(500, 1000, 0, "neededLevelText")]
	public void AVehicleWithANeedNotMetIsLockedAndRefused(int money, int xp, int level3, string unmet) {
		using (Game g = new Game()) {
			PlayerPrefs.SetInt("money", money);
			PlayerPrefs.SetInt("xp", xp);
			PlayerPrefs.SetInt("levelUnlocked3", level3);
			g.Do("call MainMenuManager.levelSelect");
			string shown = g.Do("call VehicleSelectManager.nextVehicle", "show");
			Assert.Contains("text lockedText: LOCKED", shown);
			Assert.Contains("text " + unmet + " (red)", shown);
			Assert.DoesNotContain("button acceptButton", shown);

			// A locked vehicle cannot be accepted: no scene loads and the money is untouched.
			Assert.DoesNotContain("scene:", g.Do("call VehicleSelectManager.loadLevelSelect"));
			Assert.Equal(money, PlayerPrefs.GetInt("money"));

			// Stepping back to the first bus removes the trailer that the second vehicle brought
			// along.
			g.Do("call VehicleSelectManager.previousVehicle");
			Assert.Null(GameObject.FindGameObjectWithTag("BusTrailer"));
			Assert.Contains("scene: MainMenu", g.Do("key Escape"));
		}
	}

	[Fact]
	public void LevelSelectLocksLevelsAndActivatesSpareDriverOnce() {
		using (Game g = new Game()) {
			g.Do("call MainMenuManager.levelSelect", "call VehicleSelectManager.loadLevelSelect");
			string shown = g.Do("show");
			Assert.DoesNotContain("SpareDriverButton", shown);
			// With fresh prefs only level 1 is open, and calling level 2 loads nothing.
			Assert.False(GameObject.Find("Level_1").GetComponent<LevelButton>().lockedImage.gameObject.activeSelf);
			Assert.True(GameObject.Find("Level_2").GetComponent<LevelButton>().lockedImage.gameObject.activeSelf);
			Assert.DoesNotContain("scene:", g.Do("call LevelSelectManager.loadMap1Level 2"));
			// 99999999999 is larger than int.MaxValue, so the harness finds no one-argument
			// overload it can call and says so.
			Assert.Contains("no method LevelSelectManager.loadMap1Level taking 1 argument(s)", g.Do("call LevelSelectManager.loadMap1Level 99999999999"));
			Assert.Contains("scene: VehicleSelect", g.Do("key Escape"));

			// Unlocking level 10 makes the Spare Driver button appear and shows the notice. Once
			// the window is hidden, returning to level select does not show it again.
			PlayerPrefs.SetInt("levelUnlocked10", 1);
			shown = g.Do("call VehicleSelectManager.loadLevelSelect", "show");
			Assert.Contains("button SpareDriverButton", shown);
			Assert.Contains("text text: Spare Driver mod is activated.", shown);
			g.Do("call FeedbackWindow.show false");
			Assert.DoesNotContain("Spare Driver mod", g.Do("call LevelSelectManager.loadVehicleSelect", "call VehicleSelectManager.loadLevelSelect", "show"));

			Assert.Contains("scene: Level1", g.Do("call LevelSelectManager.loadMap1Level 1"));
		}
	}
}
