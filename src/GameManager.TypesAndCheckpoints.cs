/*
 * Saves and restores mid-game progress in PlayerPrefsX, and declares the enums, delegates and
 * small serializable types the partial GameManager class uses. saveCheckpoint writes zone, wave,
 * money and per-zone counters, plus parallel arrays describing every live defender, then calls
 * updateTrapSaves to do the same for traps. loadCheckpoint reads those keys back in the same index
 * order and respawns defenders and traps from the "Pool_Standard" pool by prefab name. During a
 * replay, nothing is written, and loadCheckpoint takes its zone and money from AppManager and
 * config keys instead of the saved keys.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour {

	public enum Checkpoint {
		WAVE,
		ZONE
	}

	public enum ZoneState {
		MoveOut,
		MoveOver,
		MoveIn,
		MoveToSpawner,
		MoveToEntrance,
		Finished
	}
	public enum MapState {
		MoveOut,
		Playing ,
		MoveIn,
		Inactive
	}
	public enum OpeningCinemaState {
		FadeOut,
		HouseClose,
		HouseFar,
		Zombies1,
		Zombies2,
		Zombies3,
		ZombiesAtDoor,
		Detonation,
		Finished
	}

	public enum EntranceState {
		FadeOut,
		SetupCinema,
		PlayCinema,
		Finished
	}
	public enum AwardState {
		ZoneComplete,
		ZoneAwards,
		ZoneContinue,
		ZoneGemBonus,
		Finished
	}
	
	public enum BonusIntroState {
		Finished
	}
	
	public enum BonusOutroState {
		Finished
	}
	
	public enum GameCommandEnum {
		StartGame,
		ExitGame,
		RestartGame,
		EnterMainMenu,
		EnterOptionsMenu,
		EnterPauseMenu,
		ResumeGame,
		Store,
		UpgradeDefender,
		RelieveDefender,
		DefenderHelp,
		EnterAwardScreen,
		NextAwardScreen,
		EnterNextZone,
		ToggleBoosterRing,
		ConfirmRestart,
		ConfirmExit,
		CancelConfirm,
		ExitGameNoConfirm,
		RestartGameNoConfirm,
		DoWaveSave,
		SkipWaveSave,
		CloseStore,
		OKPressed,
		RestorePurchases,
		SkipTutorial,
		ConfirmSkipTutorial,
		CancelSkipTutorial,
		ToggleSpeed,
		SkipCinema,
		RestartReplay,
		CallWave,
		OpenScoreTable,
		CloseScoreTable,
		OpenStoreFromTip,
		FacebookPostScore,
		TwitterPostScore,
		GetFreeGems,
		GemTransaction,
		EnterGemBonusScreen,
		SwitchToGemsPanel,
		SwitchToElitesPanel,
		SwitchToBoostersPanel,
		SwitchToItemsPanel
	}

	public delegate void OnDefenderRelievedDelegate();
	public delegate void OnDefenderSelectedDelegate(SimpleDefender defender);
	public delegate void OnDefenderUpgradedDelegate(SimpleDefender defender);
	public delegate void OnEntranceRevealedDelegate();
	public delegate void OnPlaceModeStartedDelegate();
	public delegate void OnPlaceModeStoppedDelegate();
	public delegate void OnStateEnterDelegate(State state);
	public delegate void OnStateExitDelegate(State state);
	public delegate void OnWaveWonDelegate();

	public enum State {
		Idle,
		MainMenu,	// Having chosen to go to main menu from pause menu
		OptionsMenu,
		PauseMenu, // Having chosen to go to pause menu from playing zone
		AwardMenu, // Having chosen to go to award screen
		ReplayMenu,

		StartGame, // Having chosen to start a game
		PlayingZone,
		RevealingZone,
		ZoneWon,
		RevealingEntrance,
		StartBonus,
		EndBonus,

		IntroCinema,

		MiniMap,

		GameOver,
		RestartGame,
		WaveSaver,
		WaveSaverEffect,
		SkipCinema,
		GameWon
	};

	/// <summary>
	/// Marks a wave that is a bonus round. loadCheckpoint compares both numbers after subtracting
	/// one, so they are stored 1-based against the 0-based zoneNum and waveNum.
	/// </summary>
	[System.Serializable]
	public class BonusRound {
		public int zoneNum;
		public int waveNum;
	}

	[System.Serializable]
	public class OcclusionList {
		public Renderer[] renderers;
	}
	/// <summary>
	/// Holds the text, sprite, sound and delay for one toast message.
	/// </summary>
	private class ToastMessage {
		public string message;
		public string spriteName;
		public string soundName;
		public float delay;
	}

	/// <summary>
	/// Persists the current zone. With freshStart, it resets the wave, money and zone counters and
	/// drops the defender and trap lists; otherwise it snapshots live values. Nothing is written in
	/// a replay. It ends with PlayerPrefsX.Save so every key is committed together.
	/// </summary>
	void saveCheckpoint(bool freshStart=false) {
		if(AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
			// Don't save progress during a replay
			return;
		}
		PlayerPrefsX.SetInt("CurrentZone",zoneNum);
		if(freshStart)  {
			// The zone index is bounds-checked before reading zoneDefs. Past the last zone,
			// PlayerMoney keeps its previous value.
			if(zoneNum < GameDefs.zoneDefs.Length) {
				// A "Config_StartMoney_Z" key holds the zone's starting money, numbered 1-based
				// (zoneNum 0 reads Z1). When that key is absent, the zone definition's startMoney
				// is used.
				PlayerPrefsX.SetInt("PlayerMoney", PlayerPrefsX.GetInt("Config_StartMoney_Z"+(zoneNum+1).ToString(),
					GameDefs.zoneDefs[zoneNum].startMoney));
			}
			PlayerPrefsX.SetInt("CurrentWave",0);
			PlayerPrefsX.SetInt("NumZombiesBreachedThisZone", 0);
			PlayerPrefsX.SetInt("DefendersLostThisZone", 0);
			PlayerPrefsX.SetInt("ZombiesKilledThisZone", 0);
			PlayerPrefsX.SetInt("DefendersSoldThisZone", 0);
			PlayerPrefsX.SetInt("MoneyEarnedThisZone", 0);
			PlayerPrefsX.SetInt("ScoreThisZone", 0);
		} else {
			PlayerPrefsX.SetInt("PlayerMoney",currentMoney);
			PlayerPrefsX.SetInt("CurrentWave",waveNum);
			PlayerPrefsX.SetInt("NumZombiesBreachedThisZone", numZombiesBreachedThisZone);
			PlayerPrefsX.SetInt("DefendersLostThisZone", defendersLostThisZone);
			PlayerPrefsX.SetInt("ZombiesKilledThisZone", zombiesKilledThisZone);
			PlayerPrefsX.SetInt("DefendersSoldThisZone", defendersSoldThisZone);
			PlayerPrefsX.SetInt("MoneyEarnedThisZone", moneyEarnedThisZone);
			PlayerPrefsX.SetInt("ScoreThisZone", scoreThisZone);
		}

		// The six arrays are parallel: index i in each describes the same defender, and
		// loadCheckpoint relies on that shared index when rebuilding.
		if(currentDefenders.Count > 0 && freshStart==false) {
			Vector3[] dpos = new Vector3[currentDefenders.Count];
			Quaternion[] drot = new Quaternion[currentDefenders.Count];
			int[] dlevel = new int[currentDefenders.Count];
			string[] dname = new string[currentDefenders.Count];
			float[] drageTime = new float[currentDefenders.Count];
			int[] dbooster = new int[currentDefenders.Count];
			for(int i=0;i<currentDefenders.Count;i++) {
				dpos[i] = currentDefenders[i].transform.position;
				drot[i] = currentDefenders[i].transform.rotation;
				dlevel[i] = currentDefenders[i].level;
				// Pool instances carry a "(Clone)" suffix. Stripping it, so that "Tower(Clone)"
				// becomes "Tower", leaves the key that loadCheckpoint looks up in the pool's
				// prefab table.
				dname[i] = currentDefenders[i].name.Split(new string[] {"(Clone)"},StringSplitOptions.None)[0];
				drageTime[i] = currentDefenders[i].rageChargeAmount;
				// The booster enum is stored as its int and cast back to GameDefs.BoosterType on
				// load.
				dbooster[i] = (int)currentDefenders[i].boosterType;
			}
			PlayerPrefsX.SetVector3Array("DefenderPositions",dpos);
			PlayerPrefsX.SetQuaternionArray("DefenderRotations",drot);
			PlayerPrefsX.SetIntArray("DefenderLevels", dlevel);
			PlayerPrefsX.SetStringArray("DefenderTypes",dname);
			PlayerPrefsX.SetFloatArray("DefenderRageTimes",drageTime);
			PlayerPrefsX.SetIntArray("DefenderBoosters",dbooster);
		} else {
			// Deleting the keys makes loadCheckpoint's HasKey("DefenderTypes") test fail, so no
			// defenders are restored after a fresh start or when none exist.
			PlayerPrefsX.DeleteKey("DefenderTypes");
			PlayerPrefsX.DeleteKey("DefenderPositions");
			PlayerPrefsX.DeleteKey("DefenderRotations");
			PlayerPrefsX.DeleteKey("DefenderLevels");
			PlayerPrefsX.DeleteKey("DefenderRageTimes");
			PlayerPrefsX.DeleteKey("DefenderBoosters");
		}

		updateTrapSaves(freshStart);

		PlayerPrefsX.Save();
	}
	/// <summary>
	/// Returns each untriggered trap to the player's inventory and rewrites the trap save so the
	/// returned traps are not restored again.
	/// </summary>
	void pickupUnusedTraps() {
		// Pickup unused traps if player restarted mid-wave

		List<SimpleTrap> toPickup = new List<SimpleTrap>();

		// Untriggered traps are collected in a first pass so currentTraps is no longer being
		// enumerated while relieve runs on them.
		foreach(SimpleTrap ts in currentTraps) {
			if(ts.triggered == false)
				toPickup.Add(ts);
		}
		foreach(SimpleTrap ts in toPickup) {
			ts.relieve();
			// Increment this trap
			int count = PlayerPrefsX.GetInt(ts.ES2ID);
			count++;
			PlayerPrefsX.SetInt(ts.ES2ID,count);
		}
		toPickup.Clear();

		updateTrapSaves(false);

		PlayerPrefsX.Save();
	}

	/// <summary>
	/// Writes trap positions and prefab names as two parallel arrays, or deletes both keys when
	/// there are no traps or on a fresh start. It is called from saveCheckpoint and
	/// pickupUnusedTraps, and does nothing during a replay.
	/// </summary>
	void updateTrapSaves(bool freshStart) {
		if(AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
			return; // DOn't save replays
		}
		
		
		if(currentTraps.Count > 0 && freshStart==false) {
			Vector3[] tpos = new Vector3[currentTraps.Count];
			string[] tname = new string[currentTraps.Count];
			for(int i=0;i<currentTraps.Count;i++) {
				tpos[i] = currentTraps[i].transform.position;
				tname[i] = currentTraps[i].name.Split(new string[] {"(Clone)"},StringSplitOptions.None)[0];
			}
			PlayerPrefsX.SetVector3Array("TrapPositions",tpos);
			PlayerPrefsX.SetStringArray("TrapTypes",tname);
		} else {
			PlayerPrefsX.DeleteKey("TrapPositions");
			PlayerPrefsX.DeleteKey("TrapTypes");
		}
	}
	/// <summary>
	/// Restores state written by saveCheckpoint. The defender and trap objects are spawned and
	/// added to currentDefenders and currentTraps, so those lists are expected to hold no stale
	/// entries beforehand.
	/// </summary>
	void loadCheckpoint() {
		if(AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
			waveNum = 0;
			// A replay starts at wave 0 of the zone chosen in AppManager with fresh counters, and
			// restores no defenders or traps.
			zoneNum = AppManager.instance.replayZoneNum;
			// startMoney may not be set up by this point in the code
			currentMoney = PlayerPrefsX.GetInt("Config_StartMoney_Z"+(zoneNum+1).ToString(),
							GameDefs.zoneDefs[zoneNum].startMoney);

			// clear out the zone starts
			numZombiesBreachedThisZone = 0;
			defendersLostThisZone = 0;
			zombiesKilledThisZone = 0;
			defendersSoldThisZone = 0;
			moneyEarnedThisZone = 0;
			scoreThisZone = 0;
			return;
		}
		zoneNum = PlayerPrefsX.GetInt("CurrentZone");
		waveNum = PlayerPrefsX.GetInt("CurrentWave");

		// Skip any bonus rounds
		for(int i=0;i<bonusRounds.Length;i++) {
			// For example, a BonusRound with zoneNum 2 and waveNum 5 matches saved zone 1, wave 4.
			// The wave advances to 5 and is saved at once, so the bonus round is not replayed on
			// load. Only the first match is applied.
			if(bonusRounds[i].waveNum-1 == waveNum && bonusRounds[i].zoneNum-1==zoneNum) {
				waveNum++;
				PlayerPrefsX.SetInt("CurrentWave",waveNum);
				PlayerPrefsX.Save();
				break;
			}
		}
		
		currentMoney = PlayerPrefsX.GetInt("PlayerMoney");
		numZombiesBreachedThisZone = PlayerPrefsX.GetInt("NumZombiesBreachedThisZone");
		defendersLostThisZone = PlayerPrefsX.GetInt("DefendersLostThisZone");
		zombiesKilledThisZone = PlayerPrefsX.GetInt("ZombiesKilledThisZone");
		defendersSoldThisZone = PlayerPrefsX.GetInt("DefendersSoldThisZone");
		moneyEarnedThisZone = PlayerPrefsX.GetInt("MoneyEarnedThisZone");
		scoreThisZone = PlayerPrefsX.GetInt("ScoreThisZone");

		// Restore defenders
		if(PlayerPrefsX.HasKey("DefenderTypes")) {
			Vector3[] dpos = PlayerPrefsX.GetVector3Array("DefenderPositions");
			Quaternion[] drot = PlayerPrefsX.GetQuaternionArray("DefenderRotations");
			int[] dlevel = PlayerPrefsX.GetIntArray("DefenderLevels");
			string[] dnames = PlayerPrefsX.GetStringArray("DefenderTypes");
			float[] drageTime = PlayerPrefsX.GetFloatArray("DefenderRageTimes");
			int[] dbooster = PlayerPrefsX.GetIntArray("DefenderBoosters");
			int n = 0;
			foreach(string dname in dnames) {
				// Each saved name is a prefab key in the pool. The arrays are indexed by n, so all
				// six must have the same length as dnames.
				Transform inst = PoolManager.Pools["Pool_Standard"].Spawn(PoolManager.Pools["Pool_Standard"].prefabs[dname]);
				inst.position = dpos[n];
				inst.rotation = drot[n];
				SimpleDefender defender = inst.GetComponent<SimpleDefender>();
				defender.OnGameLoaded(dlevel[n]);
				currentDefenders.Add(defender);
				// The stored int is cast back to the booster enum after OnGameLoaded has applied
				// the saved level.
				defender.setBoosterType((GameDefs.BoosterType)dbooster[n]);
				defender.rageChargeAmount = drageTime[n];

				n++;
			}
		}

		// Restore traps
		if(PlayerPrefsX.HasKey("TrapTypes")) {
			Vector3[] tpos = PlayerPrefsX.GetVector3Array("TrapPositions");
			string[] tnames = PlayerPrefsX.GetStringArray("TrapTypes");
			int n = 0;
			foreach(string tname in tnames) {
				// Traps are rebuilt the same way as defenders, but only position is saved and
				// restored.
				Transform inst = PoolManager.Pools["Pool_Standard"].Spawn(PoolManager.Pools["Pool_Standard"].prefabs[tname]);
				inst.position = tpos[n];
				SimpleTrap trap = inst.GetComponent<SimpleTrap>();
				trap.OnGameLoaded();
				currentTraps.Add(trap);

				n++;
			}
		}
	}
	
	/// <summary>
	/// Shows the new gem balance in both labels with thousands grouping, so 12345 appears as
	/// "12,345" in an English culture.
	/// </summary>
	public void onGemTransaction(int gemChange, int newBalance) {
		gemCountLabel.text = newBalance.ToString("n0");
		gemLabel.text = newBalance.ToString("n0");
	}
	
	
	
	/// <summary>
	/// Leaving and restarting a replay both reload "mainScene".
	/// </summary>
	static void exitReplay() {
		Application.LoadLevel("mainScene");
	}
	static void restartReplay() {
		Application.LoadLevel("mainScene");
	}
}
