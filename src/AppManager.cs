using System.Collections.Generic;
using UnityEngine;

// Lives across scenes (DontDestroyOnLoad): the gem balance, how a game starts, the store's skus and the achievements.
public class AppManager : MonoBehaviour
{
	public enum StartGameType
	{
		Continue,
		Replay,
		// Other names the game uses for a normal, non-replay game.
		Play = Continue,
		NewGame = Continue,
		StandardGame = Continue
	}

	public delegate void OnGemTransactionDelegate(int gemChange, int newBalance);
	public event OnGemTransactionDelegate onGemTransaction;

	private static AppManager _instance;
	public StartGameType startGameType = StartGameType.Continue;
	public int replayZoneNum;
	public bool hasPlayed;
	public bool showGemStore;
	public List<GoogleSkuInfo> googleSkus;
	public Achievements achievements = new Achievements();
	public int dailyGemBonus;
	// An item reward from a reward service; none gives one here.
	public string pendingItemRewardID;
	public int pendingItemRewardCount;
	public bool isIAPVulnerable;

	public static AppManager instance {
		get {
			if (!_instance) {
				_instance = (AppManager)FindObjectOfType(typeof(AppManager));
			}
			return _instance;
		}
	}

	public int gemBalance {
		get {
			return PlayerPrefsX.GetInt(GameDefs.DATA_GemBalance, 0);
		}
	}

	public void awardGems(int amount)
	{
		int newBalance = gemBalance + amount;
		PlayerPrefsX.SetInt(GameDefs.DATA_GemBalance, newBalance);
		PlayerPrefsX.Save();
		if (onGemTransaction != null)
		{
			onGemTransaction(amount, newBalance);
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	// Asks Google Play for the store's products: the lower-cased IAP_* ids of GameDefs.
	public void queryGoogleSkus()
	{
		var skus = new List<string>();
		foreach (System.Reflection.FieldInfo field in typeof(GameDefs).GetFields())
		{
			if (field.IsLiteral && field.FieldType == typeof(string) && field.Name.StartsWith("IAP_"))
			{
				skus.Add(((string)field.GetValue(null)).ToLower());
			}
		}
		GoogleIAB.queryInventory(skus.ToArray());
	}
}
