/*
 * Runs the game's wave and play-state flow for GameManager. Each state coroutine (idle, bonus
 * start and end, cinema skip, playing, paused, won) loops or waits while the shared state field
 * keeps its value, then sets the next state and hands off to NextState. startWave turns the
 * current zone's wave definition into pooled zombie spawners. PlayingZoneState polls for an empty
 * field to end a wave and picks what comes next. Update and LateUpdate keep the defender counter,
 * minimap warnings and upgrade panel in step every frame. The clown overlay, claw overlay and
 * store slide-in are driven by iTween through the named callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;
using System.Linq;

public partial class GameManager : MonoBehaviour {
	
	/// <summary>
	/// Runs once the tutorial is done. It unlocks the camera, hands out a one-off reward while the
	/// persisted award count is below GameDefs.MAX_TUTORIAL_AWARDS, marks the tutorial finished,
	/// and starts the first real wave.
	/// </summary>
	private IEnumerator delayedStartAfterTutorial() {
		mainCam.GetComponent<GameCamera>().locked = false;
		showToastMessage("[ffd000]Drag[ffffff] to move around.  [ffd000]Pinch[ffffff] to zoom.");
		yield return new WaitForSeconds(5f);
		
		// The counter persists across runs, so the Walker Mine is granted at most
		// MAX_TUTORIAL_AWARDS times in total. For example, with a limit of 1, a second run through
		// the tutorial skips this block.
		if(PlayerPrefsX.GetInt("TutorialMaxAwards", 0) < GameDefs.MAX_TUTORIAL_AWARDS) {
			PlayerPrefsX.SetInt("TutorialMaxAwards", PlayerPrefsX.GetInt("TutorialMaxAwards", 0) + 1);
			showToastMessage("You earned a [ffd000]Walker Mine[ffffff] for completing the tutorial!", "StoreIcon_PowerUp_ExplosiveMine", true, "unlocked");
			PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + 1);
			
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.Save ();					
			yield return new WaitForSeconds(5f);
		}
		
		PlayerPrefsX.SetBool("Z1TutorialFinished", true);
		PlayerPrefsX.Save ();
		
		syncUI(false, 0.6f);
		// The "ZOMBIES INCOMING" banner is delayed 3 seconds, but startWave below runs at once, so
		// spawners begin counting down while the title is still pending.
		StartCoroutine(Misc.runCodeAfterDelay(3f, () => {
			AudioController.Play("zombiesIncoming");
			titleMessage.displayTitle("ZOMBIES INCOMING!", 0f, 0.4f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);			
		}));
		
		state = State.PlayingZone;
		startWave();
	}
	
	/// <summary>
	/// After an elite purchase, brings every placed defender and every defender button up to date
	/// with the new levels.
	/// </summary>
	public void elitePurchase() {
		foreach(SimpleDefender def in currentDefenders) {
			def.syncLevel();
		}
		
		for(int i = 0; i < defButtonBgs.Length; i++) {
			defButtonBgs[i].refresh();
		}
	}
	
	public void startTutorialWave() {
		state = State.PlayingZone;
		startWave(true);
	}
	
	/// <summary>
	/// Clears the field, then builds one pooled ZombieSpawner per SpawnInfo in the current zone and
	/// wave and starts each one. PlayingZoneState treats the wave as over only when currentSpawners
	/// and currentZombies are both empty.
	/// </summary>
	void startWave(bool tutorialWave = false) {
		// CleanUp runs before the new spawners are added, so leftovers from the previous wave
		// can't be mixed into this wave's lists.
		CleanUp();
		
		zombieBreachTimer = 10000f;
		numZombiesBreachedThisWave = 0;
		
		for(int i = 0; i < GameDefs.zones[zoneNum].waves[waveNum].spawners.Length; i++) {
			GameDefs.SpawnInfo spawnInfo = GameDefs.zones[zoneNum].waves[waveNum].spawners[i];
			
			GameObject spawnPoint;
			// In a tutorial wave, every spawner entry is placed at the single tutorial spawner,
			// whatever name its SpawnInfo gives.
			if(tutorialWave) {
				spawnPoint = GameObject.Find("/Nav_Spawners/Spawner_Tutorial");
			}
			else {
				// A spawner name containing "Group" picks a random member of that direction's
				// group. Random.Range with int arguments excludes the upper bound, so any index
				// from 0 to Length-1 can come up. An unrecognised group name falls back to the
				// south group.
				if(spawnInfo.spawner.Contains("Group")) {
					switch(spawnInfo.spawner) {
					case "Group_North":
						spawnPoint = spawnGroupNorth[Random.Range(0, spawnGroupNorth.Length)];
						break;
					case "Group_South":
						spawnPoint = spawnGroupSouth[Random.Range(0, spawnGroupSouth.Length)];
						break;
					case "Group_East":
						spawnPoint = spawnGroupEast[Random.Range(0, spawnGroupEast.Length)];
						break;
					case "Group_West":
						spawnPoint = spawnGroupWest[Random.Range(0, spawnGroupWest.Length)];
						break;
					default:
						spawnPoint = spawnGroupSouth[Random.Range(0, spawnGroupSouth.Length)];
						break;
					}
				}
				else {
					// A plain name is looked up as a child of /Nav_Spawners. For example, "X"
					// resolves to /Nav_Spawners/Spawner_X.
					spawnPoint = GameObject.Find("/Nav_Spawners/Spawner_" + spawnInfo.spawner);
				}			
			}
			
			Transform newSpawner = PoolManager.Pools["Pool_Standard"].
				Spawn(zombieSpawnerPrefab.transform, spawnPoint.transform.position, spawnPoint.transform.rotation);
			ZombieSpawner newSpawnerScript = (ZombieSpawner)newSpawner.GetComponent("ZombieSpawner");
			
			newSpawnerScript.entranceName = spawnInfo.entrance;
			newSpawnerScript.type = spawnInfo.type;
			newSpawnerScript.spawnInterval = spawnInfo.interval;
			newSpawnerScript.spawnAmount = spawnInfo.count;
			newSpawnerScript.spawnDelay = spawnInfo.delay;
			newSpawnerScript.randomize = spawnInfo.randomize;
			newSpawnerScript.waitForSpawnerTag = spawnInfo.waitForSpawnerTag;
			newSpawnerScript.spawnerTag = spawnInfo.spawnerTag;
			
			// The spawner is registered before startSpawning, so it already counts toward the
			// end-of-wave check when it begins producing zombies.
			currentSpawners.Add(newSpawnerScript);
			newSpawnerScript.startSpawning();
		}
	}
	
	/// <summary>
	/// Counts only defenders in the Active state. Defenders that are placed but in any other state
	/// don't use up a slot against the zone's maxDefenders.
	/// </summary>
	int numberOfLivingDefenders() {
		int count = 0;
		
		foreach(SimpleDefender def in currentDefenders) {
			if(def.state == SimpleDefender.State.Active) {
				count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Pins the upgrade panel over the selected placeable after that frame's movement. The position
	/// is converted from main-camera viewport space into the UI camera's world space.
	/// </summary>
	void LateUpdate() {
		if(selectedPlaceable) {
			Vector3 pt = Camera.main.WorldToViewportPoint(selectedPlaceable.transform.position);
			
			NGUI_UpgradePanel.transform.position = NGUI_UpgradeCamera.ViewportToWorldPoint(pt);
			
			pt = NGUI_UpgradePanel.transform.localPosition;
			// Flooring local x and y to whole units and zeroing z keeps the panel on exact pixel
			// positions and flat on the UI plane.
			pt.x = Mathf.FloorToInt(pt.x);
			pt.y = Mathf.FloorToInt(pt.y);
			pt.z = 0f;
			NGUI_UpgradePanel.transform.localPosition = pt;
			
			// refreshPanelTimer is advanced in Update, so the panel's data is refreshed about
			// every 0.2 seconds rather than every frame.
			if(refreshPanelTimer > 0.2f) {
				refreshPanelTimer = 0f;
				refreshUpgradePanelData();
			}
		}
		else {
			// With no selection the panel is hidden and booster selection mode is cleared.
			NGUI_UpgradePanel.gameObject.SetActive(false);
			inBoosterSelection = false;
		}		
	}
	
	// Update is called once per frame
	void Update () {
		// Both timers grow by real frame time here. startWave resets zombieBreachTimer, and
		// LateUpdate resets refreshPanelTimer.
		zombieBreachTimer += Time.deltaTime;
		refreshPanelTimer += Time.deltaTime;
		
		if(zoneNum < GameDefs.zoneDefs.Length) {
			// Remaining slots are the zone's maxDefenders minus the Active defenders. For example,
			// a maximum of 5 with 3 active shows "2" and a blue, still shield.
			int numLeft = GameDefs.zoneDefs[zoneNum].maxDefenders - numberOfLivingDefenders();
			// The label text doubles as the last shown value, so the sprite swap and the tip only
			// run when the count actually changes, not every frame.
			if(defenderCountLabel.text != numLeft.ToString()) {
				defenderCountLabel.text = numLeft.ToString();
				if(numLeft > 0) {
					shieldSprite.spriteName = "Shield_Blue";
					shieldSprite.GetComponent<PunchForever>().enabled = false;
					shieldSprite.MakePixelPerfect();
				}
				else {
					// HasKey makes the defender-limit tip a one-time message across all sessions
					// once the key is written.
					if(!PlayerPrefsX.HasKey("TIP_DefenderLimit")) {
						PlayerPrefsX.SetBool("TIP_DefenderLimit", true);
						showToastMessage("You've placed all of your ReKillers.");
						showToastMessage("[ffd000]TIP: [ffffff] To remove a ReKiller, select them and tap the sell icon.", "Icon_Sell_Default");
					}
					
					shieldSprite.spriteName = "Shield_Red";
					shieldSprite.GetComponent<PunchForever>().enabled = true;
				}
			}
		}
		
		// Minimap warnings are worked out only while the breach label is visible. Every zone is
		// first set back to Reset, then the warnings for this frame are applied on top, so stale
		// warnings clear on their own.
		if(breachLabel.gameObject.activeSelf) {
			minimapBaseSprite.gameObject.SetActive(true);
			
			foreach(MinimapZone zone in minimapZones) {
				zone.enableSprite(true);
				zone.warningState = MinimapZone.WarningState.Reset;
			}
			greatRoomMinimapZone.enableSprite(true);
			greatRoomMinimapZone.warningState = MinimapZone.WarningState.Reset;
			
			// While the zone start is delayed, the first wave's entrances are flagged before any
			// zombie exists.
			if(delayZoneStart && firstWaveEntrances != null) {
				for(int i = 0; i < firstWaveEntrances.Count; i++) {
					firstWaveEntrances[i].minimapZone.warningState = MinimapZone.WarningState.Warning;
				}
			}
			else if(tutorial.gameObject.activeSelf && tutorial.state == Tutorial.State.WaitingForMap) {
				EntranceInfo eInfo = GameObject.Find("Nav_Entrances/Entrance_SouthBedroom1").GetComponent<EntranceInfo>();
				eInfo.minimapZone.warningState = MinimapZone.WarningState.Warning;
				
				eInfo = GameObject.Find("Nav_Entrances/Entrance_Entry1").GetComponent<EntranceInfo>();
				eInfo.minimapZone.warningState = MinimapZone.WarningState.Urgent;
				
			}
			else {
				// Zombies walking to an entrance mark its zone Warning, those already heading
				// inside mark it Urgent, and zombies on a zone index mark that zone Urgent. Each
				// zombie writes in list order, so when two share a zone the later one's state is
				// what remains for that frame.
				foreach(SimpleSeeker sZomb in currentZombies) {
					if(sZomb.state == SimpleSeeker.State.SearchingForEntrance) { // zombie is heading to entrance
						EntranceInfo entInfo = sZomb.entranceTarget.GetComponent<EntranceInfo>();
						entInfo.minimapZone.warningState = MinimapZone.WarningState.Warning;
					}
					else if(sZomb.state == SimpleSeeker.State.HeadingForInterior) {
						EntranceInfo entInfo = sZomb.entranceTarget.GetComponent<EntranceInfo>();
						entInfo.minimapZone.warningState = MinimapZone.WarningState.Urgent;
					}
					else if(sZomb.onZone >= 0 && sZomb.onZone < GameManager.instance.minimapZones.Length) {
						GameManager.instance.minimapZones[sZomb.onZone].warningState = MinimapZone.WarningState.Urgent;
			        }
					else if(sZomb.onZone == GameDefs.onGreatRoomZone) {
						greatRoomMinimapZone.warningState = MinimapZone.WarningState.Urgent;
					}
				}
			}
		}
		else {
			minimapBaseSprite.gameObject.SetActive(false);
			
			foreach(MinimapZone zone in minimapZones) {
				zone.enableSprite(false);
			}
			greatRoomMinimapZone.enableSprite(false);
		}
	}
	
	/// <summary>
	/// Waits frame by frame until something else changes state, then hands off.
	/// </summary>
	IEnumerator IdleState() {
		while(state == State.Idle) {
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Sets up a bonus wave. It locks input, hides traps and defenders, lists the entrances open so
	/// far, plays the intro music, camera move and overlay, then starts the wave.
	/// </summary>
	IEnumerator StartBonusState() {
		lockInput = true;
		playedPerfectBounusWave = false;
		
		changeSpeed(false, true, false);
		fastForward = false;
		
		DeselectCurrentSelection();
		DropPlaceable();
		
		foreach(SimpleTrap trap in currentTraps) {
			trap.show(false);
		}
		
		foreach(SimpleDefender def in currentDefenders) {
			def.gameObject.SetActive(false);
		}
		
		titleMessage.displayTitle("BONUS WAVE", 1.45f, 0.7f, 2.5f, 0.6f, 1f, true, iTweenTitle.Style.Clown);
		
		openEntrancesForBonusWave = new List<GameObject>();
		foreach(EntranceInfo entrance in entrances) {
			// Zone and wave on entrances are 1-based, while zoneNum and waveNum are 0-based. For
			// example, with zoneNum 1 and waveNum 2, entrances from zone 1 are included, and so is
			// zone 2 wave 3, but zone 2 wave 4 is not.
			if(entrance.openAtZone < zoneNum+1 || (entrance.openAtZone == zoneNum+1 && entrance.openAtWave <= waveNum+1)) {
				openEntrancesForBonusWave.Add(entrance.gameObject);
			}
		}
		
		AudioController.StopMusic(1f);
		AudioController.Play("drumRoll2");
		AudioController.PlayMusic("bonusWaveMusic", 1f, 1.9f);
		
		Camera.main.GetComponent<GameCamera>().clownOverlay.intensity = 0f;
		Camera.main.GetComponent<GameCamera>().clownOverlay.enabled = true;
		// Ramps the clown overlay from 0 to -0.3. The later ramp to 0.3 hands off to
		// OnClownOverlayBeginPingPong, which keeps it swinging.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", -0.3f, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate", "clownOverlayCallback"));
		
		// The camera flies to a different cinematic point when this zone is the one named by the
		// first bonus round.
		if(bonusRounds[0].zoneNum == zoneNum+1) {
			iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", GameObject.Find("Nav_Cinematics/BonusWave").transform.position, "time", 6f, "easeType", iTween.EaseType.easeInOutQuad));
		}
		else {
			iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", GameObject.Find("Nav_Cinematics/Stairs").transform.position, "time", 6f, "easeType", iTween.EaseType.easeInOutQuad));
		}
		
		yield return new WaitForSeconds(6.5f);
		
		titleMessage.displayTitle("Tap 3x to stop [bb00ff]Z[ff0000]O[00ff00]M[0000ff]B[ffff00]I[00ffff]E [ff0000]C[00ff00]L[ffff00]O[bb00ff]W[ff0000]N[00ff00]S\n[ffffff]DON'T LET THEM REACH THE SURVIVORS!", 0f, 0.7f, 4f, 0.6f, 0f, false, iTweenTitle.Style.PlainWhite);
		
		yield return new WaitForSeconds(5f);
		
		iTween.ValueTo(gameObject, iTween.Hash("from", Camera.main.GetComponent<GameCamera>().clownOverlay.intensity, "to", 0.3f, "time", 2f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate", "clownOverlayCallback", "oncomplete", "OnClownOverlayBeginPingPong"));
		
		// The body ends in break, so this loop acts as a one-time check that the state is still
		// StartBonus before the wave begins.
		while(state == State.StartBonus) {
			bonusMoneyLabel.text = "0";
			bonusMoney = 0;
			NGUI_BonusWaveCamera.gameObject.SetActive(true);
			
			startWave();
			state = State.PlayingZone;
			paused = false;
			break;
		}
		
		lockInput = false;
		NextState();
	}
	
	/// <summary>
	/// Wraps up a bonus wave. It shows the total or a tip, stops the clown ping-pong by its
	/// "clownloop" name, fades the overlay out, and resumes normal waves.
	/// </summary>
	IEnumerator EndBonusState() {
		NGUI_BonusWaveCamera.gameObject.SetActive(false);
		
		lockInput = true;
		
		if(bonusMoney > 0) {
			titleMessage.displayTitle("TOTAL BONUS\n" + bonusMoney, 1.25f, 0.7f, 3f, 0.6f, 1f, true, iTweenTitle.Style.Clown);
		}
		else {
			titleMessage.displayTitle("[ffd000]TIP:[ffffff] Tap clowns [bb00ff]B[ff0000]E[00ff00]F[0000ff]O[ffff00]R[00ffff]E[ffffff]\nthey get inside the house!", 1.25f, 0.7f, 3f, 0.6f, 1f, true, iTweenTitle.Style.PlainWhite);
		}
		
		AudioController.StopMusic(2f);
		
		AudioController.Play("drumRoll2");
		
		yield return new WaitForSeconds(7f);
		
		// The loop must be stopped by name before the fade-out starts. Otherwise its oncomplete
		// would keep starting new swings over the fade.
		iTween.StopByName(gameObject, "clownloop");
		
		// When the fade reaches 0, OnClownOverlayComplete turns the overlay component off.
		iTween.ValueTo(gameObject, iTween.Hash("from", Camera.main.GetComponent<GameCamera>().clownOverlay.intensity, "to", 0, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate", "clownOverlayCallback", "oncomplete", "OnClownOverlayComplete"));
		
		AudioController.PlayMusicPlaylist();
		
		// Runs at most once because of the break, so it acts as a guarded one-time transition back
		// to PlayingZone.
		while(state == State.EndBonus) {
			StartCoroutine(Misc.runCodeAfterDelay(4f, () => {
				AudioController.Play("zombiesIncoming");
				titleMessage.displayTitle("ZOMBIES INCOMING!", 0f, 0.4f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);
			}));
			
			startWave();
			state = State.PlayingZone;
			break;
		}
		
		// Traps hidden by StartBonusState are shown again here. Defenders are reactivated on entry
		// to PlayingZoneState.
		foreach(SimpleTrap trap in currentTraps) {
			trap.show(true);
		}
		
		lockInput = false;
		NextState();
	}
	
	/// <summary>
	/// Skips the intro cinematic. It stops tweens, titles and toasts, fades to black for 1 second,
	/// puts the scene into its post-intro state while hidden, then fades back in and starts the
	/// tutorial.
	/// </summary>
	IEnumerator SkipCinemaState() {
		iTween.Stop();
		titleMessage.stop();
		
		// The toast queue is cleared while its pump is stopped. The pump is started again at the
		// end, so no old toasts play after the skip.
		StopCoroutine("toastPump");
		toastQ.Clear();
		TweenAlpha.Begin(toastPanel.gameObject, 1f, 0f);
		
		AudioController.StopAll(1f);
		
		iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
		
		nightTitlePanel.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1f);
		
		toastBackground.enabled = true;
		grayscaleEffect.enabled = false;
		noiseEffect.enabled = false;
		fisheyeEffect.enabled = false;
		
		CleanUp();
		
		frontDoorBlocker.gameObject.SetActive(false);
		// Picks the first entrance that opens at zone 1 wave 1 and swaps it to its broken model,
		// the same state the cinematic would have left.
		foreach(EntranceInfo entrance in entrances) {
			if(entrance.openAtZone == 1 && entrance.openAtWave == 1) {
				entranceInfo = entrance;
				break;
			}
		}
		entranceInfo.defaultModel.SetActive(false);
		entranceInfo.brokenModel.SetActive(true);
		roofs[zoneNum].gameObject.SetActive(false);
		
		introMine.gameObject.SetActive(false);
		
		if(introMineArmedEffectInstance) {
			PoolManager.Pools["Pool_Standard"].DespawnEffect(introMineArmedEffectInstance);
			introMineArmedEffectInstance = null;
		}
		
		GameObject tutorialPos = GameObject.Find("Nav_Cinematics/Tutorial");
		mainCam.transform.position = tutorialPos.transform.position;
		mainCam.transform.rotation = tutorialPos.transform.rotation;
		
		cinemaCam.gameObject.SetActive(false);
		mainCam.gameObject.SetActive(true);
		
		AudioController.PlayMusicPlaylist();
		
		iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
		tutorial.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(1f);
		
		// Every zone's occlusion renderers are turned off once the camera has faded back in.
		for(int i = 0; i < GameDefs.zones.Length; i++) {
			foreach(Renderer renderer in zoneOcclusions[i].renderers) {
				renderer.enabled = false;
			}
		}
		
		tutorial.startTutorial();
		
		state = State.Idle;
		lockInput = false;
		StartCoroutine("toastPump");
		NextState();
	}
	
	/// <summary>
	/// Main play loop. On entry outside a bonus wave it restores defenders and the HUD and pays out
	/// bonus money. Each frame it runs defender recharges, and when the field is empty it ends the
	/// wave and picks the next state.
	/// </summary>
	IEnumerator PlayingZoneState() {
		if(!inBonusWave) {
			foreach(SimpleDefender def in currentDefenders) {
				def.gameObject.SetActive(true);
			}
			NGUI_InGameCamera.gameObject.SetActive(true);
			// A positive bonusMoney here means a bonus wave just ended; it was already added to
			// currentMoney when that wave cleared. It is zeroed after the UI sync starts its
			// animation.
			if(bonusMoney > 0) {
				AudioController.Play("coinLong");
				syncUI(false, 2f);
	
				bonusMoney = 0;
				
				yield return new WaitForSeconds(2f);
				
				// The achievement is reported on every perfect bonus wave, but the trap award
				// below is limited to once per zone and wave by a persisted key such as
				// "BonusTrapAwarded_Z1W2".
				if(playedPerfectBounusWave) {
					AppManager.instance.achievements.reportPefectBonusWave();
				}
				
				if(playedPerfectBounusWave && !PlayerPrefsX.GetBool("BonusTrapAwarded_Z"+zoneNum+"W"+waveNum)) {
					// With int arguments the upper bound is excluded, so the result is 0 to 5 and
					// matches the six cases below one-to-one.
					int randomAward = Random.Range(0, 6);
					switch(randomAward) {
						case 0:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Sticky Oil Trap[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles") + 1);
							break;
						
						case 1:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Jaws of UnDeath Trap[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps") + 1);
							break;
						
						case 2:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Walker Mine[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + 1);
							break;
						
						case 3:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Zomb Bomb[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes") + 1);
							break;
						
						case 4:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Corpse Cocktail[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains") + 1);
							break;
						
						case 5:
							showToastMessage("Perfect Bonus Wave!  You earned a [ffd000]Stun Grenade[ffffff]!", null, true, "unlocked");
							PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs") + 1);
							break;
					}
					
					PlayerPrefsX.SetBool("BonusTrapAwarded_Z"+zoneNum+"W"+waveNum, true);
					PlayerPrefsX.Save ();
					syncUI(false, 0.6f);
				}
			}
			syncUI(true, 0.6f);
		}
		while(state == State.PlayingZone) {
			if(paused) {
				state = State.PauseMenu;
				break;
			}
			// While the zone start is delayed, recharges and the end-of-wave check are held back,
			// but a pause request is still honoured.
			if(delayZoneStart) {
				yield return null;
				continue;
			}

			// Countdown timers. When one reaches zero it is reloaded with its rate, and every
			// defender gets the fixed amount. For example, a rate of 2 gives a recharge about
			// every 2 seconds of game time.
			defenderRechargeTime -= Time.deltaTime;
			if(defenderRechargeTime <= 0f) {
				defenderRechargeTime = defenderRechargeRate;
				for(int i = 0; i < currentDefenders.Count; i++) {
					currentDefenders[i].recharge(defenderRechargeAmount);
				}
			}
			// Rage or special recharge is held back during bonus waves.
			if(!inBonusWave) {
				defenderRageRechargeTime -= Time.deltaTime;
				if(defenderRageRechargeTime <= 0f) {
					defenderRageRechargeTime = defenderRageRechargeRate;
					for(int i = 0; i < currentDefenders.Count; i++) {
						currentDefenders[i].rechargeSpecial(defenderRageRechargeAmount);
					}
				}
			}

			// A wave ends only when no zombies remain and every spawner has been removed from
			// currentSpawners.
			if(currentZombies.Count == 0 && currentSpawners.Count == 0) {
				if(inBonusWave && bonusMoney > 0) {
					currentMoney += bonusMoney;
				}
				waveWon();
				
				if(PlayerPrefsX.GetBool("Config_ShowAds", false)) {
				    if( waveNum >= 1 && zoneNum >= PlayerPrefsX.GetInt("Config_StartNightAds", 1) && !PlayerPrefsX.GetBool("HasPurchasedSomething", false) && !PlayerPrefsX.GetBool("HasInformedAdSupported", false)) {
				        PlayerPrefsX.SetBool("HasInformedAdSupported", true);
				        EtceteraAndroid.showAlert("Ad-Supported", "This free version of ReKillers is ad-supported. To remove ads forever, simply make any one-time purchase in the ReKillers Store.", "OK");
				    }
				    
				    // An interstitial shows on waves where waveNum is a multiple of the configured
				    // interval (default 3), such as 3 and 6, from the configured zone onward, and
				    // only for players who have bought nothing.
				    if( waveNum % PlayerPrefsX.GetInt("Config_WavesBetweenAds", 3) == 0 && zoneNum >= PlayerPrefsX.GetInt("Config_StartNightAds", 1) && !PlayerPrefsX.GetBool("HasPurchasedSomething", false)) {
				        ChartboostAndroid.showInterstitial("intrawave");
				    }
				}
				
				// No breaches means a perfect wave. The 3-second hold counts frame time and stops
				// early if the game is paused, so the title is not left stranded behind the pause
				// menu.
				if(numZombiesBreachedThisWave == 0) {
					if(inBonusWave) {
						playedPerfectBounusWave = true;
					}
					
					// PERFECT WAVE!
					AudioController.Play("sting");
					titleMessage.displayTitle("PERFECT WAVE!", 0f, 0.4f, 0.5f, 0.8f, 0.5f, true, iTweenTitle.Style.Normal);
					
					float delay = 3f;
					while(delay > 0f) {
						if(paused) {
							titleMessage.stop();
							break;					
						}
						delay -= Time.deltaTime;
						yield return null;
					}
				}
				// What comes next is chosen in priority order: ending a bonus wave, starting a
				// bonus wave, revealing an entrance, winning the zone, returning to idle in the
				// tutorial, or otherwise starting the next wave right away.
				if(inBonusWave) {
					inBonusWave = false;
					state = State.EndBonus;
					break;
				}
				if(waveNum+1 >= GameDefs.zones[zoneNum].waves.Length) {
					titleMessage.displayTitle("FINAL WAVE", 0f, 0.7f, 1f, 0.6f, 1f, true, iTweenTitle.Style.Normal);
					AudioController.StopMusic(1f);

					AudioController.PlayMusic("finalWave");
				}
				for(int i = 0; i < bonusRounds.Length; i++) {
					// Bonus rounds store 1-based zone and wave numbers and are compared against
					// waveNum as it stands after waveWon.
					if(bonusRounds[i].waveNum-1 == waveNum && bonusRounds[i].zoneNum-1 == zoneNum) {
						state = State.StartBonus;
						inBonusWave = true;
						break;
					}
				}
				if(inBonusWave) {
					break;
				}
			
				bool openEntrance = false;
				foreach(EntranceInfo entrance in entrances) {
					if(entrance.openAtZone == zoneNum+1 && entrance.openAtWave == waveNum+1) {
						openEntrance = true;
						break;
					}
				}
				if(openEntrance) {
					state = State.RevealingEntrance;
					break;
				}
				if(waveNum >= GameDefs.zones[zoneNum].waves.Length) {
					changeSpeed(false, true, false);
					fastForward = false;
					zoneWon();
					state = State.ZoneWon;
					break;
				}
				if(tutorial.gameObject.activeSelf) {
					state = State.Idle;
					break;
				}
				startWave();
			}
			yield return 0;
		}
		
		if(!tutorial.gameObject.activeSelf) {
			NGUI_InGameCamera.gameObject.SetActive(false);
		}
		NextState();
	}
	
	/// <summary>
	/// iTween onupdate target that writes the tweened value into the clown overlay's intensity.
	/// </summary>
	void clownOverlayCallback(float newValue) {
		Camera.main.GetComponent<GameCamera>().clownOverlay.intensity = newValue;
	}

	void OnClownOverlayComplete() {
		Camera.main.GetComponent<GameCamera>().clownOverlay.enabled = false;
	}

	/// <summary>
	/// Chooses the next swing from the current sign, so the overlay alternates between -0.3 and 0.3
	/// every 2 seconds until the "clownloop" tween is stopped by name.
	/// </summary>
	void OnClownOverlayBeginPingPong() {
		if(Camera.main.GetComponent<GameCamera>().clownOverlay.intensity < 0f) {
			iTween.ValueTo(gameObject, iTween.Hash("name", "clownloop", "from", -0.3f, "to", 0.3f, "time", 2f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate", "clownOverlayCallback", "oncomplete", "OnClownOverlayBeginPingPong"));
		}
		else {
			iTween.ValueTo(gameObject, iTween.Hash("name", "clownloop", "from", 0.3f, "to", -0.3f, "time", 2f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate", "clownOverlayCallback", "oncomplete", "OnClownOverlayBeginPingPong"));
		}
	}

	void OnClawOverlayComplete() {
		Camera.main.GetComponent<GameCamera>().clawOverlay.enabled = false;
	}
	
	void clawOverlayCallback(float newValue) {
		Camera.main.GetComponent<GameCamera>().clawOverlay.intensity = newValue;
	}
	
	/// <summary>
	/// iTween onupdate target that moves only the vertical relative offset of whichever anchor was
	/// last stored in anchorToMove.
	/// </summary>
	void anchorMoveCallback(float newValue) {
		anchorToMove.relativeOffset = new Vector2(anchorToMove.relativeOffset.x, newValue);
	}
	
	/// <summary>
	/// Shows the win panel and waits while the state stays GameWon. Unlike the other states, it
	/// does not call NextState.
	/// </summary>
	IEnumerator GameWonState() {
		gameWonPanel.gameObject.SetActive(true);
		while(state == State.GameWon) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Pause menu. It stops time and audio, shows the pause panel, and handles store open and close
	/// requests each frame until paused is cleared. It then restores speed, audio and effects and
	/// returns to PlayingZone.
	/// </summary>
	IEnumerator PauseMenuState() {
		lockInput = true;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		AudioController.PauseMusic();
		AudioController.PauseCategory("Music");
		AudioController.PauseCategory("SFX");
		
		DeselectCurrentSelection();
		DropPlaceable();
		
		NGUI_GameMessageCamera.gameObject.SetActive(false);
		
		if(lodVignette) {
			enableVigTex = true;
			lodVigIntensity = 1f;
		}
		else {
			vignette.enabled = true;
			vignette.intensity = 6;
			vignette.blur = 6;
		}
		
		NGUI_PauseMenuCamera.gameObject.SetActive(true);
		
		if(AppManager.instance.startGameType == AppManager.StartGameType.NewGame) {
			pauseQuitLabel.text = "Save and Quit";
		}
		else {
			pauseQuitLabel.text = "Quit Replay";
		}
			
		NGUI_PausePanel.alpha = 0f;
		TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.3f, 1f);
		
		NGUI_PausePanel.gameObject.SetActive(true);
		
		PlayerPrefsX.Save();
		
		// With timeScale at 0 the loop below yields once per frame rather than waiting on timed
		// delays, so the menu keeps responding.
		Time.timeScale = 0f;
		
		int oldMask = Camera.main.cullingMask;
		
		while(state == State.PauseMenu) {
			if(!paused) {
				state = State.PlayingZone;
				break;
			}
			
			// Opening the store saves the current culling mask, then clears the Default layer's
			// bit so the world behind the store isn't drawn. closeStore puts the saved mask back.
			if(showStore) {
				oldMask = Camera.main.cullingMask;
				Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
				
				NGUI_StorePanel.alpha = 0f;
				TweenAlpha.Begin(NGUI_StorePanel.gameObject, 0.3f, 1f);
				
				GA.API.Design.NewEvent("OpenStore:PauseMenu");
				
				NGUI_PausePanel.gameObject.SetActive(false);
				showStore = false;

				NGUI_StorePanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(NGUI_StorePanel.GetComponent<UIAnchor>().relativeOffset.x, -1f);
				NGUI_StorePanel.gameObject.SetActive(true);
				// anchorToMove is pointed at the store's anchor so anchorMoveCallback animates
				// that panel.
				anchorToMove = NGUI_StorePanel.GetComponent<UIAnchor>();
				anchorToMove.relativeOffset = new Vector2(anchorToMove.relativeOffset.x, 0f);
				
				NGUI_SubStorePanel.gameObject.SetActive(true);
				
				if(lodVignette) {
					enableVigTex = false;
				}
				
				if(AppManager.instance.googleSkus == null) {
					AppManager.instance.queryGoogleSkus();
					showMessageBox("Unable to connect to Google Play. Make sure your internet connection is working properly and try again.", "achieve");
				}
			}
			
			if(closeStore) {
				Camera.main.cullingMask = oldMask;
				
				closeStore = false;
				
				NGUI_PausePanel.alpha = 0f;
				TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.3f, 1f);
				
				NGUI_PausePanel.gameObject.SetActive(true);
				
				NGUI_StorePanel.gameObject.SetActive(false);
				
				if(lodVignette) {
					enableVigTex = true;
				}
			}
			
			yield return 0;
		}
		
		NGUI_PausePanel.gameObject.SetActive(false);
		NGUI_PauseMenuCamera.gameObject.SetActive(false);
		NGUI_GameMessageCamera.gameObject.SetActive(true);
		
		lockInput = false;
		// Fast-forward is restored through changeSpeed instead of a plain timeScale of 1, so
		// resuming keeps the speed the player chose.
		if(fastForward) {
			changeSpeed(true, false, false);
		}
		else {
			Time.timeScale = 1f;
		}
		
		AudioController.UnpauseMusic();
		AudioController.UnpauseCategory("Music");
		AudioController.UnpauseCategory("SFX");
		
		if(lodVignette) {
			enableVigTex = false;
			lodVigIntensity = 0f;
		}
		else {
			vignette.enabled = false;
			vignette.intensity = 0f;
			vignette.blur = 0f;
		}
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		NextState();
	}
}
