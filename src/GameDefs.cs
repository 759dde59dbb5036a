/*
 * Gathers the game's fixed data in one MonoBehaviour whose shown members are all const or static,
 * so callers reach them as GameDefs.X without an instance. Plain constants give pack sizes,
 * training steps, coin caps, purchase product IDs and stored-data keys. The static tables build
 * per-night definitions, award screens, end-of-game tips and zombie waves once, when the class's
 * static fields first initialize. ZoneDef parses its id to pick a row of a private per-night
 * table, WaveAward turns award rows into display strings, and ZoneInfo expands per-wave count,
 * pool and scale arrays into one single-spawner WaveInfo per wave. C# leaves the order of static
 * initializers across the parts of a partial class unspecified, so these tables should not read
 * static fields declared in another part.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GameDefs : MonoBehaviour {
	
	// Miscellaneous data
	public const int trapPack = 15;
	/// <summary>
	/// Pack sizes are int consts, and C# copies a const's value into each place that uses it at
	/// compile time, so a changed value only takes effect where the using code is recompiled.
	/// </summary>
	public const int mobstopperPack = 10;
	public const int rekillerRevolutionAmount = 25;
	public const int packSizeProximityMines = 5;
	public const int packSizeTarPuddles = 5;
	public const int packSizeZombieTraps = 10;
	public const int packSizeFlashBangs = 5;
	public const int packSizeFireRains = 5;
	public const int packSizeNukes = 5;
	public const float TrainingRageIncSec = 0.5f;
	public const float TrainingDamageIncPercent = 0.05f;
	public const float TrainingArmorIncPercent = 0.1f;
	public const float EliteUpgradePercent = 0.30f;
	public const int MAX_TRAIN = 6;
	public const string DAMAGE_TRAIN = "TrDa";
	public const string ARMOR_TRAIN = "TrAr";
	public const string RAGE_TRAIN = "TrRa";
	/// <summary>
	/// The eleven per-zone coin caps rise with the zone number, from 884 for Z1 to 70334 for Z11;
	/// as separate consts rather than an array they cannot be indexed by a zone number.
	/// </summary>
	public const int MAX_COINS_Z1 = 884;
	public const int MAX_COINS_Z2 = 2170;
	public const int MAX_COINS_Z3 = 3830;
	public const int MAX_COINS_Z4 = 5342;
	public const int MAX_COINS_Z5 = 8484;
	public const int MAX_COINS_Z6 = 12488;
	public const int MAX_COINS_Z7 = 18004;
	public const int MAX_COINS_Z8 = 29686;
	public const int MAX_COINS_Z9 = 34144;
	public const int MAX_COINS_Z10 = 43432;
	public const int MAX_COINS_Z11 = 70334;
	
	// These are the In-App Purchase Product ID's. These should never change.
	public const string IAP_AllBoosters = "IAP_AllBoosters";
	/// <summary>
	/// Every product ID here is also a key in IAPDescriptions, and a collection initializer adds
	/// through Dictionary.Add, which throws on a repeated key, so giving two products the same text
	/// would make GameDefs' static initialization throw a TypeInitializationException.
	/// </summary>
	public const string IAP_BoosterHealth = "IAP_BoosterHealth";
	public const string IAP_BoosterDamage = "IAP_BoosterDamage";
	public const string IAP_BoosterPoints = "IAP_BoosterPoints";
	public const string IAP_BoosterArmor = "IAP_BoosterArmor";
	public const string IAP_BoosterRage = "IAP_BoosterRage";
	public const string IAP_BoosterCoins = "IAP_BoosterCoins";
	public const string IAP_ProximityMines = "IAP_ProximityMines";
	public const string IAP_ZombieTraps = "IAP_ZombieTraps";
	public const string IAP_TarPuddles = "IAP_TarPuddles";
	public const string IAP_FireRains = "IAP_FireRains";
	public const string IAP_Nukes = "IAP_Nukes";
	public const string IAP_FlashBangs = "IAP_FlashBangs";
	public const string IAP_TrapPack = "IAP_TrapPack";
	public const string IAP_MobStopperPack = "IAP_MobStopperPack";
	public const string IAP_RekillerRevolution = "IAP_RekillerRevolution";
	public const string IAP_GemPack1 = "IAP_GemPack1";
	public const string IAP_GemPack2 = "IAP_GemPack2";
	public const string IAP_GemPack3 = "IAP_GemPack3";
	public const string IAP_GemPack4 = "IAP_GemPack4";
	public const string IAP_GemPack5 = "IAP_GemPack5";
	public const string IAP_GemPack6 = "IAP_GemPack6";
	/// <summary>
	/// The gem amounts rise from 200 to 15000, and each is passed as the second argument of a
	/// string.Format call in IAPDescriptions.
	/// </summary>
	public const int IAP_GemPack1Amount = 200;
	public const int IAP_GemPack2Amount = 550;
	public const int IAP_GemPack3Amount = 1150;
	public const int IAP_GemPack4Amount = 3000;
	public const int IAP_GemPack5Amount = 6500;
	public const int IAP_GemPack6Amount = 15000;
	public const string IAP_WaveSaver = "IAP_WaveSaver";
	public const string IAP_EliteMelee = "IAP_EliteMelee";
	public const string IAP_EliteHandgun = "IAP_EliteHandgun";
	public const string IAP_EliteCrossbow = "IAP_EliteCrossbow";
	public const string IAP_EliteShotgun = "IAP_EliteShotgun";
	public const string IAP_EliteFlamethrower = "IAP_EliteFlamethrower";
	public const string IAP_EliteRifle = "IAP_EliteRifle";
	public const string IAP_EliteShockRifle = "IAP_EliteShockRifle";
	public const string IAP_EliteGrenadeLauncher = "IAP_EliteGrenadeLauncher";
	public const string IAP_EliteMachineGun = "IAP_EliteMachineGun";
	
	// Player preference data
	public const string DATA_NumRuns = "NumRuns";
	/// <summary>
	/// The stored text, not the member name, is the key, and several differ: DATA_Money holds
	/// "PlayerMoney", DATA_NumFireRain holds "NumFireRains" and DATA_MaxTutorialAwards holds
	/// "TutorialMaxAwards", so searching by member name will not find the key text.
	/// </summary>
	public const string DATA_NumLosses = "NumLosses";
	public const string DATA_MusicVolume = "MusicVolume";
	public const string DATA_EffectsVolume = "EffectsVolume";
	public const string DATA_Money = "PlayerMoney";
	public const string DATA_Score = "PlayerScore";
	public const string DATA_NightHighScore = "NightHighScore";
	public const string DATA_NightHighShield = "NightHighShield";
	public const string DATA_NightPerfectBanner = "NightPerfectBanner";
	public const string DATA_GemBalance = "GemBalance";
	public const string DATA_CurrentZone = "CurrentZone";
	public const string DATA_CurrentWave = "CurrentWave";
	public const string DATA_DefenderRageTimes = "DefenderRageTimes";
	public const string DATA_DefenderBoosters = "DefenderBoosters";
	public const string DATA_DefenderTypes = "DefenderTypes";
	public const string DATA_DefenderLevels = "DefenderLevels";
	public const string DATA_DefenderPositions = "DefenderPositions";
	public const string DATA_DefenderRotations = "DefenderRotations";
	public const string DATA_TrapPositions = "TrapPositions";
	public const string DATA_TrapTypes = "TrapTypes";
	public const string DATA_Z1TutorialFinished = "Z1TutorialFinished";
	public const string DATA_Z2TutorialFinished = "Z2TutorialFinished";
	public const string DATA_NumZombiesBreachedThisZone = "NumZombiesBreachedThisZone";
	public const string DATA_DefendersLostThisZone = "DefendersLostThisZone";
	public const string DATA_ZombiesKilledThisZone = "ZombiesKilledThisZone";
	public const string DATA_DefendersSoldThisZone = "DefendersSoldThisZone";
	public const string DATA_MoneyEarnedThisZone = "MoneyEarnedThisZone";
	public const string DATA_ScoreThisZone = "ScoreThisZone";
	public const string DATA_HasPurchasedSomethingWithGems = "HasPurchasedSomethingWithGems";
	public const string DATA_HasPurchasedSomething = "HasPurchasedSomething";
	public const string DATA_OwnsAllBoosters = "OwnsAllBoosters";
	public const string DATA_OwnsBoosterHealth = "OwnsBoosterHealth";
	public const string DATA_OwnsBoosterDamage = "OwnsBoosterDamage";
	public const string DATA_OwnsBoosterArmor = "OwnsBoosterArmor";
	public const string DATA_OwnsBoosterRage = "OwnsBoosterRage";
	public const string DATA_OwnsBoosterCoins = "OwnsBoosterCoins";
	public const string DATA_OwnsEliteMelee = "OwnsEliteMelee";
	public const string DATA_OwnsEliteHandgun = "OwnsEliteHandgun";
	public const string DATA_OwnsEliteCrossbow = "OwnsEliteCrossbow";
	public const string DATA_OwnsEliteShotgun = "OwnsEliteShotgun";
	public const string DATA_OwnsEliteFlamethrower = "OwnsEliteFlamethrower";
	public const string DATA_OwnsEliteRifle = "OwnsEliteRifle";
	public const string DATA_OwnsEliteShockRifle = "OwnsEliteShockRifle";
	public const string DATA_OwnsEliteGrenadeLauncher = "OwnsEliteGrenadeLauncher";
	public const string DATA_OwnsEliteMachineGun = "OwnsEliteMachineGun";
	public const string DATA_NumProximityMines = "NumProximityMines";
	public const string DATA_NumZombieTraps = "NumZombieTraps";
	public const string DATA_NumTarPuddles = "NumTarPuddles";
	public const string DATA_NumFlashBangs = "NumFlashBangs";
	public const string DATA_NumFireRain = "NumFireRains";
	public const string DATA_NumNukes = "NumNukes";
	public const string DATA_NumWaveSavers = "NumWaveSavers";
	public const string DATA_MaxTutorialAwards = "TutorialMaxAwards";
	public const string DATA_NumGameOvers = "NumGameOvers";
	
	// Leaderboard categories.	
	public const string LB_TotalZombies = "LB_TOTALZOMBIES";
	public const string LB_AllNights = "LB_ALLNIGHTS";
	/// <summary>
	/// Each channel is a 0–255 value divided by 256 as a float, so 229 gives about 0.895 and 12
	/// about 0.047, and the three-argument Color constructor leaves alpha at 1; these fields are
	/// static and not readonly, so any code can replace a color for every reader.
	/// </summary>
	public static Color platShieldColor = new Color(229/256f, 229/256f, 229/256f);
	public static Color goldShieldColor = new Color(214/256f, 177/256f, 12/256f);
	public static Color silverShieldColor = new Color(192/256f, 192/256f, 192/256f);
	public static Color bronzeShieldColor = new Color(218/256f, 112/256f, 0f);
	public const int MAX_TUTORIAL_AWARDS = 3;
	/// <summary>
	/// A static field is not reset when a scene loads, so this value starts at 0 and then carries
	/// over between scenes until some code writes it.
	/// </summary>
	public static int onGreatRoomZone = 0;
	
	/// <summary>
	/// Holds 11 names, with entry i for night i+1 ("LB_DAY1" at index 0), and LB_NIGHT_GOOGLE below
	/// lists 11 entries in the same order, so the two must keep the same length and order; being
	/// static and not readonly, both the field and its elements can be replaced at run time.
	/// </summary>
	public static string[] LB_NIGHT = new string[] {
		"LB_DAY1",
		"LB_DAY2",
		"LB_DAY3",
		"LB_DAY4",
		"LB_DAY5",
		"LB_DAY6",
		"LB_DAY7",
		"LB_DAY8",
		"LB_DAY9",
		"LB_DAY10",
		"LB_DAY11"
	};
	
	/// <summary>
	/// Parallel to LB_NIGHT, so the same index picks the same night in both arrays.
	/// </summary>
	public static string[] LB_NIGHT_GOOGLE = new string[] {
		"GOOGLE_LEADERBOARD_ID_DAY1",
		"GOOGLE_LEADERBOARD_ID_DAY2",
		"GOOGLE_LEADERBOARD_ID_DAY3",
		"GOOGLE_LEADERBOARD_ID_DAY4",
		"GOOGLE_LEADERBOARD_ID_DAY5",
		"GOOGLE_LEADERBOARD_ID_DAY6",
		"GOOGLE_LEADERBOARD_ID_DAY7",
		"GOOGLE_LEADERBOARD_ID_DAY8",
		"GOOGLE_LEADERBOARD_ID_DAY9",
		"GOOGLE_LEADERBOARD_ID_DAY10",
		"GOOGLE_LEADERBOARD_ID_DAY11"
	};
	
	/// <summary>
	/// Maps each purchase product ID to the text key shown for it; readonly only stops the field
	/// from being reassigned, and the Dictionary itself can still be changed, while indexing with
	/// an ID it lacks throws KeyNotFoundException and TryGetValue returns false instead.
	/// </summary>
	public static readonly Dictionary<string,string> IAPDescriptions = new Dictionary<string,string>() {
		{ GameDefs.IAP_AllBoosters, "GAMEMODE_7_STORE_ALL_BOOSTERS" },
		{ GameDefs.IAP_BoosterHealth, "GAMEMODE_7_STORE_DEFENDER_HEALTH_BOOST" },
		{ GameDefs.IAP_BoosterDamage, "GAMEMODE_7_STORE_DEFENDER_DAMAGE_BOOST" },
		{ GameDefs.IAP_BoosterPoints, "GAMEMODE_7_STORE_DEFENDER_SCORING_BOOST" },
		{ GameDefs.IAP_BoosterArmor, "GAMEMODE_7_STORE_DEFENDER_ARMOR_BOOST" },
		{ GameDefs.IAP_BoosterRage, "GAMEMODE_7_STORE_DEFENDER_RAGE_BOOST" },
		{ GameDefs.IAP_BoosterCoins, "GAMEMODE_7_STORE_DEFENDER_COINS_BOOST" },
		{ GameDefs.IAP_ProximityMines, "GAMEMODE_7_STORE_MINES" },
		{ GameDefs.IAP_FlashBangs, "GAMEMODE_7_STORE_FLASHBANGS" },
		{ GameDefs.IAP_FireRains, "GAMEMODE_7_STORE_FIRE_RAINS" },
		{ GameDefs.IAP_Nukes, "GAMEMODE_7_STORE_NUKES" },
		{ GameDefs.IAP_ZombieTraps, "GAMEMODE_7_STORE_ZOMBIE_TRAPS" },
		{ GameDefs.IAP_TarPuddles, "GAMEMODE_7_STORE_TAR_PUDDLES" },
		{ GameDefs.IAP_TrapPack, "GAMEMODE_7_STORE_TRAP_PACK" },
		{ GameDefs.IAP_MobStopperPack, "GAMEMODE_7_STORE_MOBSTOPPER_PACK" },
		{ GameDefs.IAP_RekillerRevolution, "GAMEMODE_7_STORE_REKILLER_REVOLUTION" },
		{ GameDefs.IAP_GemPack1, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack1Amount) },
		{ GameDefs.IAP_GemPack2, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack2Amount) },
		{ GameDefs.IAP_GemPack3, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack3Amount) },
		{ GameDefs.IAP_GemPack4, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack4Amount) },
		{ GameDefs.IAP_GemPack5, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack5Amount) },
		{ GameDefs.IAP_GemPack6, string.Format("GAMEMODE_7_STORE_GEM_PACK", GameDefs.IAP_GemPack6Amount) },
		{ GameDefs.IAP_WaveSaver, "GAMEMODE_7_WAVE_SAVER_EXPLANATION" },
		{ GameDefs.IAP_EliteMelee, "GAMEMODE_7_STORE_ELITE_MELEE" },
		{ GameDefs.IAP_EliteHandgun, "GAMEMODE_7_STORE_ELITE_HANDGUN" },
		{ GameDefs.IAP_EliteCrossbow, "GAMEMODE_7_STORE_ELITE_CROSSBOW" },
		{ GameDefs.IAP_EliteShotgun, "GAMEMODE_7_STORE_ELITE_SHOTGUN" },
		{ GameDefs.IAP_EliteFlamethrower, "GAMEMODE_7_STORE_ELITE_FLAMETHROWER" },
		{ GameDefs.IAP_EliteRifle, "GAMEMODE_7_STORE_ELITE_RIFLE" },
		{ GameDefs.IAP_EliteShockRifle, "GAMEMODE_7_STORE_ELITE_SHOCKRIFLE" },
		{ GameDefs.IAP_EliteGrenadeLauncher, "GAMEMODE_7_STORE_ELITE_GRENADELAUNCHER" },
		{ GameDefs.IAP_EliteMachineGun, "GAMEMODE_7_STORE_ELITE_MACHINEGUN" }};

	// Text colors for the weapon descriptions
	public static Color weaponTextColor = new Color(0.45f, 0.62f, 0.43f);
	/// <summary>
	/// These two text colors are given directly as 0–1 floats, unlike the shield colors above,
	/// which divide byte-sized values by 256.
	/// </summary>
	public static Color rekillerTextColor = new Color(0.66f, 0.28f, 0.22f);
	
	// This is a descriptive structure. The waveAwards structure relies on the zone numbering being sequential
	// from 1 to 11, however, it may not be critical.
	public static readonly ZoneDef[] zoneDefs = {
		new ZoneDef("0",ZoneType.FREE_PLAY,7),
		new ZoneDef("1",ZoneType.TUTORIAL,6),
		new ZoneDef("2",ZoneType.TUTORIAL,8),
		new ZoneDef("3",ZoneType.ZOMBIES,10),
		new ZoneDef("4",ZoneType.ZOMBIES,10),
		new ZoneDef("5",ZoneType.ZOMBIES,10),
		new ZoneDef("6",ZoneType.ZOMBS_BOSS,10),
		new ZoneDef("7",ZoneType.ZOMBIES,10),
		new ZoneDef("8",ZoneType.ZOMBIES,10),
		new ZoneDef("9",ZoneType.ZOMBIES,10),
		new ZoneDef("10",ZoneType.ZOMBS_BOSS,10),
		new ZoneDef("11",ZoneType.BUG_BOSS,5)
	};
	/// <summary>
	/// Holds 11 entries while zoneDefs holds 12; each gives whether awards show, a points value and
	/// its award screens. Every WaveAward string is built here once, so the "n0" coin text takes
	/// the culture current at that moment. Example: index 3 shows awards worth 50 points, with 77
	/// coins at wave 1, 456 at wave 5 and 1,000 at wave 12.
	/// </summary>
	public static readonly ZoneAwards[] zoneAwards = {
		new ZoneAwards(false,8,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,14,0,1)
		}),
		new ZoneAwards(false,10,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,1,1),
			new WaveAward(WaveAwardType.AWARD_COINS,190,0,2)
		}),
		new ZoneAwards(false,20,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,1,1),
			new WaveAward(WaveAwardType.AWARD_COINS,250,0,2)
		}),
		new ZoneAwards(true,50,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,77,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,456,0,5),
			new WaveAward(WaveAwardType.AWARD_COINS,1000,0,12)
		}),
		new ZoneAwards(true,60,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,105,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,588,0,5),
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,2,6),
			new WaveAward(WaveAwardType.AWARD_COINS,1400,0,12)
		}),
		new ZoneAwards(true,70,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,139,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,788,0,5),
			new WaveAward(WaveAwardType.AWARD_COINS,2000,0,12)
		}),
		new ZoneAwards(true,90,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,3,2),
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,4,6),
			new WaveAward(WaveAwardType.AWARD_COINS,2500,0,12)
		}),
		new ZoneAwards(true,110,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,202,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,1100,0,5),
			new WaveAward(WaveAwardType.AWARD_COINS,3000,0,12)
		}),
		new ZoneAwards(true,210,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,215,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,1293,0,5),
			new WaveAward(WaveAwardType.AWARD_COINS,3600,0,12)
		}),
		new ZoneAwards(true,310,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,2,2),
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,2,5),
			new WaveAward(WaveAwardType.AWARD_GEM_OR_COINS,0,3,9)
		}),
		new ZoneAwards(true,411,new WaveAward[]{
			new WaveAward(WaveAwardType.AWARD_COINS,294,0,1),
			new WaveAward(WaveAwardType.AWARD_COINS,1760,0,5),
			new WaveAward(WaveAwardType.AWARD_COINS,5000,0,12)
		})
	};
	
	/// <summary>
	/// Public static and not const, so any code can change it and every reader sees the change; 10
	/// lies inside tipDefs' range, whose entries are built with indexes 0 through 19, each equal to
	/// the entry's position.
	/// </summary>
	public static int TIP_START_INDEX = 10;
	// This is the order of tips appearing in GameEnd. The indexes must match the index
	// of associated message. Descr1 and Descr2 are the tip descriptions, thumb is the mini icon.
	public static readonly TipDef[] tipDefs = new TipDef[] {
		new TipDef("Descr1_KeepPressing", "Descr2_AutomaticTarget", "void_f_02", 0),
		new TipDef("Descr1_MoneyDoublesWhenYou", "Descr2_PressBouncedBack", "buffer_f_01", 1),
		new TipDef("Descr1_BuildingUpYour", "Descr2_YourZombieCanKill", "Researchers_B_f_01", 2),
		new TipDef("Descr1_TheSubZeroHandgun", "Descr2_TheSubZeroHandgunSlows", "hardware_f_04", 3),
		new TipDef("Descr1_TheRocketLauncher", "Descr2_TheRocketLauncherDoes", "colonel_f_01", 4),
		new TipDef("Descr1_SomeZombiesAreShort", "Descr2_TryBuildingGridDefenders", "snow_f_05", 5),
		new TipDef("Descr1_TheShockRifleDoesLine", "Descr2_TheShockRifleElectrocutesAll", "quarry_f_01", 6),
		new TipDef("Descr1_RageCoinsThatGo", "Descr2_CollectRageCoinsIncrease", "springs_f_01", 7),
		new TipDef("Descr1_FiringTheProximityMines", "Descr2_FiringTheProximityMinesInstantly", "screens_f_03", 8),
		new TipDef("Descr1_ConstructionUpgradesAre", "Descr2_LevelTwoConstructionUpgrades", "defenderettes_f_03", 9),
		new TipDef("Descr1_HomeMade_TurretsHave", "Descr2_HomeMadeTurretsAreNot", "defenderettes_f_03", 10),
		new TipDef("Descr1_TheStickyMolassesGive", "Descr2_TheStickyMolassesTarPuddle", "biohazard_f_06", 11),
		new TipDef("Descr1_ZombieTrapsAreVery", "Descr2_ZombieTrapsAreVeryBriefly", "colony_f_02", 12),
		new TipDef("Descr1_StarterDefenderWithNoUpgrades", "Descr2_YouMayAlsoFindAGeminBooster", "farming_f_04", 13),
		new TipDef("Descr1_StarterDefendersAreGoodAtStopping", "Descr2_YourShieldIsComposedOfMultipleSegments", "ranch_f_01", 14),
		new TipDef("Descr1_ChangingTurretTrainingFrom", "Descr2_IncreaseYourHomeMadeTurrets", "Researchers_B_f_01", 15),
		new TipDef("Descr1_TheFlashbangZombiesFleeThem", "Descr2_FlashbangsTheyAreNotBlack", "lab_f_01", 16),
		new TipDef("Descr1_TheTeslaCoil", "Descr2_TheTeslaCoilTurretCertainly", "cabin_f_02", 17),
		new TipDef("Descr1_SolarArrays", "Descr2_SolarArrays", "desert_f_02", 18),
		new TipDef("Descr1_WaveSaver", "Descr2_WaveSaver", "icons_fank_vfx", 19)};

	// Note that this doesn't really depend on the zoneDefs for any other reason than to associate
	// waves with zone types.
	public static readonly ZoneInfo[] zones = new ZoneInfo[] {
		new ZoneInfo("Tutorial", 5, 
			new int[]                          { 1,	  3,    3,    3,    5,    6 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS, ResourcePool.GIANT,ResourcePool.ZOMBS,ResourcePool.ZOMBS, ResourcePool.ALL },
			new float[]	{ 0.5f, 1.0f, 1.3f, 0.75f, 0.85f, 1f },	
			30 * 60, 30 * 60 ),
		new ZoneInfo("Tutorial", 7, 
			new int[]                          { 1,      3,   3,    5,    5,   5,    7,    6 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.TRUCKER,ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ALL,  ResourcePool.ALL, ResourcePool.ALL },
			new float[]	{ 0.5f, 1.0f, 1.3f, 1.3f, 1.4f, 1.5f, 1.8f, 2f },	
			15 * 60, 40 * 60 ),
		// Real zones
		new ZoneInfo("ZONE_8", 10, 
			new int[]                        { 1,      4,    4,    5,    5,    6,    6,    8,    8,    20 },	
			new ResourcePool[]				 { ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												ResourcePool.STARTER_NORMAL,ResourcePool.TOP_NORMAL,
												ResourcePool.TOP_NORMAL,ResourcePool.TOP_NORMAL,
											    ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL },
			new float[] { 0.5f, 1.0f, 1.1f, 1.3f, 1.3f, 1.3f, 1.5f, 1.7f, 1.9f, 2f },		
			15 * 60,0 ),
		new ZoneInfo("ZONE_9", 10, 
			new int[]                          { 1,      4,    4,    8,    8,   8,    8,   10,   20,   20 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
					                             ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
												ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.5f, 1.0f, 1.15f, 1.3f, 1.38f, 1.45f, 1.52f, 1.6f, 1.7f, 1.8f },		
			15 * 60,0 ),
		new ZoneInfo("ZONE_10", 10, 
			new int[]                        { 1,      4,    4,    8,    8,    8,    8,    9,   10,   20 },	
			new ResourcePool[]				 { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
					                           ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
					                           ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[]	{ 0.5f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_11", 10, 
			new int[]                          { 1,      4,    4,    8,    8,   10,   10,      10,   10,   10 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.5f, 0.9f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_BOSS_1", 10, 
			new int[]                          { 1,      4,    4,    8,    8,   12,   12,      14,   16,   24 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.75f, 0.9f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.8f, 1.9f, 2f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_13", 10, 
			new int[]                          { 1,      4,    4,   8,    8,    8,    8,   10,   20,   20 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.5f, 1.0f, 1.15f, 1.2f, 1.3f, 1.45f, 1.52f, 1.6f, 1.7f, 1.8f },		
			15 * 60, 0 ),
		new ZoneInfo("ZONE_14", 10, 
			new int[]                          { 1,      4,    4,    8,    8,    8,    8,    9,   10,   20 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
					                             ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.5f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.8f, 1.9f, 2f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_15", 10, 
			new int[]                          { 1,      4,    4,    8,    8,    8,    8,     11,   12,   20 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
					                             ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
					                            ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.5f, 1.0f, 1.3f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 1.9f, 1.9f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_16", 10, 
			new int[]                          { 1,      4,    4,    8,    8,   12,   12,      14,   16,   20 },	
			new ResourcePool[]				   { ResourcePool.ZOMBS,ResourcePool.ZOMBS,ResourcePool.ZOMBS,
												 ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, 
					                             ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL, ResourcePool.ALL},
			new float[] { 0.75f, 0.9f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.8f, 1.9f, 2f },		
			20 * 60,0 ),
		new ZoneInfo("ZONE_BOSS_2", 5, 
			new int[]                          { 10,    12,    12,    16,    28	 },	
			new ResourcePool[]				   { ResourcePool.LAST_CHANCE,ResourcePool.BUGS,ResourcePool.BUGS,ResourcePool.BUGS,ResourcePool.ALL },
			new float[] { 2f,2f,2f,2f,2f },		
			0,0 )
	};

	/// <summary>
	/// Members take the implicit values 0 to 6 in declaration order, and Off is 0, the value of any
	/// unset BoosterType field; reordering or inserting members renumbers the existing ones.
	/// </summary>
	public enum BoosterType
	{
		Off,
		Armor,
		Health,
		Rage,
		Money,
		Points,
		Damage
	}

	/// <summary>
	/// Values run 0 to 4 in declaration order; the pools in ZoneInfo.poolTypes draw only
	/// MaleGeneric and FemaleGeneric.
	/// </summary>
	public enum ZombieType
	{
		MaleGeneric,
		FemaleGeneric,
		Unicycle,
		Unicycle2,
		Unicycle3
	}

	/// <summary>
	/// Each of the eight members is a key in ZoneInfo.poolTypes, which the ZoneInfo constructor
	/// indexes directly; a member added here without an entry there makes that lookup throw
	/// KeyNotFoundException as soon as a zone uses the new pool.
	/// </summary>
	public enum ResourcePool
	{
		ZOMBS,
		GIANT,
		TRUCKER,
		STARTER_NORMAL,
		TOP_NORMAL,
		ALL,
		LAST_CHANCE,
		BUGS
	}

	/// <summary>
	/// WaveAward maps AWARD_COINS to screen type 1 and any other value to type 2, so a third member
	/// would get the gem-or-coins screen and text.
	/// </summary>
	public enum WaveAwardType
	{
		AWARD_COINS,
		AWARD_GEM_OR_COINS
	}

	/// <summary>
	/// ZoneDef turns these names into its zoneDesc text with each underscore replaced by a space,
	/// so ZOMBS_BOSS reads "ZOMBS BOSS" and renaming a member changes the text shown.
	/// </summary>
	public enum ZoneType
	{
		FREE_PLAY,
		TUTORIAL,
		ZOMBIES,
		ZOMBS_BOSS,
		BUG_BOSS
	}

	/// <summary>
	/// One night's settings: every field comes from the constructor's arguments or from the
	/// nightValues row its id selects, except the zoom distances, which start at 60 and 30 in every
	/// instance.
	/// </summary>
	public class ZoneDef
	{
		// Per-night values the constructor does not carry:
		// start money, breaches the house can take, seconds before the first wave, bravery bonus for calling it early.
		static readonly int[,] nightValues = {
			{ 300, 10, 30, 100 }, { 300, 10, 30, 100 }, { 400, 10, 30, 200 }, { 500, 10, 30, 300 },
			{ 600, 10, 30, 400 }, { 700, 10, 30, 500 }, { 800, 10, 30, 600 }, { 900, 10, 30, 700 },
			{ 1000, 10, 30, 800 }, { 1100, 10, 30, 900 }, { 1200, 10, 30, 1000 }, { 1300, 10, 30, 1100 } };

		public string zoneName;
		public string zoneDesc;
		public ZoneType type;
		public int maxDefenders;
		public int startMoney;
		public int zoneHealth;
		public int navMeshLayerMask;
		public int floorLayerMask;
		public float startDelay;
		public int braveryBonus;
		public float zoomOutDistance = 60f;
		public float zoomInDistance = 30f;

		/// <summary>
		/// The id must parse as an integer from 0 to 11, the rows of nightValues. int.Parse throws
		/// FormatException on other text and a number outside that range throws
		/// IndexOutOfRangeException; because zoneDefs builds these in a static initializer, either
		/// one surfaces as a TypeInitializationException when GameDefs' static fields are first
		/// touched.
		/// </summary>
		public ZoneDef(string id, ZoneType type, int maxDefenders)
		{
			int zone = int.Parse(id);
			zoneName = id;
			zoneDesc = type.ToString().Replace('_', ' ');
			this.type = type;
			this.maxDefenders = maxDefenders;
			// Example for id "3": row 3 gives startMoney 500, zoneHealth 10, startDelay 30 (an int
			// widened to float) and braveryBonus 300.
			startMoney = nightValues[zone, 0];
			zoneHealth = nightValues[zone, 1];
			startDelay = nightValues[zone, 2];
			braveryBonus = nightValues[zone, 3];
			// Night n opens navmesh layer n and floor layer 15 + n (the floor layer tells a zombie's zone).
			navMeshLayerMask = 1 << zone;
			// Each mask has a single bit: for zone 11 the nav mask is 1 << 11 = 2048 and the floor
			// mask 1 << 26 = 67108864; ids above 16 would push the floor bit past Unity's 32
			// layers.
			floorLayerMask = 1 << (15 + zone);
		}
	}

	/// <summary>
	/// Plain holder of display fields with no defaults, so any string a subclass leaves unset stays
	/// null and type stays 0.
	/// </summary>
	public class AwardScreen
	{
		public int type;
		public string name;
		public string description;
		public string spriteName;
		public string spriteName2;
		public string price;
		public string stats;
	}

	// An award screen of a night: type 1 shows coins, type 2 a gem or coins.
	public class WaveAward : AwardScreen
	{
		/// <summary>
		/// Each branch uses only one amount: the coins branch ignores gems and the gem branch
		/// ignores coins. "n0" formats with the current culture's digit grouping and no decimals,
		/// so 1400 gives "1,400" under an English culture, while the gem count uses plain ToString.
		/// The wave number is inserted unformatted, as in "Wave 12 Award" and stats "Wave 12".
		/// </summary>
		public WaveAward(WaveAwardType awardType, int coins, int gems, int wave)
		{
			type = awardType == WaveAwardType.AWARD_COINS ? 1 : 2;
			name = "Wave " + wave + " Award";
			if (awardType == WaveAwardType.AWARD_COINS)
			{
				description = "You earned " + coins.ToString("n0") + " coins!";
				spriteName = "Coins";
				price = coins.ToString("n0");
			}
			else
			{
				description = "You earned " + gems + " gems or coins!";
				spriteName = "Gem";
				// spriteName2 is set only in this branch, so a coins award keeps it null.
				spriteName2 = "Coins";
				price = gems.ToString();
			}
			stats = "Wave " + wave;
		}
	}

	public class ZoneAwards
	{
		public bool showAwards;
		public int points;
		public WaveAward[] awards;

		/// <summary>
		/// Stores the caller's array itself, not a copy, so later changes to that array show
		/// through awards.
		/// </summary>
		public ZoneAwards(bool showAwards, int points, WaveAward[] awards)
		{
			this.showAwards = showAwards;
			this.points = points;
			this.awards = awards;
		}
	}

	public class TipDef
	{
		public string tip;
		public string spriteName;
		public int storeItemIndex;

		/// <summary>
		/// Joins the two keys with a single space into tip, so reading them apart again means
		/// splitting on the first space; none of the keys in tipDefs contains a space.
		/// storeItemIndex keeps the index exactly as passed.
		/// </summary>
		public TipDef(string descr1Key, string descr2Key, string thumbSprite, int index)
		{
			tip = descr1Key + " " + descr2Key;
			spriteName = thumbSprite;
			storeItemIndex = index;
		}
	}

	/// <summary>
	/// ZoneInfo fills spawner, entrance, type, count and interval; in every SpawnInfo it makes,
	/// delay stays 0, randomize false and both tag fields null.
	/// </summary>
	public class SpawnInfo
	{
		public string spawner;
		public string entrance;
		public ZombieType type;
		public float interval;
		public int count;
		public float delay;
		public bool randomize;
		public string waitForSpawnerTag;
		public string spawnerTag;
	}

	/// <summary>
	/// Every WaveInfo built by ZoneInfo holds an array of exactly one SpawnInfo.
	/// </summary>
	public class WaveInfo
	{
		public SpawnInfo[] spawners;
	}

	public class ZoneInfo
	{
		public string name;
		public WaveInfo[] waves;

		// The zombie types each pool draws from: the two walking zombies.
		static readonly Dictionary<ResourcePool, ZombieType[]> poolTypes = new Dictionary<ResourcePool, ZombieType[]>() {
			{ ResourcePool.ZOMBS, new ZombieType[] { ZombieType.MaleGeneric, ZombieType.FemaleGeneric } },
			{ ResourcePool.GIANT, new ZombieType[] { ZombieType.MaleGeneric } },
			{ ResourcePool.TRUCKER, new ZombieType[] { ZombieType.MaleGeneric } },
			{ ResourcePool.STARTER_NORMAL, new ZombieType[] { ZombieType.MaleGeneric } },
			{ ResourcePool.TOP_NORMAL, new ZombieType[] { ZombieType.FemaleGeneric } },
			{ ResourcePool.ALL, new ZombieType[] { ZombieType.MaleGeneric, ZombieType.FemaleGeneric } },
			{ ResourcePool.LAST_CHANCE, new ZombieType[] { ZombieType.MaleGeneric, ZombieType.FemaleGeneric } },
			{ ResourcePool.BUGS, new ZombieType[] { ZombieType.FemaleGeneric } }};

		// One wave for each index of the per-wave arrays: that many zombies of a type drawn from the wave's pool, from the
		// spawner "Front" to the entrance "Entry1", one every 3 s divided by the scale.
		public ZoneInfo(string name, int numWaves, int[] counts, ResourcePool[] pools, float[] scales, int time1, int time2)
		{
			this.name = name;
			// The wave count comes from counts.Length; pools and scales are read with the same
			// index w, so each must be at least as long as counts or the loop throws
			// IndexOutOfRangeException.
			waves = new WaveInfo[counts.Length];
			for (int w = 0; w < counts.Length; w++)
			{
				// The dictionary indexer throws KeyNotFoundException for a pool that has no entry
				// in poolTypes.
				ZombieType[] types = poolTypes[pools[w]];
				SpawnInfo spawn = new SpawnInfo();
				spawn.spawner = "Front";
				spawn.entrance = "Entry1";
				// The type is chosen per wave, not per zombie, so a whole wave is one type: a
				// two-type pool gives MaleGeneric on even wave indexes and FemaleGeneric on odd
				// ones, and a one-type pool always gives its single type. In ZONE_BOSS_2, wave 0
				// (LAST_CHANCE) and wave 4 (ALL) both come out MaleGeneric.
				spawn.type = types[w % types.Length];
				spawn.count = counts[w];
				// Float division: a scale of 0.5 gives 6 s between spawns, 1.5 gives 2 s and 2
				// gives 1.5 s, while a scale of 0 would yield positive infinity rather than throw.
				spawn.interval = 3f / scales[w];
				// Each wave gets a fresh WaveInfo and SpawnInfo, so changing one wave's spawn
				// settings never affects another wave.
				waves[w] = new WaveInfo();
				waves[w].spawners = new SpawnInfo[] { spawn };
			}
		}
	}
}
