using UnityEngine;

// What the player has achieved: the medal thresholds of each night, and the counts of what was done, kept in the prefs.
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
	private static readonly string[] counts = {
		"Kills", "PerfectBonusWaves", "WavesWon", "ZonesWon", "RageUses", "CoinBoosterUses", "PointsBoosterUses", "DamageBoosterUses",
		"StickyOilUses", "StunGrenadeUses", "CorpseCocktailUses", "ZombBombUses", "WalkerMineUses", "JawsOfUnDeathKills" };

	public ScoreDef[] scoreDefs;

	public Achievements()
	{
		// The game's own thresholds are lost: plain ones, for every night, growing night by night.
		scoreDefs = new ScoreDef[GameDefs.zones.Length];
		for (int i = 0; i < scoreDefs.Length; i++)
		{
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
		PlayerPrefsX.SetInt(countPrefix + name, getCount(name) + 1);
		PlayerPrefsX.Save();
	}

	public void reset()
	{
		foreach (string name in counts)
		{
			PlayerPrefsX.DeleteKey(countPrefix + name);
		}
		PlayerPrefsX.Save();
	}

	public void reportKill(int scoreThisZone, int currentMoney, SimpleDefender defender) { count("Kills"); }
	public void reportPefectBonusWave() { count("PerfectBonusWaves"); }
	public void reportWaveWon(int waveNum) { count("WavesWon"); }
	public void reportZoneWon(int zoneNum) { count("ZonesWon"); }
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
