/*
 * Checks the store and the purchase callbacks. Taps in the store only reach the purchase call
 * unpaid. purchaseSucceeded, queryInventorySucceeded and purchaseFailed are called directly, and
 * their grants are read back from the prefs, the gem balance and the logged alerts. The
 * welcome-back bonus and the achievement reports are checked the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class PurchaseTests : NightTest
	{
		/// <summary>
		/// Lowers the id to match the lower-case form the purchase calls log, such as iap_gempack1.
		/// </summary>
		static GooglePurchase Bought(string id)
		{
			return new GooglePurchase { productId = id.ToLower() };
		}

		/// <summary>
		/// Marks the tutorial finished so the start button leads to the main menu instead of the
		/// first night. It also seeds the 7 gems that later asserts count from.
		/// </summary>
		void AtTheStore()
		{
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.SetInt("GemBalance", 7);
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6", "tap Store", "wait 2");
		}

		[Fact]
		public void TheStoreHasItsSkusAndATappedItemIsAnsweredUnpaid()
		{
			AtTheStore();
			Assert.NotNull(AppManager.instance.googleSkus);
			Assert.False(Active("okPanel"));
			Run("tap IAP_GemPack1", "wait 1", "tap SwitchToItemsPanel", "wait 1", "tap IAP_TrapPack", "wait 1");
			// Only the first tapped item is expected in the log; the balance stays at 7, and no
			// trap count or purchase flag is written.
			Assert.Contains("GoogleIAB.purchaseProduct: iap_gempack1: not paid", log);
			Assert.Equal(7, AppManager.instance.gemBalance);
			Assert.Equal(0, PlayerPrefsX.GetInt("NumProximityMines"));
			Assert.False(PlayerPrefsX.GetBool("HasPurchasedSomething"));
		}

		[Fact]
		public void BoughtGemsAndTrapsAreGrantedButNotWhenTheDeviceIsVulnerable()
		{
			AtTheStore();
			GoogleIABManager.purchaseSucceeded(Bought(GameDefs.IAP_GemPack2));
			Assert.Equal(7 + GameDefs.IAP_GemPack2Amount, AppManager.instance.gemBalance);
			// The label uses the "n0" format, so a balance of a thousand or more shows group
			// separators.
			Assert.Equal((7 + GameDefs.IAP_GemPack2Amount).ToString("n0"), MenuManager.instance.gemCountLabel.text);
			GoogleIABManager.purchaseSucceeded(Bought(GameDefs.IAP_TrapPack));
			Assert.Equal(GameDefs.trapPack, PlayerPrefsX.GetInt("NumZombieTraps"));
			Assert.True(PlayerPrefsX.GetBool("HasPurchasedSomething"));
			Assert.True(Logged("alert: You have new stuff!"));

			// With isIAPVulnerable set, the next grant is withheld: the balance keeps the earlier
			// GemPack2 total and an error alert is raised.
			AppManager.instance.isIAPVulnerable = true;
			GoogleIABManager.purchaseSucceeded(Bought(GameDefs.IAP_GemPack1));
			Assert.Equal(7 + GameDefs.IAP_GemPack2Amount, AppManager.instance.gemBalance);
			Assert.True(Logged("alert: Error!: Freedom Error! No items given!"));
		}

		[Fact]
		public void AnEliteBoughtInANightIsOwnedAndItsReKillersRefresh()
		{
			StartNight();
			Run("drag Handgun 1 -3", "wait 1");
			Assert.Equal(0f, game.currentDefenders[0].eliteUpgradePercent);
			GoogleIABManager.purchaseSucceeded(Bought(GameDefs.IAP_EliteHandgun));
			Assert.True(PlayerPrefsX.GetBool(GameDefs.DATA_OwnsEliteHandgun));
			// The Handgun already on the floor takes the new elite percent without being placed
			// again.
			Assert.Equal(GameDefs.EliteUpgradePercent, game.currentDefenders[0].eliteUpgradePercent);
		}

		[Fact]
		public void TheInventoryRestoresOwnedItemsConsumesTheRestAndAFailedRebuyAlerts()
		{
			AtTheStore();
			GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase> { Bought(GameDefs.IAP_BoosterRage), Bought(GameDefs.IAP_GemPack3) },
				new List<GoogleSkuInfo>());
			Assert.True(PlayerPrefsX.GetBool(GameDefs.DATA_OwnsBoosterRage));
			Assert.False(PlayerPrefsX.GetBool(GameDefs.DATA_OwnsBoosterArmor));
			// The booster is restored as owned, while the gem pack is consumed instead.
			Assert.Contains("GoogleIAB.consumeProducts: iap_gempack3", log);

			GoogleIABManager.purchaseFailed("Error 7: item already owned");
			Assert.True(Logged("alert: Unable to purchase again!"));
		}

		[Fact]
		public void TheFirstStartOfANewDayGivesTheWelcomeBackBonusOnce()
		{
			// A saved last play day of 1 makes the first start grant the bonus of 5 gems; the
			// restart that follows must not grant it again.
			PlayerPrefsX.SetInt("LastPlayDay", 1);
			StartNight();
			Run("wait 10");
			Assert.True(Logged("toast: Welcome Back Bonus! You earned [27ff59]5 Zombie Gems!"));
			Assert.Equal(5, AppManager.instance.gemBalance);

			Run("tap EnterPauseMenu", "wait 1", "tap RestartGame", "wait 1", "tap confirmButton", "wait 20");
			Assert.Equal(5, AppManager.instance.gemBalance);
		}

		[Fact]
		public void KillsAndNightsReachTheAchievementsAndPlayGames()
		{
			StartNight(wave: 5, money: 500);
			// Starting at wave 5, the test expects this single called wave to be enough to count
			// one won zone.
			Run("drag Handgun 2 -8", "drag Handgun -2 -2", "wait 1", "tap CallWave", "wait 60");
			int kills = PlayerPrefsX.GetInt("AchievementKills");
			Assert.True(kills > 0);
			Assert.Contains("PlayGameServices.unlockAchievement: AchievementKills (not signed in, not sent)", log);
			Assert.Contains("PlayGameServices.submitScore: " + GameDefs.LB_TotalZombies + " " + kills + " (not signed in, not sent)", log);
			Assert.Contains("PlayGameServices.submitScore: " + GameDefs.LB_NIGHT[0] + " " + PlayerPrefsX.GetInt("NightHighScore0") + " (not signed in, not sent)", log);
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementZonesWon"));

			AppManager.instance.achievements.reset();
			Assert.False(PlayerPrefsX.HasKey("AchievementKills"));
		}
	}
}
