/*
 * Checks how a night ends: surviving the last wave, losing to breaches, finishing a replay, and
 * winning the game. Each test seeds PlayerPrefsX keys and calls StartNight from NightTest, which
 * boots the host and enters the night. Run then sends script lines such as drag, tap and wait, one
 * at a time, to Host.Host.Run. The asserts read the captured log, HUD labels through Label, fields
 * of the GameManager held in game, and the saved prefs. Later steps in a test depend on the scene
 * state that earlier steps left behind.
 */
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class EndOfNightTests : NightTest
	{
		// Wins the night's last wave with two ReKillers on the zombies' path.
		void WinLastWave()
		{
			// Drags two Handgun towers into place and waits 1 before tapping CallWave, so both are
			// placed before the wave starts. The wait of 60 gives the wave time to end. Callers
			// start at zone 0, wave 5, which they treat as that night's last wave, so a change to
			// the map or to the zone's waves can leave this too weak or too short.
			Run("drag Handgun 2 -8", "drag Handgun -2 -2", "wait 1", "tap CallWave", "wait 60");
		}

		[Fact]
		public void ASurvivedNightIsRecordedAwardsItsGemsAndRevealsTheNextNight()
		{
			PlayerPrefsX.SetInt("NightHighScore0", 50);
			StartNight(zone: 0, wave: 5, money: 500);
			WinLastWave();
			// The host logs each title message as "title: " plus its text, so an exact entry in
			// log proves that message was shown.
			Assert.Contains("title: NIGHT 1 SURVIVED!", log);
			int score = PlayerPrefsX.GetInt("NightHighScore0");
			Assert.True(score > 50);
			// The score label uses the same "n0" grouping as ToString here, so both sides are
			// formatted under the same culture.
			Assert.Equal(score.ToString("n0"), Label("scoreLabel"));
			Assert.Equal("NEW BEST!", Label("newBestLabel"));
			// CurrentZone is already saved as 1 when the survived title shows, before any bonus or
			// award screen is tapped.
			Assert.Equal(1, PlayerPrefsX.GetInt("CurrentZone"));

			Run("tap EnterGemBonusScreen", "wait 8");
			// The gem bonus screen is expected to add exactly one gem, to a balance that starts at
			// 0 in the fresh prefs file.
			Assert.Equal(1, AppManager.instance.gemBalance);
			Assert.Equal("1", Label("gemCountLabel"));

			Run("tap EnterAwardScreen", "wait 1");
			// The first award screen shows the first award listed for zone 0.
			Assert.Equal(GameDefs.zoneAwards[0].awards[0].name, Label("awardTitleLabel"));
			// After the award screens and a wait of 40, the next night is expected to be running.
			// It should be at zone 1, wave index 0, with zone 1's start money, and the wave label
			// should read "1/" plus zone 1's wave count.
			Run("tap NextAwardScreen", "wait 40");
			Assert.Contains("title: GET READY!", log);
			Assert.Equal(1, game.zoneNum);
			Assert.Equal(0, game.waveNum);
			Assert.Equal(GameDefs.zoneDefs[1].startMoney, game.currentMoney);
			Assert.Equal("1/" + GameDefs.zones[1].waves.Length, Label("waveLabel"));
		}

		[Fact]
		public void TheShieldFollowsTheThresholdsAndOnlyABetterScoreIsKept()
		{
			Achievements.ScoreDef thresholds = new Achievements().scoreDefs[0];
			// Seeds ScoreThisZone at night 1's gold threshold. The test expects shield 2 even
			// though the kept NightHighScore0 stays under platinum.
			PlayerPrefsX.SetInt("ScoreThisZone", thresholds.goldScore);
			StartNight(zone: 0, wave: 5, money: 500);
			WinLastWave();
			Assert.True(PlayerPrefsX.GetInt("NightHighScore0") < thresholds.platScore);
			Assert.Equal(2, PlayerPrefsX.GetInt("NightHighShield0"));

			// Engine.Reset drops the running world so that a second night can be played in the
			// same test; the prefs needed are written again below.
			Engine.Reset();
			PlayerPrefsX.SetInt("ScoreThisZone", thresholds.platScore);
			// A stored best of twice platinum, with shield 1, must beat this run. Both values are
			// expected back unchanged, even with ScoreThisZone at platinum, so the shield is not
			// replaced without a better score.
			PlayerPrefsX.SetInt("NightHighScore0", 2 * thresholds.platScore);
			PlayerPrefsX.SetInt("NightHighShield0", 1);
			StartNight(zone: 0, wave: 5, money: 500);
			WinLastWave();
			Assert.Equal(2 * thresholds.platScore, PlayerPrefsX.GetInt("NightHighScore0"));
			Assert.Equal(1, PlayerPrefsX.GetInt("NightHighShield0"));
		}

		[Fact]
		public void AReplayedNightEndsWithoutSavingProgress()
		{
			// The saved progress is zone 3, wave 4; replayNight 0 makes StartNight tap Night1 on
			// the night select screen instead of Continue.
			StartNight(zone: 3, wave: 4, money: 2000, replayNight: 0);
			Run("drag Handgun 2 -8", "drag Handgun -2 -8", "drag Batter 2 -2", "wait 1", "tap CallWave", "wait 200");
			Assert.Contains("title: NIGHT 1 SURVIVED!", log);
			Run("tap EnterGemBonusScreen", "wait 8");
			// In a replay, the gem bonus screen's continue button reads "Finish".
			Assert.Equal("Finish", game.NGUI_GemBonusPanel.GetComponent<GemBonusPanel>().continueButtonLabel.text);
			Run("tap EnterAwardScreen", "wait 3");
			// The replay returns to mainScene and leaves the saved zone 3, wave 4 as they were.
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.Equal(3, PlayerPrefsX.GetInt("CurrentZone"));
			Assert.Equal(4, PlayerPrefsX.GetInt("CurrentWave"));
		}

		[Fact]
		public void BreachesThatUseUpTheNightsHealthEndInTheLostPanelWhichRestarts()
		{
			PlayerPrefsX.SetInt("NumGameOvers", 3);
			// Puts the zone's breach count one below zone 0's health, so breaches in this wave can
			// use up what is left.
			PlayerPrefsX.SetInt("NumZombiesBreachedThisZone", GameDefs.zoneDefs[0].zoneHealth - 1);
			StartNight(zone: 0, wave: 2, money: 300);
			// No towers are placed, so nothing stops the zombies from breaching.
			Run("tap CallWave", "wait 40");
			Assert.Contains("title: SURVIVORS WERE EATEN!", log);
			Assert.True(Active("NGUI_ZoneLostPanel"));
			Assert.NotEqual("", game.NGUI_ZoneLostPanel.GetComponent<ZoneLostPanel>().label.text);
			// Losing resets the saved wave and breach count to 0.
			Assert.Equal(0, PlayerPrefsX.GetInt("CurrentWave"));
			Assert.Equal(0, PlayerPrefsX.GetInt("NumZombiesBreachedThisZone"));

			// After the restart, the breach label again shows zone 0's full health.
			Run("tap RestartGameNoConfirm", "wait 8");
			Assert.False(Active("NGUI_ZoneLostPanel"));
			Assert.Equal(0, game.waveNum);
			Assert.Equal(GameDefs.zoneDefs[0].zoneHealth.ToString(), Label("breachLabel"));
		}

		[Fact]
		public void WinningTheLastNightShowsTheGameWonPanel()
		{
			PlayerPrefsX.SetInt("NightHighScore3", 12345);
			// The last zone index is zoneAwards.Length - 1, and the last wave index is that zone's
			// waves.Length - 1. For example, with 11 award lists the zone is 10.
			StartNight(zone: GameDefs.zoneAwards.Length - 1, wave: GameDefs.zones[GameDefs.zoneAwards.Length - 1].waves.Length - 1, money: 5000);
			Run("drag Handgun 2 -8", "drag Handgun -2 -8", "drag Handgun 2 -4", "drag Handgun -2 -4", "drag Handgun 2 0", "drag Handgun -2 0",
				"wait 1", "tap CallWave", "wait 90", "tap EnterGemBonusScreen", "wait 8", "tap EnterAwardScreen", "wait 1");
			// Taps NextAwardScreen once for each award of the last zone, so a change in that award
			// count changes the number of taps.
			for (int i = 0; i < GameDefs.zoneAwards[GameDefs.zoneAwards.Length - 1].awards.Length; i++)
			{
				Run("tap NextAwardScreen", "wait 1");
			}
			Run("wait 30");
			Assert.True(Active("gameWonPanel"));
			// zoneNum goes one past the last zone index once the game is won.
			Assert.Equal(GameDefs.zoneAwards.Length, game.zoneNum);
			Assert.StartsWith("CONGRATULATIONS!", game.gameWonPanel.title.text);
			Run("wait 70", "tap ExitGameNoConfirm", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
		}

		[Fact]
		public void ContinueAfterTheGameIsWonShowsTheGameWonPanelAgain()
		{
			PlayerPrefsX.SetInt("NightHighScore0", new Achievements().scoreDefs[0].platScore);
			// A saved zone of zoneAwards.Length, one past the last night, makes Continue open
			// straight onto gameWonPanel.
			StartNight(zone: GameDefs.zoneAwards.Length);
			Assert.True(Active("gameWonPanel"));
			Run("wait 80");
			// The last night, with no score, shows no medal of its own: not the first night's.
			Assert.Equal("NIGHT 11", game.gameWonPanel.nightLabel.text);
			Assert.Equal("", game.gameWonPanel.nightMedalLabel.text);
			Run("tap ExitGameNoConfirm", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
		}
	}
}
