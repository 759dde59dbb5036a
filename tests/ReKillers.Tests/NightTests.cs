/*
 * NightTest brings a profile from the main menu into a running night, either by continuing the
 * saved night or by replaying one from night select. It keeps the GameManager in game and reads
 * HUD labels through Label, which EndOfNightTests also uses. NightTests covers the in-night HUD
 * and CallWave, replays, pause and speed, restart, save-and-exit, the store and score table, and
 * toasts and message boxes. The tests act through tap and wait lines and also call some
 * GameManager methods directly.
 */
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public abstract class NightTest : HostTest
	{
		/// <summary>
		/// Set only at the end of StartNight, so it is null until a night has started.
		/// </summary>
		protected GameManager game;

		// Continues the saved night (or replays one) from the main menu, as a player would.
		protected void StartNight(int zone = 0, int wave = 0, int money = 300, int replayNight = -1)
		{
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.SetInt("CurrentZone", zone);
			PlayerPrefsX.SetInt("CurrentWave", wave);
			// Zone, wave and money are saved before Boot, and the continued night starts from
			// them.
			PlayerPrefsX.SetInt("PlayerMoney", money);
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6");
			// A negative replayNight continues the saved night. Any other value is a zero-based
			// night index.
			if (replayNight < 0)
			{
				Run("tap ContinueGame");
			}
			else
			{
				// Night buttons are numbered from 1, so replayNight 0 taps Night1.
				Run("tap NightSelectMenu", "wait 2", "tap Night" + (replayNight + 1));
			}
			// Waits 12 for the game scene, then fails the test if navMeshScene did not load.
			Run("wait 12");
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			game = GameManager.instance;
		}

		protected string Label(string name)
		{
			// If no object with this name can be found, the GetComponent call on null throws
			// instead of returning null.
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}
	}

	public class NightTests : NightTest
	{
		[Fact]
		public void TheSavedNightStartsWithItsHudAndTheCallWaveStartsTheWave()
		{
			StartNight(zone: 1, wave: 2, money: 777);
			Assert.Equal(1, game.zoneNum);
			Assert.Equal(2, game.waveNum);
			Assert.Equal("777", Label("moneyLabel"));
			// Wave index 2 shows as "3/" plus zone 1's wave count, since the label counts from 1.
			Assert.Equal("3/" + GameDefs.zones[1].waves.Length, Label("waveLabel"));
			Assert.True(Active("CallWave"));
			// No zombie exists until CallWave is tapped.
			Assert.Null(GameObject.Find("Zombie_MaleGeneric(Clone)001"));

			// The speed scale is set before the wave starts, so the zombie that spawns picks it
			// up.
			game.zombieSpeedScale = 2f;
			Run("tap CallWave", "wait 2");
			Assert.Equal("ZOMBIES INCOMING!", game.titleMessage.label.text);
			Run("wait 1");
			// Assert.Single fails unless exactly one zombie is alive a second after the title.
			SimpleSeeker zombie = Assert.Single(game.currentZombies);
			// Twice an agent's 120 degrees a second, however often the zombie's level is synced.
			Assert.Equal(2f * 120f, zombie.agent.angularSpeed);

			// A button that unlocks at night 1, wave 5 is open on every wave of a later night.
			ZoneWaveUnlock unlock = GameObject.Find("Handgun").GetComponent<ZoneWaveUnlock>();
			// The Handgun button's unlock point is changed by hand. The new values only take
			// effect once syncUI(true) runs.
			unlock.zoneNum = 1;
			unlock.waveNum = 5;
			game.syncUI(true);
			Assert.True(Active("Handgun"));
		}

		[Fact]
		public void AReplayStartsTheChosenNightAtWaveOneWithItsStartMoney()
		{
			// The saved zone 2, wave 3 with 777 money is ignored. The replay starts night 1 at
			// wave index 0 with zone 0's start money.
			StartNight(zone: 2, wave: 3, money: 777, replayNight: 0);
			Assert.Equal(0, game.zoneNum);
			Assert.Equal(0, game.waveNum);
			Assert.Equal(GameDefs.zoneDefs[0].startMoney.ToString(), Label("moneyLabel"));
			Run("tap EnterPauseMenu", "wait 1", "tap ExitGame", "wait 1");
			// Exiting a replay warns that it will not be saved. Confirming leaves the saved zone
			// and wave as they were.
			Assert.Equal("Your replay game will not be saved.  Quit this replay?", game.confirmationMessage.text);
			Run("tap confirmButton", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.Equal(2, PlayerPrefsX.GetInt("CurrentZone"));
			Assert.Equal(3, PlayerPrefsX.GetInt("CurrentWave"));
		}

		[Fact]
		public void PauseStopsTimeAndSpeedTogglesFastForward()
		{
			StartNight();
			Run("tap EnterPauseMenu", "wait 1");
			// Pausing sets timeScale to 0, and resuming sets it back to 1.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Active("NGUI_PausePanel"));
			Assert.Equal("Save and Quit", Label("pauseQuitLabel"));
			Run("tap ResumeGame", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Active("NGUI_PausePanel"));
			// ToggleSpeed switches timeScale between 2 and 1.
			Run("tap ToggleSpeed");
			Assert.Equal(2f, Time.timeScale);
			Run("tap ToggleSpeed");
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RestartAsksFirstThenStartsTheNightOverAtWaveOne()
		{
			StartNight(zone: 0, wave: 2, money: 900);
			Run("tap CallWave", "wait 3");
			// The spawner is taken while the wave runs, so the test can check after the restart
			// that the pool no longer holds it as spawned.
			Transform spawner = ((ZombieSpawner)Object.FindObjectOfType(typeof(ZombieSpawner))).transform;
			Run("tap EnterPauseMenu", "wait 1", "tap RestartGame", "wait 1");
			Assert.True(Active("confirmPanel"));
			Run("tap cancelButton", "wait 1");
			// After cancel, the panel is expected to be hidden through its alpha of 0, and the
			// wave is unchanged.
			Assert.Equal(0f, game.confirmPanel.alpha);
			Assert.Equal(2, game.waveNum);

			Run("tap RestartGame", "wait 1", "tap confirmButton", "wait 8");
			Assert.Equal(0, game.waveNum);
			Assert.Equal(GameDefs.zoneDefs[0].startMoney, game.currentMoney);
			// The restart also saves wave 0 and zone 0's start money.
			Assert.Equal(0, PlayerPrefsX.GetInt("CurrentWave"));
			Assert.False(PoolManager.Pools["Pool_Standard"].IsSpawned(spawner));
			Assert.Equal(GameDefs.zoneDefs[0].startMoney, PlayerPrefsX.GetInt("PlayerMoney"));
		}

		[Fact]
		public void ExitSavesAndGoesBackToNightSelect()
		{
			StartNight(zone: 1, wave: 1);
			Run("tap EnterPauseMenu", "wait 1", "tap ExitGame", "wait 1");
			// Exiting a saved night asks to save. Confirming returns to mainScene on the night
			// select panel and keeps CurrentZone 1.
			Assert.Equal("You will continue from this wave next time.  Save and quit?", game.confirmationMessage.text);
			Run("tap confirmButton", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.True(Active("NightSelectPanel"));
			Assert.Equal(1, PlayerPrefsX.GetInt("CurrentZone"));
		}

		[Fact]
		public void TheStoreOpensFromPauseAndFromATipOnItsTab()
		{
			StartNight();
			// With no SKUs, opening the store from pause shows the cannot-connect message. Closing
			// the store returns to the pause panel.
			AppManager.instance.googleSkus = null;
			Run("tap EnterPauseMenu", "wait 1", "tap Store", "wait 1");
			Assert.True(Active("NGUI_StorePanel"));
			Assert.False(Active("NGUI_PausePanel"));
			Assert.StartsWith("Unable to connect to Google Play.", game.okMessage.text);
			Run("tap CloseStore", "wait 1");
			Assert.False(Active("NGUI_StorePanel"));
			Assert.True(Active("NGUI_PausePanel"));

			// The test expects a tip with this argument to open the store on the elites tab.
			game.OnCommand(GameManager.GameCommandEnum.OpenStoreFromTip, 202);
			Run("wait 1");
			Assert.True(Active("NGUI_StorePanel"));
			Assert.True(Active("storePanelElites"));
			Assert.False(Active("storePanelGems"));
			Assert.Equal("StoreIcon_Tab_Pushed", game.storeTabElites.spriteName);

			Run("tap CloseStore", "wait 1", "tap ResumeGame", "wait 1");
			// Opening the score table by command shows scoreTablePanel; CloseScoreTable hides it
			// again.
			game.OnCommand(GameManager.GameCommandEnum.OpenScoreTable, 0);
			Assert.True(Active("scoreTablePanel"));
			Run("tap CloseScoreTable");
			Assert.False(Active("scoreTablePanel"));
		}

		[Fact]
		public void ToastsShowOneAfterAnotherAndTheMessageBoxClosesOnOk()
		{
			StartNight();
			// The second toast is queued behind the first. After a further wait of 4.5 the label
			// has moved on to it.
			game.showToastMessage("first");
			game.showToastMessage("second");
			Run("wait 1");
			Assert.Equal("first", Label("toastLabel"));
			// Each toast shown is logged as "toast: " plus its text.
			Assert.Contains("toast: first", log);
			Run("wait 4.5");
			Assert.Equal("second", Label("toastLabel"));

			// The message box puts its text in okMessage, and OK closes the panel.
			game.showMessageBox("hello");
			Run("wait 1");
			Assert.True(Active("okPanel"));
			Assert.Equal("hello", game.okMessage.text);
			Run("tap OKPressed", "wait 1");
			Assert.False(Active("okPanel"));
		}
	}
}
