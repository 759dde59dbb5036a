/*
 * Places traps and throws powers during a night. It checks what each one does to the wave's
 * zombie, what it uses up from the saved counts, and which drops are refused. Counts are seeded in
 * the prefs before the night starts. WaitUntil polls the running game in small steps,
 * ThrowAtTheZombie aims a power at the called wave's zombie, and Zombie reads the first current
 * zombie.
 */
using System;
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class TrapTests : NightTest
	{
		// The counts as purchases or awards leave them in the prefs, then the night.
		void StartNightWith(params (string key, int count)[] counts)
		{
			foreach (var c in counts)
			{
				PlayerPrefsX.SetInt(c.key, c.count);
			}
			StartNight();
		}

		/// <summary>
		/// Runs up to seconds / 0.1 waits (300 with the default) and stops as soon as done holds,
		/// then fails if it still does not hold.
		/// </summary>
		void WaitUntil(Func<bool> done, float seconds = 30f)
		{
			for (float t = 0f; t < seconds && !done(); t += 0.1f)
			{
				Run("wait 0.1");
			}
			Assert.True(done());
		}

		SimpleSeeker Zombie()
		{
			return game.currentZombies[0];
		}

		// Calls the wave and waits for its zombie to be inside the house, then drops the power where the zombie is.
		void ThrowAtTheZombie(string power)
		{
			Run("tap CallWave");
			WaitUntil(() => game.currentZombies.Count > 0 && Zombie().transform.position.z > -6f);
			Vector3 at = Zombie().transform.position;
			// Invariant formatting keeps a decimal point in the coordinates whatever the culture.
			// The drop lands one unit further along +z, the direction this zombie walks.
			Run(FormattableString.Invariant($"drag {power} {at.x} {at.z + 1f}"));
		}

		[Fact]
		public void AWalkerMineArmsOnTheFloorAndBlowsUpTheZombieThatWalksIntoIt()
		{
			StartNightWith(("NumProximityMines", 2));
			Run("drag ProximityMine 0 -3", "wait 1");
			SimpleTrap mine = Assert.Single(game.currentTraps);
			// An enabled collider marks the mine as armed, and one of the two seeded mines is used
			// up.
			Assert.True(mine.collider.enabled);
			Assert.Equal(1, PlayerPrefsX.GetInt("NumProximityMines"));
			Assert.Equal("1", Label("TrapCount1"));

			Run("tap CallWave");
			WaitUntil(() => mine.triggered);
			Run("wait 3");
			Assert.Empty(game.currentZombies);
			Assert.Equal(1, PlayerPrefsX.GetInt("ZombiesKilledThisZone"));
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementWalkerMineUses"));
			Assert.Empty(game.currentTraps);
			// Once it goes off, the mine leaves the trap list and is no longer spawned in the
			// pool.
			Assert.False(PoolManager.Pools["Pool_Standard"].IsSpawned(mine.transform));
		}

		[Fact]
		public void StickyOilSlowsTheZombiesWhileTheyStayInItAndWearsOut()
		{
			StartNightWith(("NumTarPuddles", 1));
			Run("drag Tarball 0 -3", "wait 1", "tap CallWave");
			Tarball tar = (Tarball)game.currentTraps[0];
			WaitUntil(() => tar.exploded);
			float wentOff = Time.time;
			WaitUntil(() => Zombie().transform.position.z > -2.5f);
			float speed = Zombie().levels[0].agentSpeed;
			// Inside the oil the zombie's agent runs at half its level's speed; past z 1 it runs
			// at full speed again.
			Assert.Equal(speed / 2f, Zombie().agent.speed);
			WaitUntil(() => Zombie().transform.position.z > 1f);
			Assert.Equal(speed, Zombie().agent.speed);
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementStickyOilUses"));

			WaitUntil(() => game.currentTraps.Count == 0, 40f);
			// The puddle lasts about 30 s after going off, and the window allows for the 0.1 s
			// polling.
			Assert.InRange(Time.time - wentOff, 29.9f, 30.2f);
			Assert.False(PoolManager.Pools["Pool_Standard"].IsSpawned(tar.transform));
		}

		[Fact]
		public void TheJawsOfUnDeathCatchAndKillTheFirstZombieThatStepsIn()
		{
			StartNightWith(("NumZombieTraps", 1));
			Run("drag ZombieTrap 0 -3", "wait 1", "tap CallWave");
			WaitUntil(() => game.currentTraps[0].triggered);
			Run("wait 1");
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementJawsOfUnDeathKills"));
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementKills"));
			Run("wait 4");
			Assert.Empty(game.currentTraps);
		}

		[Fact]
		public void AStunGrenadeGoesOffAfterItsCountdownFlashesAndStunsTheZombiesInRange()
		{
			StartNightWith(("NumFlashBangs", 1));
			ThrowAtTheZombie("FlashBang");
			Assert.Equal(0, PlayerPrefsX.GetInt("NumFlashBangs"));
			Assert.False(Active("FlashBang"));
			// The grenade does not stun on landing. It goes off within the next 1.5 s, holds the
			// zombie in place, and releases it by 11 s.
			Assert.NotEqual(SimpleSeeker.State.Stun, Zombie().state);
			Run("wait 1.5");
			Assert.Equal(SimpleSeeker.State.Stun, Zombie().state);
			Assert.True(Active("flashSprite"));
			Vector3 stopped = Zombie().transform.position;
			Run("wait 5");
			Assert.Equal(stopped, Zombie().transform.position);
			Run("wait 6");
			Assert.NotEqual(SimpleSeeker.State.Stun, Zombie().state);
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementStunGrenadeUses"));
		}

		[Fact]
		public void ACorpseCocktailDroppedJustBeforeItsAutoCancelGoesOffAndSetsTheZombiesInRangeBurning()
		{
			StartNightWith(("NumFireRains", 1));
			Run("tap CallWave");
			WaitUntil(() => game.currentZombies.Count > 0 && Zombie().transform.position.z > -16f);
			// A slow drag of 5.5 s, of the 6 before the cocktail cancels itself, to where the zombie walks meanwhile.
			Host.Host.Drag("Molotov", 0f, -4f, 165);
			Assert.False(Zombie().isBurning());
			Run("wait 1.5");
			Assert.True(Zombie().isBurning());
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementCorpseCocktailUses"));
			// No thrown power object is left among the scene's transforms once the cocktail has
			// gone off.
			Assert.DoesNotContain((Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)), t => t.name.StartsWith("PowerThrown(Clone)"));
		}

		[Fact]
		public void AZombBombGoesOffAfterItsCountdownAndKillsTheZombiesInRange()
		{
			StartNightWith(("NumNukes", 1));
			ThrowAtTheZombie("Nuke");
			Run("wait 1");
			// At 1 s the bomb has not gone off; by 2.5 s its blast has killed the zombie.
			Assert.NotEqual(SimpleSeeker.State.Die, Zombie().state);
			Run("wait 1.5");
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementKills"));
			Assert.Equal(1, PlayerPrefsX.GetInt("AchievementZombBombUses"));
		}

		[Fact]
		public void ACountOfZeroHidesItsButtonAndAPlaceTooCloseOrOffTheFloorIsRefusedForNothing()
		{
			StartNightWith(("NumProximityMines", 0), ("NumTarPuddles", 2), ("NumZombieTraps", 1));
			Assert.False(Active("ProximityMine"));
			Assert.False(Active("TrapCount1"));
			Assert.Equal("2", Label("TrapCount2"));

			// The Batter costs 100. Three drops are refused: the tar at 5.5 beside it, the tar at
			// 30, 30, and the zombie trap half a unit from the placed tar. Only the tar at 0, -3
			// is placed and counted.
			Run("drag Batter 5 -3", "wait 1", "drag Tarball 5.5 -3", "wait 1", "drag Tarball 30 30", "wait 1",
				"drag Tarball 0 -3", "wait 1", "drag ZombieTrap 0.5 -3", "wait 1");
			Assert.Single(game.currentTraps);
			Assert.Equal(1, PlayerPrefsX.GetInt("NumTarPuddles"));
			Assert.Equal(1, PlayerPrefsX.GetInt("NumZombieTraps"));
			Assert.Equal(200, game.currentMoney);
			// The test waits for the last refusal's toast, then expects the other two already in
			// the log.
			WaitUntil(() => Logged("toast: Too close to other traps"));
			Assert.Contains("toast: Too close to ReKillers", log);
			Assert.Contains("toast: Can't place outdoors or in walls", log);
		}

		[Fact]
		public void APlacementChargesItsButtonAndThreeTrapsInPlayAreTheLimit()
		{
			StartNightWith(("NumProximityMines", 2), ("NumTarPuddles", 1), ("NumZombieTraps", 1), ("NumFlashBangs", 1));
			Run("drag ProximityMine 5 -3", "wait 1");
			ChargeIcon charge = game.trapChargeButtons[0];
			Assert.True(charge.collider.enabled);
			// The mine button is still charging from the first placement, so this second mine is
			// refused.
			Run("drag ProximityMine -5 -3", "wait 1");
			Assert.Single(game.currentTraps);
			Run("wait 7.5");
			Assert.True(charge.collider.enabled);
			Run("wait 1");
			// The charge runs out between the end of the 7.5 s wait and one second later.
			Assert.False(charge.collider.enabled);

			Run("drag Tarball 5 3", "wait 1", "drag ZombieTrap -5 3", "wait 1");
			// With three traps in play, the first trap button is disabled and its label greyed,
			// even though a mine is still in stock.
			Assert.False(game.trapButtons[0].GetComponent<UIButton>().isEnabled);
			Assert.Equal(Color.gray, game.trapLabels[0].color);
			Run("drag ProximityMine -5 -3", "wait 1");
			Assert.Contains("nothing to press: ProximityMine", log);
			Assert.Equal(3, game.currentTraps.Count);
			Assert.Equal(1, PlayerPrefsX.GetInt("NumProximityMines"));
			WaitUntil(() => Logged("toast: Traps are limited to 3 at a time"));
		}

		[Fact]
		public void PlacedTrapsComeBackWithTheCheckpointAndARestartGivesTheUntriggeredOnesBack()
		{
			StartNightWith(("NumProximityMines", 2));
			Run("drag ProximityMine 5 -3", "wait 1", "tap CallWave", "wait 30");
			Assert.Equal(1, PlayerPrefsX.GetInt("CurrentWave"));
			Assert.Equal(new[] { "Trap_ProximityMine" }, PlayerPrefsX.GetStringArray("TrapTypes"));

			Run("tap EnterPauseMenu", "wait 1", "tap ExitGame", "wait 1", "tap confirmButton", "wait 2", "tap Night1", "wait 12");
			game = GameManager.instance;
			SimpleTrap mine = Assert.Single(game.currentTraps);
			Assert.Equal(5f, mine.transform.position.x, 2);
			Assert.True(mine.collider.enabled);
			Assert.Equal("1", Label("TrapCount1"));

			// A restart takes back the untriggered mine, returns the count to 2 and clears the
			// saved trap list.
			Run("tap EnterPauseMenu", "wait 1", "tap RestartGame", "wait 1", "tap confirmButton", "wait 8");
			Assert.Empty(game.currentTraps);
			Assert.False(PoolManager.Pools["Pool_Standard"].IsSpawned(mine.transform));
			Assert.Equal(2, PlayerPrefsX.GetInt("NumProximityMines"));
			Assert.Equal("2", Label("TrapCount1"));
			Assert.False(PlayerPrefsX.HasKey("TrapTypes"));
		}
	}
}
