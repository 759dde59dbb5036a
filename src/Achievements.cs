/*
 * Each report method bumps one prefs count, keyed "Achievement" plus its name, through count(),
 * which saves it and unlocks the matching achievement on the first. reportKill and reportZoneWon
 * also submit leaderboard scores. reset deletes every key listed in counts.
 */
using UnityEngine;

// What the player has achieved: the medal thresholds of each night, and the counts of what was done, kept in the prefs. The first
// of each thing unlocks the Play Games achievement of its name; kills and night scores go to the leaderboards (GameDefs' LB_*).
public class Achievements
{
	public class ScoreDef
	{
		public int platScore;
		public int goldScore;
		public int silverScore;
		public int bronzeScore;
	}

	private const string countPrefix = "Achievement";
	/// <summary>
	/// The only keys reset deletes; every name passed to count below is in this list.
	/// </summary>
	private static readonly string[] counts = {
		"Kills", "PerfectBonusWaves", "WavesWon", "ZonesWon", "RageUses", "CoinBoosterUses", "PointsBoosterUses", "DamageBoosterUses",
		"StickyOilUses", "StunGrenadeUses", "CorpseCocktailUses", "ZombBombUses", "WalkerMineUses", "JawsOfUnDeathKills" };

	public ScoreDef[] scoreDefs;

	public Achievements()
	{
		// The thresholds of every night, growing night by night.
		scoreDefs = new ScoreDef[GameDefs.zones.Length];
		for (int i = 0; i < scoreDefs.Length; i++)
		{
			// Night index 1 gives step 5000: bronze 5000, silver 10000, gold 15000, platinum
			// 20000.
			int step = 2500 * (i + 1);
			scoreDefs[i] = new ScoreDef();
			scoreDefs[i].bronzeScore = step;
			scoreDefs[i].silverScore = step * 2;
			scoreDefs[i].goldScore = step * 3;
			scoreDefs[i].platScore = step * 4;
		}
	}

	private int getCount(string name)
	{
		return PlayerPrefsX.GetInt(countPrefix + name, 0);
	}

	private void count(string name)
	{
		// The count is saved before the check, so the unlock fires only on the call that takes it
		// from 0 to 1. The achievement id is the same string as the prefs key, e.g.
		// AchievementKills.
		PlayerPrefsX.SetInt(countPrefix + name, getCount(name) + 1);
		PlayerPrefsX.Save();
		if (getCount(name) == 1)
		{
			PlayGameServices.unlockAchievement(countPrefix + name);
		}
	}

	public void reset()
	{
		foreach (string name in counts)
		{
			PlayerPrefsX.DeleteKey(countPrefix + name);
		}
		PlayerPrefsX.Save();
	}

	public void reportKill(int scoreThisZone, int currentMoney, SimpleDefender defender)
	{
		count("Kills");
		// Submits the running total including this kill; the method's arguments are not used.
		PlayGameServices.submitScore(GameDefs.LB_TotalZombies, getCount("Kills"));
	}

	public void reportPefectBonusWave() { count("PerfectBonusWaves"); }
	public void reportWaveWon(int waveNum) { count("WavesWon"); }
	public void reportZoneWon(int zoneNum)
	{
		count("ZonesWon");
		int allNights = 0;
		// Sums the saved high score of each night that has a leaderboard; zoneNum indexes the same
		// array, so it must be below LB_NIGHT.Length.
		for (int i = 0; i < GameDefs.LB_NIGHT.Length; i++)
		{
			allNights += PlayerPrefsX.GetInt("NightHighScore" + i);
		}
		PlayGameServices.submitScore(GameDefs.LB_NIGHT[zoneNum], PlayerPrefsX.GetInt("NightHighScore" + zoneNum));
		PlayGameServices.submitScore(GameDefs.LB_AllNights, allNights);
	}

	public void reportRageUse() { count("RageUses"); }
	public void reportCoinBoosterUse() { count("CoinBoosterUses"); }
	public void reportPointsBoosterUse() { count("PointsBoosterUses"); }
	public void reportDamageBoosterUse() { count("DamageBoosterUses"); }
	public void reportStickOilUse() { count("StickyOilUses"); }
	public void reportStunGrenadeUse() { count("StunGrenadeUses"); }
	public void reportCorpseCocktailUse() { count("CorpseCocktailUses"); }
	public void reportZombBombUse() { count("ZombBombUses"); }
	public void reportWalkerMineUse() { count("WalkerMineUses"); }
	public void reportJawsOfUnDeathKill() { count("JawsOfUnDeathKills"); }
}
