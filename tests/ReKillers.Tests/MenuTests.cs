/*
 * Tests the main menu: options, new game, night select, continue, store, outside services, the
 * secret button and training. StartAtMainMenu seeds a profile and brings the host to MainPanel.
 * Each test then taps or slides objects by name through Run. Active uses GameObject.Find, so a
 * panel counts as shown only while it can be found. Results are read from PlayerPrefsX,
 * MenuManager and AppManager fields, audio state, the loaded level name and the log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class MenuTests : HostTest
	{
		// A profile past the tutorial, on the main menu.
		void StartAtMainMenu(int currentZone = 0)
		{
			// The prefs are written before Boot. The wait, tap startButton, wait sequence then
			// brings the host to the menu, and the assert on MainPanel fails the test early if it
			// did not.
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.SetInt("CurrentZone", currentZone);
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6");
			Assert.True(Active("MainPanel"));
		}

		[Fact]
		public void OptionsSaveClampedVolumesThatTheNextStartShows()
		{
			StartAtMainMenu();
			// Slider values are given in the range 0 to 1; the effects slider is set to its lowest
			// end.
			Run("tap Options", "wait 1", "slide musicSlider 0.5", "slide sfxSlider 0");
			Assert.True(Active("OptionsPanel"));
			Assert.Equal(0.5f, PlayerPrefsX.GetFloat("MusicVolume", 1f));
			// A slider at 0 is saved as 0.001, not 0. The default of 1 in the GetFloat calls means
			// a key that was never written fails these asserts.
			Assert.Equal(0.001f, PlayerPrefsX.GetFloat("EffectsVolume", 1f));
			// The audio category volumes take the same values as the saved prefs.
			Assert.Equal(0.5f, AudioController.GetCategoryVolume("Music"));
			Assert.Equal(0.001f, AudioController.GetCategoryVolume("SFX"));
			Run("tap Back", "wait 1");
			Assert.True(Active("MainPanel"));
			Assert.False(Active("OptionsPanel"));

			// Engine.Reset clears the world but not HostTest's prefs file, so the second Boot
			// reads the saved music volume back into the slider.
			Engine.Reset();
			Host.Host.Boot();
			Run("wait 1");
			Assert.Equal(0.5f, MenuManager.instance.musicSlider.sliderValue);
		}

		[Fact]
		public void NewGameConfirmResetsProgressButKeepsPurchases()
		{
			StartAtMainMenu(3);
			// These are written after the menu is up, so they are in the prefs when NewGame is
			// confirmed.
			PlayerPrefsX.SetBool("OwnsBoosterHealth", true);
			PlayerPrefsX.SetInt("NightHighScore1", 900);
			Run("tap NewGame", "wait 1");
			Assert.True(Active("confirmPanel"));
			// The warning text starts with an NGUI color tag for red.
			Assert.StartsWith("[ff0000]WARNING!", MenuManager.instance.confirmationMessage.text);

			Run("tap cancelButton", "wait 1");
			Assert.False(Active("confirmPanel"));
			// Cancel leaves the saved zone at 3.
			Assert.Equal(3, PlayerPrefsX.GetInt("CurrentZone"));

			Run("tap NewGame", "wait 1", "tap confirmButton", "wait 1");
			Assert.Equal(0, PlayerPrefsX.GetInt("CurrentZone"));
			Assert.Equal(0, PlayerPrefsX.GetInt("NightHighScore1"));
			// The default of true means only a stored false passes, so the reset has to write the
			// tutorial flag as false, not just leave it unset.
			Assert.False(PlayerPrefsX.GetBool("Z1TutorialFinished", true));
			// The purchase flag is kept through the reset.
			Assert.True(PlayerPrefsX.GetBool("OwnsBoosterHealth"));
			Assert.True(Active("okPanel"));
			Assert.StartsWith("Game progress has been reset.", MenuManager.instance.okMessage.text);

			Run("tap OKPressed", "wait 2");
			// After OK the game scene loads with the Continue start type.
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			Assert.Equal(AppManager.StartGameType.Continue, AppManager.instance.startGameType);
		}

		[Fact]
		public void NightSelectShowsLocksScoresAndReplaysAnEarlierNight()
		{
			// Zero-based night 0 gets a score of 5000 and shield 3. On screen, it appears as
			// NightScore1 and NightShield1, numbered from 1.
			PlayerPrefsX.SetInt("NightHighScore0", 5000);
			PlayerPrefsX.SetInt("NightHighShield0", 3);
			// With CurrentZone 2, the screen's Night3 is current, Night1 and Night2 are survived,
			// and Night4 is locked.
			StartAtMainMenu(2);
			// The "screen" command logs each visible label as "label " plus its name, a colon and
			// its text.
			Run("tap NightSelectMenu", "wait 2", "screen");
			Assert.Contains("label NightScore1: 5,000", log);
			Assert.Contains("label NightShield1: PLATINUM", log);
			// The current night shows PROGRESS as its shield.
			Assert.Contains("label NightShield3: PROGRESS", log);
			Assert.Contains("label NightLock2: SURVIVED", log);
			Assert.Contains("label NightLock3: CURRENT", log);
			Assert.Contains("label NightLock4: LOCKED", log);
			// A locked night has no score table button.
			Assert.False(Active("ScoreTable4"));

			Run("tap Night4");
			// Tapping an object that cannot be found logs "nothing to tap: " plus its name instead
			// of throwing.
			Assert.Contains("nothing to tap: Night4", log);

			Run("tap ScoreTable2", "wait 2");
			Assert.Equal("NIGHT 2 SURVIVAL BADGES", GameObject.Find("title").GetComponent<UILabel>().text);
			// Night 2's table takes its thresholds from zero-based scoreDefs[1], formatted with
			// "n0".
			Assert.Equal(AppManager.instance.achievements.scoreDefs[1].goldScore.ToString("n0"), GameObject.Find("goldScoreLabel").GetComponent<UILabel>().text);
			Run("tap CloseScoreTable");
			Assert.False(Active("scoreTablePanel"));

			Run("tap Night2", "wait 2");
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			Assert.Equal(AppManager.StartGameType.Replay, AppManager.instance.startGameType);
			// Tapping Night2 stores the zero-based replay zone 1.
			Assert.Equal(1, AppManager.instance.replayZoneNum);
		}

		[Fact]
		public void ContinueStartsTheCurrentNight()
		{
			StartAtMainMenu(2);
			// Setting Replay first means the later assert can only pass if tapping ContinueGame
			// sets Continue itself.
			AppManager.instance.startGameType = AppManager.StartGameType.Replay;
			Run("tap ContinueGame", "wait 2");
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			Assert.Equal(AppManager.StartGameType.Continue, AppManager.instance.startGameType);
		}

		[Fact]
		public void StoreWithoutSkusAsksForThemAndSaysItCannotConnect()
		{
			StartAtMainMenu();
			// As when Google Play could not be reached at start.
			AppManager.instance.googleSkus = null;
			// Clearing the log means a queryInventory entry can only come from the Store tap.
			log.Clear();
			Run("tap Store", "wait 1");
			Assert.Contains(log, l => l.Contains("queryInventory"));
			Assert.True(Active("okPanel"));
			Assert.StartsWith("Unable to connect to Google Play.", MenuManager.instance.okMessage.text);
			Run("tap OKPressed", "wait 1");
			Assert.True(Active("MainPanel"));
			// OK on the error returns to MainPanel without opening the store.
			Assert.False(Active("StorePanel"));
		}

		[Fact]
		public void StoreTabsSwitchAndBackReturnsToNightSelectForTheGemStore()
		{
			StartAtMainMenu();
			Run("tap Store", "wait 1", "tap SwitchToElitesPanel", "wait 1");
			Assert.True(Active("storePanelElites"));
			Assert.False(Active("storePanelGems"));
			// The tab sprite names show which tab is pushed.
			Assert.Equal("StoreIcon_Tab_Pushed", MenuManager.instance.storeTabElites.spriteName);
			Assert.Equal("StoreIcon_Tab_Default", MenuManager.instance.storeTabGems.spriteName);
			Assert.False(Active("okPanel"));

			// With showGemStore set, Back goes to NightSelectPanel instead of MainPanel and clears
			// the flag.
			AppManager.instance.showGemStore = true;
			Run("tap Back", "wait 1");
			Assert.True(Active("NightSelectPanel"));
			Assert.False(AppManager.instance.showGemStore);
		}

		[Fact]
		public void ServicesAreAskedAndSignOutOnlyAlertsWhenSignedIn()
		{
			StartAtMainMenu();
			// One run of taps across the menu, the options screen and the store. Each call to an
			// outside service is then found in the log.
			Run("tap GameCenterLeaderboard", "tap Options", "wait 1", "tap GooglePlaySignOut", "tap GetSupport", "tap RestorePurchases",
				"tap Back", "wait 1", "tap Store", "wait 1", "tap GetFreeGems");
			Assert.True(Logged("showLeaderboards"));
			Assert.True(Logged("authenticate"));
			// No "alert:" is logged, because sign-out is tapped while not signed in.
			Assert.False(Logged("alert:"));
			// GetSupport is expected to log the support address.
			Assert.True(Logged("support@game-studio.example"));
			Assert.Contains("GA event: RestorePurchases", log);
			Assert.True(Logged("showOffers"));
		}

		[Fact]
		public void SecretButtonNeedsTenPressesWithinTwoSeconds()
		{
			StartAtMainMenu();
			// Nine taps, then a wait of 2.1, then a tenth tap must not start the "kungfu" sound.
			Run(Enumerable.Repeat("tap SecretButton", 9).Concat(new[] { "wait 2.1", "tap SecretButton" }).ToArray());
			Assert.False(AudioController.IsPlaying("kungfu"));
			// Ten taps with no wait between them must start it.
			Run(Enumerable.Repeat("tap SecretButton", 10).ToArray());
			Assert.True(AudioController.IsPlaying("kungfu"));
		}

		[Fact]
		public void TrainingAsksForTheTrainingScene()
		{
			StartAtMainMenu();
			Run("tap Training", "wait 2");
			Assert.Equal("trainingScene", Application.loadedLevelName);
		}
	}
}
