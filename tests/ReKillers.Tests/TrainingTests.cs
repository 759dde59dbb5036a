/*
 * Opens the training scene from the main menu with seeded gems and zone. It checks the unlocked
 * ReKillers, the paid training steps and their cap, the short-of-gems alert and its path to the
 * gem store, and spendGems itself. Prefs survive Engine.Reset, which the second boot and the final
 * prefs read both rely on.
 */
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class TrainingTests : HostTest
	{
		// Opens training from the main menu with the gems saved in the prefs, as earned gems would be.
		void StartTraining(int gems, int zone = 0)
		{
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.SetInt("CurrentZone", zone);
			PlayerPrefsX.SetInt("GemBalance", gems);
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6", "tap Training", "wait 3");
			Assert.Equal("trainingScene", Application.loadedLevelName);
		}

		/// <summary>
		/// GameObject.Find returns only active objects, so this throws if the named label is hidden
		/// or missing.
		/// </summary>
		string Label(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		[Fact]
		public void TrainingOpensWithTheWelcomeOnlyOnceTheGemBalanceAndTheUnlockedReKillers()
		{
			// Zone 1 unlocks the Handgun and Crossbow buttons but not the Shotgun.
			StartTraining(1234, zone: 1);
			Assert.True(Active("welcomePanel"));
			Assert.Equal("1,234", Label("gemCountLabel"));
			Assert.Equal("Batter", Label("rekillerName"));
			Assert.True(Active("selectHandgun"));
			Assert.True(Active("selectCrossbow"));
			Assert.False(Active("selectShotgun"));

			Engine.Reset();
			StartTraining(1234, zone: 1);
			Assert.False(Active("welcomePanel"));
		}

		[Fact]
		public void TrainingSpendsTheCostAndRaisesTheSavedStepUpToSix()
		{
			PlayerPrefsX.SetInt("TrRaBatter", 5);
			StartTraining(100);
			Run("tap trainDamage", "wait 2", "tap trainArmor", "wait 2");
			// The first damage step and the first armour step together cost 18 of the 100 gems.
			Assert.Equal(82, AppManager.instance.gemBalance);
			Assert.Equal("82", Label("gemCountLabel"));
			Assert.Equal(1, PlayerPrefsX.GetInt("TrDaBatter"));
			Assert.Equal(1, PlayerPrefsX.GetInt("TrArBatter"));
			Assert.Equal("105", Label("currentDamageLabel"));
			Assert.Equal("10", Label("currentArmorLabel"));
			// One of six damage steps fills the bar to 1/6.
			Assert.Equal(1f / 6f, GameObject.Find("damageFill").GetComponent<UISprite>().fillAmount, 3);

			// Rage starts at the seeded step 5, so one more step reaches the cap of six, costs 6
			// gems (82 to 76) and hides its button.
			Run("tap trainRage", "wait 2");
			Assert.Equal(6, PlayerPrefsX.GetInt("TrRaBatter"));
			Assert.Equal("9", Label("currentRageLabel"));
			Assert.False(Active("trainRage"));
			Assert.Equal(76, AppManager.instance.gemBalance);

			// Steps are saved per ReKiller, so the Handgun shows its own damage and price, and its
			// rage button is back.
			Run("tap selectHandgun", "wait 1");
			Assert.Equal("Handgun", Label("rekillerName"));
			Assert.Equal("40", Label("currentDamageLabel"));
			Assert.Equal("15", Label("currentDamagePrice"));
			Assert.True(Active("trainRage"));
		}

		[Fact]
		public void TooFewGemsAlertsAndGetMoreGemsOpensTheGemStoreWhoseBackGoesToNightSelect()
		{
			StartTraining(5);
			Run("tap trainDamage", "alert OK", "wait 2");
			Assert.True(Logged("alert: Not Enough Gems"));
			Assert.Equal("trainingScene", Application.loadedLevelName);
			Assert.Equal(5, AppManager.instance.gemBalance);

			// The alert's second choice leaves training for the gem store in the main scene.
			Run("tap trainDamage", "alert Get More Gems", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.True(Active("StorePanel"));
			Assert.True(Active("storePanelGems"));
			Run("tap Back", "wait 1");
			Assert.True(Active("NightSelectPanel"));
			Assert.False(AppManager.instance.showGemStore);
		}

		[Fact]
		public void ExitTrainingReturnsToTheMainScene()
		{
			StartTraining(0);
			Run("tap exitTraining", "wait 2");
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.True(Active("NightSelectPanel"));
		}

		[Fact]
		public void SpendGemsRefusesAShortBalanceAndOtherwiseSavesAndReportsTheSpend()
		{
			PlayerPrefsX.SetInt("GemBalance", 10);
			Host.Host.Boot();
			int change = 0, balance = -1;
			AppManager.instance.onGemTransaction += (c, b) => { change = c; balance = b; };
			Assert.False(AppManager.instance.spendGems(11));
			// The refused spend raises no transaction, so balance keeps its -1 marker.
			Assert.Equal(-1, balance);
			Assert.True(AppManager.instance.spendGems(10));
			Assert.Equal(-10, change);
			Assert.Equal(0, balance);
			Engine.Reset();
			// The default of 10 is ignored only if the spend was written to the prefs.
			Assert.Equal(0, PlayerPrefsX.GetInt("GemBalance", 10));
		}
	}
}
