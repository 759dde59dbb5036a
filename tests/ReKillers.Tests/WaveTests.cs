/*
 * Calls the first wave of zone 0 against one Batter and checks kills, coins, breaches and the won
 * wave. It also checks a ReKiller dying to a strengthened zombie, and rage charging at level
 * three. ZombieLevel reaches the prefab of the wave's first spawner, so a test can strengthen its
 * zombie before the wave is called.
 */
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class WaveTests : NightTest
	{
		SimpleSeeker.SeekerLevel ZombieLevel()
		{
			return PoolManager.Pools["Pool_Standard"].prefabs["Zombie_" + GameDefs.zones[0].waves[0].spawners[0].type].GetComponent<SimpleSeeker>().levels[0];
		}

		[Fact]
		public void AReKillerInRangeKillsTheWavesZombieForItsCoinsAndTheWaveIsWonPerfectly()
		{
			StartNight(money: 300);
			Run("drag Batter 1 -3", "wait 1", "tap CallWave", "wait 3");
			Assert.Single(game.currentZombies);
			Assert.NotEqual(MinimapZone.WarningState.Reset, game.minimapZones[0].warningState);
			SimpleSeeker zombie = game.currentZombies[0];
			Run("wait 20");
			Assert.DoesNotContain(zombie, game.currentZombies);
			Assert.False(PoolManager.Pools["Pool_Standard"].IsSpawned(zombie.transform));
			Assert.Contains("title: PERFECT WAVE!", log);
			Assert.Equal(1, game.waveNum);
			Assert.Equal(1, PlayerPrefsX.GetInt("ZombiesKilledThisZone"));
			// 300 less the 100 for the Batter leaves 200, plus the coins for the one kill.
			Assert.Equal(200 + zombie.killPrice, PlayerPrefsX.GetInt("PlayerMoney"));
			Assert.Equal("10", Label("breachLabel"));
			Assert.Equal("2/" + GameDefs.zones[0].waves.Length, Label("waveLabel"));
		}

		[Fact]
		public void AZombieOutOfRangeIsNotHitAndItsBreachIsNoKill()
		{
			StartNight(money: 300);
			Run("drag Batter -8 -8", "wait 1", "tap CallWave", "wait 30");
			Assert.Equal(1, game.waveNum);
			// A breach costs one point of zone health and earns no coins.
			Assert.Equal((GameDefs.zoneDefs[0].zoneHealth - 1).ToString(), Label("breachLabel"));
			Assert.Equal(1, PlayerPrefsX.GetInt("NumZombiesBreachedThisZone"));
			Assert.Equal(0, PlayerPrefsX.GetInt("ZombiesKilledThisZone"));
			Assert.Equal(200, PlayerPrefsX.GetInt("PlayerMoney"));
			Assert.DoesNotContain("title: PERFECT WAVE!", log);
		}

		[Fact]
		public void AZombieThatIsHitAttacksItsReKillerWhichCanDie()
		{
			StartNight(money: 300);
			ZombieLevel().damageAmount = 100f;
			ZombieLevel().healthAmount = 1000f;
			Run("drag Batter 1 -6", "wait 1", "tap CallWave", "wait 25");
			Assert.Empty(game.currentDefenders);
			Assert.Equal(1, game.defendersLostThisZone);
		}

		[Fact]
		public void ALevelThreeReKillerChargesRageThatUpgradeUnleashes()
		{
			StartNight(money: 884);
			Run("drag Batter 1 -3", "wait 1");
			for (int i = 0; i < 4; i++)
			{
				// Three upgrades take the Batter to level 3; the fourth tap is refused with the
				// rage toast until rage has charged.
				Run("touch 1 -3", "wait 1", "tap UpgradeDefender", "wait 1");
			}
			Assert.Equal(3, game.currentDefenders[0].level);
			Assert.Contains("toast: [ff0000]RAGE [ffffff]needs more time to charge!", log);

			// After the wave, the rage upgrade raises the level to 4 for a time, and six seconds
			// later it falls back to 3.
			Run("tap CallWave", "wait 40", "touch 1 -3", "wait 1", "tap UpgradeDefender", "wait 2");
			Assert.Equal(4, game.currentDefenders[0].level);
			Run("wait 6");
			Assert.Equal(3, game.currentDefenders[0].level);
		}
	}
}
