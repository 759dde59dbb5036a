using System.Collections.Generic;
using UnityEngine;

// Lives across scenes (DontDestroyOnLoad): the gem balance, how a game starts, the store's skus and the achievements.
public class AppManager : MonoBehaviour
{
	/// <summary>
	/// The aliases share Continue's value, so they compare equal to it and cannot sit beside it as
	/// separate switch cases.
	/// </summary>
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
	// Set on the first start of a new day; the game awards it in the next night.
	public int dailyGemBonus;
	private const int DAILY_GEM_BONUS = 5;
	// An item reward from a reward service; none gives one here.
	public string pendingItemRewardID;
	public int pendingItemRewardCount;
	public bool isIAPVulnerable;
	private string alertPositiveButton;
	private System.Action alertPositiveAction;

	/// <summary>
	/// Unity's bool operator treats a destroyed object as false, so a destroyed instance is looked
	/// up again. The result is null when no AppManager exists.
	/// </summary>
	public static AppManager instance {
		get {
			if (!_instance) {
				_instance = (AppManager)FindObjectOfType(typeof(AppManager));
			}
			return _instance;
		}
	}

	/// <summary>
	/// The balance lives only in the prefs and is re-read on every access.
	/// </summary>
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

	// False when the balance is too low; otherwise the gems are taken and saved.
	public bool spendGems(int amount)
	{
		// A balance equal to the amount is enough and leaves zero. Listeners receive the change as
		// a negative number.
		if (gemBalance < amount)
		{
			return false;
		}
		int newBalance = gemBalance - amount;
		PlayerPrefsX.SetInt(GameDefs.DATA_GemBalance, newBalance);
		PlayerPrefsX.Save();
		if (onGemTransaction != null)
		{
			onGemTransaction(-amount, newBalance);
		}
		return true;
	}

	// A native alert; onPositive runs when EtceteraAndroidManager reports its positive button.
	public void alertBoxNative(string title, string message, string positiveButton, string negativeButton, System.Action onPositive)
	{
		alertPositiveButton = positiveButton;
		alertPositiveAction = onPositive;
		EtceteraAndroid.showAlert(title, message, positiveButton, negativeButton);
	}

	private void alertButtonClickedEvent(string clickedButton)
	{
		// The action is cleared before the button is compared, so it runs at most once. Any other
		// button drops it, and a second alertBoxNative before the answer replaces the first.
		System.Action action = alertPositiveAction;
		alertPositiveAction = null;
		if (clickedButton == alertPositiveButton && action != null)
		{
			action();
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handler attached once
		// at most.
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}

	private void Start()
	{
		// The day is counted from a fixed epoch in local time. The bonus needs an earlier saved
		// day, so the first launch and a clock set back never grant it.
		int today = (System.DateTime.Today - new System.DateTime(2000, 1, 1)).Days;
		if (PlayerPrefsX.HasKey("LastPlayDay") && PlayerPrefsX.GetInt("LastPlayDay") < today)
		{
			dailyGemBonus = DAILY_GEM_BONUS;
		}
		PlayerPrefsX.SetInt("LastPlayDay", today);
		PlayerPrefsX.Save();
		queryGoogleSkus();
	}

	private void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}

	// Asks Google Play for the store's products: the lower-cased IAP_* ids of GameDefs.
	public void queryGoogleSkus()
	{
		var skus = new List<string>();
		foreach (System.Reflection.FieldInfo field in typeof(GameDefs).GetFields())
		{
			// IsLiteral keeps only const fields. Each id is lower-cased before the query.
			if (field.IsLiteral && field.FieldType == typeof(string) && field.Name.StartsWith("IAP_"))
			{
				skus.Add(((string)field.GetValue(null)).ToLower());
			}
		}
		GoogleIAB.queryInventory(skus.ToArray());
	}
}
