/*
 * Drives a night through scripted drags, touches and taps, and checks how ReKillers are placed,
 * priced, upgraded, sold, boosted and restored from the checkpoint. Each test starts a night with
 * a chosen amount of money and runs its commands in order. It then reads the game manager's
 * defender list and money, and the UI labels. The Batter's prices carry through several tests:
 * placing it costs 100, its first upgrade costs 75, and selling it returns half of what was spent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class PlacingTests : NightTest
	{
		/// <summary>
		/// Indexes currentDefenders in placement order, which the booster test relies on:
		/// Defender(0) is the Batter dropped first and Defender(1) is the Handgun.
		/// </summary>
		SimpleDefender Defender(int index = 0)
		{
			return game.currentDefenders[index];
		}

		[Fact]
		public void DraggingAReKillerToTheFloorPlacesItForItsCost()
		{
			StartNight(money: 300);
			Run("drag Batter 1 -3", "wait 1");
			Assert.Single(game.currentDefenders);
			// Split('(') drops anything the instance name carries after the prefab name, such as a
			// clone marker.
			Assert.Equal("Defender_Batter", Defender().name.Split('(')[0]);
			// The drop at x 1, z -3 lands with y 0.05, so the check allows 0.01 of drift rather
			// than comparing exactly.
			Assert.True(Vector3.Distance(new Vector3(1f, 0.05f, -3f), Defender().transform.position) < 0.01f);
			Assert.Equal(SimpleDefender.State.Active, Defender().state);
			Assert.Equal(200, game.currentMoney);
			Assert.Equal("200", Label("moneyLabel"));
			Assert.Equal((GameDefs.zoneDefs[0].maxDefenders - 1).ToString(), Label("defenderCountLabel"));
			// A dot product above 0.9 means the new ReKiller faces roughly along -z.
			Assert.True(Vector3.Dot(Defender().transform.forward, new Vector3(0f, 0f, -1f)) > 0.9f);
		}

		[Fact]
		public void AnInvalidDropPlacesNothingAndCostsNothing()
		{
			StartNight(money: 300);
			// The point x 30, z 30 is refused, so nothing is placed and none of the 300 is taken.
			Run("drag Batter 30 30", "wait 1");
			Assert.Empty(game.currentDefenders);
			Assert.Equal(300, game.currentMoney);
			Run("wait 1");
			Assert.Contains("toast: Can't place outdoors or in walls", log);

			// The Handgun dropped half a unit from the placed Batter is also refused, which leaves
			// one defender and 200 of the 300.
			Run("drag Batter 1 -3", "wait 1", "drag Handgun 1.5 -3", "wait 1");
			Assert.Single(game.currentDefenders);
			Assert.Equal(200, game.currentMoney);
		}

		[Fact]
		public void AnUnaffordableButtonIsDisabledAndMaxDefendersShowTheShield()
		{
			StartNight(money: 120);
			// With only 120 money the Handgun button is disabled, so a drag onto it finds nothing
			// to press.
			Assert.False(GameObject.Find("Handgun").GetComponent<UIButton>().isEnabled);
			Run("drag Handgun 1 -3", "wait 1");
			Assert.Contains("nothing to press: Handgun", log);
			Assert.Empty(game.currentDefenders);

			Engine.Reset();
			StartNight(money: 5000);
			int max = GameDefs.zoneDefs[0].maxDefenders;
			// Batters go at x -8, -5.5, -3 and on in steps of 2.5, so no two drops land close
			// together.
			for (int i = 0; i < max; i++)
			{
				Run("drag Batter " + (-8 + 2.5f * i) + " -3", "wait 1");
			}
			Assert.Equal(max, game.currentDefenders.Count);
			Assert.True(Active("BatterShield"));
			Run("drag Batter 0 4", "wait 1");
			Assert.Equal(max, game.currentDefenders.Count);
			// The expected balance is counted from GameDefs.MAX_COINS_Z1, not from the 5000
			// requested, less 100 per Batter; the refused extra drop costs nothing.
			Assert.Equal(GameDefs.MAX_COINS_Z1 - max * 100, game.currentMoney);
		}

		[Fact]
		public void TappingSelectsThenUpgradeAndSellChangeTheReKillerAndTheMoney()
		{
			StartNight(money: 300);
			Run("drag Batter 1 -3", "wait 1", "touch 1 -3", "wait 1");
			Assert.True(Active("NGUI_UpgradePanel"));
			Assert.Equal("75", Label("costToUpgradeLabel"));
			Assert.Equal("50", Label("costToSellLabel"));
			Assert.StartsWith("1s", Label("statsValueLabel"));
			Assert.False(Active("ToggleBoosterRing"));

			Run("tap UpgradeDefender", "wait 1");
			Assert.Equal(1, Defender().level);
			Assert.Equal(125, game.currentMoney);
			Assert.False(Active("NGUI_UpgradePanel"));

			// A touch at 8, 8, away from the defender, closes the panel without changing anything.
			Run("touch 1 -3", "wait 1", "touch 8 8", "wait 1");
			Assert.False(Active("NGUI_UpgradePanel"));

			Run("touch 1 -3", "wait 1", "tap RelieveDefender", "wait 1");
			Assert.Empty(game.currentDefenders);
			// Selling refunds half of the 100 placement and the 75 upgrade: (100 + 75) / 2 = 87
			// with integer division, for a balance of 212.
			Assert.Equal(125 + (100 + 75) / 2, game.currentMoney);
		}

		[Fact]
		public void TrainingStepsSavedForAReKillerRaiseItsDamageAndArmourInTheNight()
		{
			PlayerPrefsX.SetInt(GameDefs.DAMAGE_TRAIN + "Batter", 2);
			PlayerPrefsX.SetInt(GameDefs.ARMOR_TRAIN + "Batter", 3);
			StartNight(money: 300);
			Run("drag Batter 1 -3", "wait 1", "touch 1 -3", "wait 1");
			Assert.Equal(new[] { "1s", "27.5", "3", "30.000002%" }, Label("statsValueLabel").Split('\n'));
		}

		[Fact]
		public void AnUnownedBoosterIsRefusedAndAnOwnedOneMovesToTheChosenReKiller()
		{
			StartNight(zone: 1, money: 500);
			Run("drag Batter 1 -3", "wait 1", "drag Handgun 5 -3", "wait 1");
			Run("touch 1 -3", "wait 1", "tap ToggleBoosterRing", "wait 1");
			Assert.True(Active("BoosterArmor"));
			Run("tap BoosterArmor", "wait 1");
			Assert.Equal(GameDefs.BoosterType.Off, Defender(0).boosterType);

			PlayerPrefsX.SetBool("OwnsBoosterArmor", true);
			Run("touch 1 -3", "wait 1", "tap ToggleBoosterRing", "wait 1", "tap BoosterArmor", "wait 1");
			Assert.Equal(GameDefs.BoosterType.Armor, Defender(0).boosterType);
			Run("touch 5 -3", "wait 1", "tap ToggleBoosterRing", "wait 1", "tap BoosterArmor", "wait 1");
			Assert.Equal(GameDefs.BoosterType.Armor, Defender(1).boosterType);
			Assert.Equal(GameDefs.BoosterType.Off, Defender(0).boosterType);
		}

		[Fact]
		public void PlacedReKillersAreSavedWithTheCheckpointAndComeBack()
		{
			StartNight(money: 300);
			Run("drag Batter 1 -3", "wait 1", "touch 1 -3", "wait 1", "tap UpgradeDefender", "wait 1", "tap CallWave", "wait 40");
			Assert.Equal(1, PlayerPrefsX.GetInt("CurrentWave"));
			Assert.Equal(new[] { "Defender_Batter" }, PlayerPrefsX.GetStringArray("DefenderTypes"));

			// Exiting through the pause menu and entering Night1 again reloads the night from the
			// saved checkpoint. game is read again because the held reference belongs to the night
			// before.
			Run("tap EnterPauseMenu", "wait 1", "tap ExitGame", "wait 1", "tap confirmButton", "wait 2", "tap Night1", "wait 12");
			game = GameManager.instance;
			Assert.Single(game.currentDefenders);
			Assert.Equal(1, Defender().level);
			Assert.Equal(1f, Defender().transform.position.x, 2);
		}
	}
}
