/*
 * Drives two things for the main game manager: the panel shown for a selected unit, and placing
 * new units by dragging a finger. refreshUpgradePanelData fills the panel in one of two modes,
 * chosen by inBoosterSelection: upgrade, sell and rage controls, or a grid of booster choices. The
 * drag handlers share draggingPlaceableBegan, placeableBeingPlaced and currentPlaceable. Drag
 * begin spawns a pooled copy and fades the side panels out, drag move slides it over the ground,
 * and drag end hands it to DropPlaceable. DropPlaceable pays for or despawns the unit, restores
 * the panels, turns defenders away from walls and clears the shared drag state. Start installs
 * ShouldProcessTouch as the global touch filter, sets up audio and effects, and then enters the
 * RestartGame state.
 */
using System;
using ES2Types;
using UnityEngine;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// selectedPlaceable must be non-null in normal mode, because it is read at once to fill the
	/// stats and prices. In booster mode only a SimpleDefender selection changes anything, and a
	/// trap selection leaves the panel as it was.
	/// </summary>
	void refreshUpgradePanelData() {
		NGUI_UpgradePanel.gameObject.SetActive(true);
		if(!this.inBoosterSelection) {
			foreach(UIButton b in this.boosterButtons) {
				b.gameObject.SetActive(false);
			}

			// Each tip stays visible until its PlayerPrefs flag is set. The sell tip is also
			// hidden during the tutorial, and the booster tip needs zoneNum of 1 or more.
			this.helpSellLabel.gameObject.SetActive(!PlayerPrefsX.GetBool("TIP_HelpSellLabel") && !this.tutorial.gameObject.activeSelf);
			this.helpUpgradeLabel.gameObject.SetActive(!PlayerPrefsX.GetBool("TIP_HelpUpgradeLabel"));
			this.helpBoosterLabel.gameObject.SetActive(!PlayerPrefsX.GetBool("TIP_HelpBoosterLabel") && this.zoneNum >= 1);

			this.sellButton.gameObject.SetActive(true);
			this.costToSellLabel.gameObject.SetActive(true);
			if(!tutorial.gameObject.activeSelf) {
				this.statsLabel.gameObject.SetActive(true);
				this.statsValueLabel.gameObject.SetActive(true);
				this.statsBackground.gameObject.SetActive(true);
			} else {
				this.statsLabel.gameObject.SetActive(false);
				this.statsValueLabel.gameObject.SetActive(false);
				this.statsBackground.gameObject.SetActive(false);
			}

			statsValueLabel.text = selectedPlaceable.getStats();

			this.costToUpgradeLabel.text = selectedPlaceable.getUpgradeCost().ToString();
			this.costToSellLabel.text = selectedPlaceable.getSalePrice().ToString();

			// Restores the sell label's size and position, because the trap branch shrinks and
			// shifts it for "Pick Up". Without this, a defender selected after a trap would keep
			// the trap layout.
			this.costToSellLabel.transform.localScale = new Vector3(34, 34, 1);
			this.costToSellLabel.transform.localPosition = new Vector3(-144, -44, 0);
			// The lock sprite is kept active but transparent. Only the level-2 gating case further
			// down makes it visible.
			this.lockSprite.alpha = 0;
			this.lockSprite.gameObject.SetActive(true);
			if(this.selectedPlaceable.GetComponent<SimpleDefender>()) {
				this.sellButtonBackground.spriteName = "Icon_Sell_Default";
				// The booster button needs ZoneWaveUnlock to report unlocked for zoneNum + 1 and
				// waveNum + 1, or the game must have started as a Replay.
				if(this.boosterButton.GetComponent<ZoneWaveUnlock>().unlocked(this.zoneNum + 1, this.waveNum + 1) || AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
					this.boosterButton.gameObject.SetActive(true);
					this.boosterSprite.gameObject.SetActive(true);
					this.boosterLabel.gameObject.SetActive(true);
				} else {
					this.boosterButton.gameObject.SetActive(false);
					this.boosterSprite.gameObject.SetActive(false);
					this.boosterLabel.gameObject.SetActive(false);
				}

				SimpleDefender simpleDefender = this.selectedPlaceable.GetComponent<SimpleDefender>();
				// Level 4 hides both upgrade and rage. Level 3 turns the upgrade button into a
				// rage button with a charge gauge. Any other level shows a normal priced upgrade.
				if(simpleDefender.level == 4) {
					this.upgradeButton.gameObject.SetActive(false);
					costToUpgradeLabel.gameObject.SetActive(false);
					this.rageLabel.gameObject.SetActive(false);
					this.rageFillShield.gameObject.SetActive(false);
				}
				else if(simpleDefender.level == 3) {
					this.upgradeButton.gameObject.SetActive(true);
					this.upgradeButton.isEnabled = true;
					this.upgradeButtonBackground.spriteName = "Icon_Rage_Overlay";
					costToUpgradeLabel.gameObject.SetActive(false);

					this.rageLabel.gameObject.SetActive(true);
					this.rageFillShield.gameObject.SetActive(true);
					// At a charge of 0.9 or more, the shield stops pulsing and shows solid while
					// the label pulses instead. For example, 0.95 makes the label flash, and 0.5
					// makes the shield flash with a steady label.
					this.rageFillShield.fillAmount = simpleDefender.rageChargeAmount;
					if(this.selectedPlaceable.GetComponent<SimpleDefender>().rageChargeAmount >= 0.9f) {
						this.rageFillShield.GetComponent<TweenAlpha>().enabled = false;
						this.rageFillShield.alpha = 1;
						this.rageLabel.GetComponent<TweenAlpha>().enabled = true;
					} else {
						this.rageFillShield.GetComponent<TweenAlpha>().enabled = true;
						this.rageLabel.GetComponent<TweenAlpha>().enabled = false;
						this.rageLabel.alpha = 1;
					}

				} else {
					this.rageLabel.gameObject.SetActive(false);
					this.rageFillShield.gameObject.SetActive(false);
					this.upgradeButton.gameObject.SetActive(true);
					costToUpgradeLabel.gameObject.SetActive(true);
					// The icon shows the level the upgrade leads to. For example, level 1 with
					// maxUpgradeSpriteName "X" gives "XLVL3", and level 0 gives "XLVL2".
					this.upgradeButtonBackground.spriteName = simpleDefender.maxUpgradeSpriteName +
						"LVL" +
							(simpleDefender.level + 2);

					// The button is enabled only when currentMoney covers the cost; otherwise the
					// cost is grayed. With 150 money and a cost of 200, the button is disabled.
					if(this.currentMoney >= this.selectedPlaceable.getUpgradeCost()) {
						this.upgradeButton.isEnabled = true;
						this.costToUpgradeLabel.color = Color.white;
					}
					else {
						this.upgradeButton.isEnabled = false;
						this.costToUpgradeLabel.color = Color.gray;
					}

					// A level-2 defender can be gated by zone. With zoneNum 0 and maxZoneUnlock 2,
					// 2 > 1 locks the upgrade: the lock shows, the cost hides and the button is
					// disabled, unless unlockAllWeapons is set.
					if(simpleDefender.level == 2 && simpleDefender.maxZoneUnlock > this.zoneNum + 1 && unlockAllWeapons == false) {
						this.lockSprite.alpha = 1;
						this.costToUpgradeLabel.gameObject.SetActive(false);
						this.upgradeButton.isEnabled = false;
					}
				}

				// Mirrors the defender's current booster in the panel icon and label. A type not
				// listed here leaves whatever sprite and text were there before.
				switch(simpleDefender.boosterType) {
				case GameDefs.BoosterType.Off:
					this.boosterSprite.spriteName = "Icon_Booster_None";
					this.boosterLabel.text = "None";
					break;

				case GameDefs.BoosterType.Armor:
					this.boosterSprite.spriteName = "Icon_Booster_2xArmor";
					this.boosterLabel.text = "Armor";
					break;

				case GameDefs.BoosterType.Health:
					this.boosterSprite.spriteName = "Icon_Booster_2xHealthCharge";
					this.boosterLabel.text = "Health";
					break;

				case GameDefs.BoosterType.Rage:
					this.boosterSprite.spriteName = "Icon_Booster_2xRageCharge";
					this.boosterLabel.text = "Rage";
					break;

				case GameDefs.BoosterType.Money:
					this.boosterSprite.spriteName = "Icon_Booster_2xGold";
					this.boosterLabel.text = "Coins";
					break;

				case GameDefs.BoosterType.Points:
					this.boosterSprite.spriteName = "Icon_Booster_2xPoints";
					this.boosterLabel.text = "Points";
					break;

				case GameDefs.BoosterType.Damage:
					this.boosterSprite.spriteName = "Icon_Booster_2xDamage";
					this.boosterLabel.text = "Damage";
					break;
				}

				if(this.tutorial.gameObject.activeSelf) {
					// The tutorial overrides the enable state computed above. Upgrading needs the
					// tutorial step to allow it, a level other than 2, and enough money, and the
					// same bool drives the cost label's visibility.
					this.upgradeButton.isEnabled = this.costToUpgradeLabel.enabled = (this.upgradeButton.GetComponent<ZoneWaveUnlock>().enabledInTutorialState() && simpleDefender.level != 2 && !(this.currentMoney < this.selectedPlaceable.getUpgradeCost()));
					this.sellButton.isEnabled = this.costToSellLabel.enabled = this.sellButton.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
				} else {
					// The sell controls are re-enabled here, since a tutorial pass leaves them
					// disabled on these shared objects. upgradeButton.isEnabled keeps the value
					// worked out above.
					this.sellButton.isEnabled = this.costToSellLabel.enabled = true;
					this.costToUpgradeLabel.enabled = true;
				}
			} else if(this.selectedPlaceable.GetComponent<SimpleTrap>()) {
				this.helpSellLabel.gameObject.SetActive(false);
				this.helpUpgradeLabel.gameObject.SetActive(false);
				this.helpBoosterLabel.gameObject.SetActive(false);
				this.boosterButton.gameObject.SetActive(false);
				this.boosterSprite.gameObject.SetActive(false);
				this.boosterLabel.gameObject.SetActive(false);
				this.sellButtonBackground.spriteName = "Icon_PickUp_Default";
				this.statsLabel.gameObject.SetActive(false);
				this.statsValueLabel.gameObject.SetActive(false);
				this.statsBackground.gameObject.SetActive(false);
				this.rageLabel.gameObject.SetActive(false);
				this.rageFillShield.gameObject.SetActive(false);
				this.upgradeButton.gameObject.SetActive(false);
				this.costToUpgradeLabel.gameObject.SetActive(false);
				this.costToSellLabel.text = "Pick Up";
				this.costToSellLabel.transform.localScale = new Vector3(28, 28, 1);
				this.costToSellLabel.transform.localPosition = new Vector3(-151, -44, 0);
			}
		} else {
			// Booster-selection mode hides every normal control, including all three tips, and
			// shows the booster buttons plus the "None" button.
			if(this.selectedPlaceable.GetComponent<SimpleDefender>()) {
				SimpleDefender simpleDefender = this.selectedPlaceable.GetComponent<SimpleDefender>();

			this.boosterTutorialArrow.gameObject.SetActive(false);
				this.upgradeButton.gameObject.SetActive(false);
				this.costToUpgradeLabel.gameObject.SetActive(false);
				this.rageLabel.gameObject.SetActive(false);
				this.rageFillShield.gameObject.SetActive(false);
				this.lockSprite.gameObject.SetActive(false);
				this.statsLabel.gameObject.SetActive(false);
				this.statsValueLabel.gameObject.SetActive(false);
				this.statsBackground.gameObject.SetActive(false);
				this.sellButton.gameObject.SetActive(false);
				this.costToSellLabel.gameObject.SetActive(false);
				this.helpBoosterLabel.gameObject.SetActive(false);
				this.helpUpgradeLabel.gameObject.SetActive(false);
				this.helpSellLabel.gameObject.SetActive(false);

				foreach(UIButton b in this.boosterButtons) {
					b.gameObject.SetActive(true);
				}
				this.boosterButtonNone.gameObject.SetActive(true);

				// Each booster slot shows its icon if the player owns that booster, has the
				// trial-play flag for it, or owns all boosters; otherwise it shows the "None"
				// icon.
				if(PlayerPrefsX.GetBool("OwnsBoosterDamage") || PlayerPrefsX.GetBool("Config_TrialPlay_DamageBooster", false) || PlayerPrefsX.GetBool("OwnsAllBoosters"))
					this.boosterDamageBg.spriteName = "Icon_Booster_2xDamage";
				else
					this.boosterDamageBg.spriteName = "Icon_Booster_None";
				if(PlayerPrefsX.GetBool("OwnsBoosterHealth") || PlayerPrefsX.GetBool("Config_TrialPlay_HealthBooster", false) || PlayerPrefsX.GetBool("OwnsAllBoosters"))
					this.boosterHealthBg.spriteName = "Icon_Booster_2xHealthCharge";
				else
					this.boosterHealthBg.spriteName = "Icon_Booster_None";
				if(PlayerPrefsX.GetBool("OwnsBoosterArmor") || PlayerPrefsX.GetBool("Config_TrialPlay_ArmorBooster", false) || PlayerPrefsX.GetBool("OwnsAllBoosters"))
				this.boosterArmorBg.spriteName = "Icon_Booster_2xArmor";
				else
				this.boosterArmorBg.spriteName = "Icon_Booster_None";
				if(PlayerPrefsX.GetBool("OwnsBoosterCoins") || PlayerPrefsX.GetBool("Config_TrialPlay_CoinBooster", false) || PlayerPrefsX.GetBool("OwnsAllBoosters"))
				this.boosterCoinsBg.spriteName = "Icon_Booster_2xGold";
				else
				this.boosterCoinsBg.spriteName = "Icon_Booster_None";
				if(PlayerPrefsX.GetBool("OwnsBoosterRage") || PlayerPrefsX.GetBool("Config_TrialPlay_RageBooster", false) || PlayerPrefsX.GetBool("OwnsAllBoosters"))
				this.boosterRageBg.spriteName = "Icon_Booster_2xRageCharge";
				else
				this.boosterRageBg.spriteName = "Icon_Booster_None";
				// Unlike the others, the points booster is not purchase-based: it shows when
				// zoneNum is 1 or more, or in Replay.
				if(this.zoneNum >= 1 || AppManager.instance.startGameType == AppManager.StartGameType.Replay)
				this.boosterPointsBg.spriteName = "Icon_Booster_2xPoints";
				else
				this.boosterPointsBg.spriteName = "Icon_Booster_None";

				// All tints are reset to white first so that only the booster equipped now is
				// darkened to 0.3 gray. A defender whose booster is Off dims none of them.
				this.boosterDamageBg.color = this.boosterArmorBg.color = this.boosterRageBg.color = this.boosterCoinsBg.color = this.boosterPointsBg.color = this.boosterHealthBg.color = Color.white;

			switch(simpleDefender.boosterType) {
			case GameDefs.BoosterType.Off:
					break;

				case GameDefs.BoosterType.Armor:
					this.boosterArmorBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;

				case GameDefs.BoosterType.Health:
					this.boosterHealthBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;

				case GameDefs.BoosterType.Rage:
					this.boosterRageBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;

				case GameDefs.BoosterType.Money:
					this.boosterCoinsBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;

				case GameDefs.BoosterType.Points:
					this.boosterPointsBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;

				case GameDefs.BoosterType.Damage:
					this.boosterDamageBg.color = new Color(0.3f, 0.3f, 0.3f);
					break;
				}

			}

		}
	}

	/// <summary>
	/// Swipes are received but trigger nothing beyond the lock check.
	/// </summary>
	private void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		if(this.lockInput)
			return;
	}
	/// <summary>
	/// Ignored while input is locked, with more than one touch, or while a drag is already running.
	/// Nothing happens unless placeableBeingPlaced has been set beforehand.
	/// </summary>
	private void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
		if(this.lockInput)
			return;

		if(FingerGestures.Touches.Count > 1)
			return;

		if(this.draggingPlaceableBegan)
			return;

		if(this.placeableBeingPlaced) {
			TweenAlpha.Begin(this.defPanel.gameObject, 0.3f, 0);
			TweenAlpha.Begin(this.trapPanel.gameObject, 0.3f, 0);
			TweenAlpha.Begin(this.trapChargePanel.gameObject, 0.6f, 0);
			TweenAlpha.Begin(this.powerChargePanel.gameObject, 0.6f, 0);
			TweenAlpha.Begin(this.powerPanel.gameObject, 0.3f, 0);
			TweenAlpha.Begin(this.powerLabelPanel.gameObject, 0.3f, 0);
			TweenAlpha.Begin(this.trapLabelPanel.gameObject, 0.3f, 0);
			TweenAlpha.Begin(this.shieldPanel.gameObject, 0.3f, 0);

				// Setting this flag lets DragMove and DragEnd act and blocks a second spawn. The
				// copy comes from the standard pool at (-100, 0, -100) and stays there until the
				// first move sets its place.
				draggingPlaceableBegan = true;

				SpawnPool pool = PoolManager.Pools["Pool_Standard"];
				Transform prefabToSpawn = this.placeableBeingPlaced.transform;
				Transform instance = pool.Spawn(prefabToSpawn, new Vector3(-100, 0, -100), Quaternion.identity);
				this.currentPlaceable = instance.gameObject.GetComponent<Placeable>();
				this.currentPlaceable.StartPlaceMode();
		}
	}
	/// <summary>
	/// Casts a ray from the main camera through the finger, up to 500 units, against the
	/// GroundPlane layer only. The first hit returned becomes the new spot, and with no hit the
	/// placeable stays where it was.
	/// </summary>
	private void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		if(this.lockInput)
			return;
		if(FingerGestures.Touches.Count > 1)
			return;

		if(!this.draggingPlaceableBegan)
			return;

		if(this.currentPlaceable) {
			Ray ray = Camera.main.ScreenPointToRay(fingerPos);
			RaycastHit[] rch = Physics.RaycastAll(ray, 500, 1 << LayerMask.NameToLayer("GroundPlane"));
			if(rch.Length > 0) {
				this.currentPlaceable.SetPlace(rch[0].point + new Vector3(0, 0, 0));
			}
		}
	}
	/// <summary>
	/// Ends only a drag that DragBegin started, and drops with the default valid = true.
	/// </summary>
	private void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos) {
		if(this.lockInput)
			return;

		if(FingerGestures.Touches.Count > 1)
			return;

		if(!this.draggingPlaceableBegan)
			return;
		this.DropPlaceable();
	}

    /// <summary>
    /// Runs for every touch before any gesture. While input is locked, touches pass only during
    /// IntroCinema. A touch on an NGUI collider is rejected unless it is tagged "defenderIcon", so
    /// a drag can start from a defender icon. Touches that miss the UI pass through to the game.
    /// </summary>
    bool ShouldProcessTouch(int fingerIndex, Vector2 position) {
		if(this.lockInput && this.state != GameManager.State.IntroCinema)
			return false;
		Ray ray = NGUI_InGameCamera.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		RaycastHit rh;
		if(Physics.Raycast(ray, out rh, float.PositiveInfinity, 1 << LayerMask.NameToLayer("NGUI"))) {
			if(rh.collider.gameObject.tag == "defenderIcon")
				return true;

			return false;
		}
		return true;
	}

	/// <summary>
	/// Order matters here: the touch filter, audio, time scale and camera effects are set up first,
	/// and the state machine starts last through RestartGame and NextState.
	/// </summary>
	void Start() {
		FingerGestures.GlobalTouchFilter = new FingerGestures.GlobalTouchFilterDelegate(ShouldProcessTouch);

		this.lensFlares.SetActive(true);

		if(this.showDebugButtonsAtStart) {
			foreach(UIButton button in this.debugButtons) {
				button.gameObject.SetActive(true);
			}
		}

		foreach(GameObject ceil in this.ceilings)
			ceil.SetActive(false);

		lodVignette = true;

		// "n0" adds group separators with no decimals; for example, 12345 shows as "12,345" under
		// an English culture.
		this.gemCountLabel.text = AppManager.instance.gemBalance.ToString("n0");
		this.gemLabel.text = AppManager.instance.gemBalance.ToString("n0");


		// Volumes default to 1.0 (full) when no preference has been saved.
		AudioController.SetCategoryVolume("Music", PlayerPrefsX.GetFloat("MusicVolume", 1.0f));
		AudioController.SetCategoryVolume("SFX", PlayerPrefsX.GetFloat("EffectsVolume", 1.0f));

		// Time.timeScale is global and outlives scene loads, so it is reset to normal speed here.
		Time.timeScale = 1;

		this.vignette = Camera.main.GetComponent<Vignetting>();
		this.grayscaleEffect = Camera.main.GetComponent<GrayscaleEffect>();
		this.twirlEffect = Camera.main.GetComponent<TwirlEffect>();
		this.noiseEffect = Camera.main.GetComponent<NoiseEffect>();
		this.fisheyeEffect = Camera.main.GetComponent<Fisheye>();

		iTween.CameraFadeAdd();
		iTween.CameraFadeFrom(1, 0);

		StartCoroutine("toastPump");

		this.state = GameManager.State.RestartGame;
		this.NextState();
	}

	/// <summary>
	/// Does nothing unless a placeable exists and a drag began. Passing valid = false forces a
	/// rejection. For a trap, isPlacementValid is cleared before StopPlaceMode runs.
	/// </summary>
	void DropPlaceable(bool valid = true) {
		if(this.currentPlaceable && draggingPlaceableBegan) {
			if(this.currentPlaceable.GetComponent<SimpleTrap>() == null) {
				currentPlaceable.StopPlaceMode();
			} else {

				if(!valid) {
					currentPlaceable.isPlacementValid = false;
					currentPlaceable.StopPlaceMode();
				} else {
					currentPlaceable.StopPlaceMode();
				}

			}

			// The tutorial places the unit for free. Outside the tutorial, the cost is deducted
			// for any valid placement before its type is checked, so traps and defenders are both
			// charged here.
			if(this.currentPlaceable.isPlacementValid && valid) {
				if(tutorial.gameObject.activeSelf) {
					syncUI(true, 0.6f);

					AddDefender(this.currentPlaceable.GetComponent<SimpleDefender>());
				} else {
					this.currentMoney -= currentPlaceable.getCost();

					syncUI(true, 0.6f);

					if(this.currentPlaceable.GetComponent<SimpleDefender>()) {
						AddDefender(this.currentPlaceable.GetComponent<SimpleDefender>());
						AudioController.Play("coin3");
					} else if(this.currentPlaceable.GetComponent<SimpleTrap>() && !this.currentPlaceable.GetComponent<SimpleTrap>().canceled) {
						// Each trap placed uses up one stored charge, kept under its ES2ID key.
						// For example, a NumTarPuddles count of 3 becomes 2, and the matching trap
						// or power charge button then starts blocking.
						int numInactive = PlayerPrefsX.GetInt(this.currentPlaceable.GetComponent<SimpleTrap>().ES2ID);
						numInactive -= 1;
						PlayerPrefsX.SetInt(this.currentPlaceable.GetComponent<SimpleTrap>().ES2ID, numInactive);
						updateTrapSaves(false);

						switch(this.currentPlaceable.GetComponent<SimpleTrap>().ES2ID) {
							case "NumProximityMines":
							trapChargeButtons[0].startBlocking();
							break;
							case "NumTarPuddles":
							trapChargeButtons[1].startBlocking();
							break;
							case "NumZombieTraps":
							trapChargeButtons[2].startBlocking();
							break;
							case "NumFlashBangs":
							powerChargeButtons[0].startBlocking();
							break;
							case "NumFireRains":
							powerChargeButtons[1].startBlocking();
							break;
							case "NumNukes":
							powerChargeButtons[2].startBlocking();
							break;
						}
						syncUI(false, 0.6f);

						// The toast only warns; the trap is already in place. It shows when
						// currentTraps has reached MAX_TRAPS_IN_PLAY and this trap is a limited
						// one.
						if(this.currentTraps.Count >= MAX_TRAPS_IN_PLAY && this.currentPlaceable.GetComponent<SimpleTrap>().limited)
							this.showToastMessage("Traps are limited to " + MAX_TRAPS_IN_PLAY + " at a time", null, false, null, 0f);

					}
				}
			} else {
				// Not Valid
				PoolManager.Pools["Pool_Standard"].Despawn(this.currentPlaceable.transform);
				// A rejected unit goes back to the pool. The selection is saved in
				// prevSelectedPlaceable and then cleared.
				this.prevSelectedPlaceable = this.selectedPlaceable;
				this.selectedPlaceable = null;
			}

			// Listeners hear about the end of place mode whether the drop succeeded or not.
			if(this.onPlaceModeStopped != null)
				this.onPlaceModeStopped();

				// Trap and power panels come back only outside the tutorial, and shieldPanel is
				// not reactivated here. The alpha tweens below reverse the drag-begin fade in
				// 0.1–0.15 s.
				this.defPanel.gameObject.SetActive(true);
				if( tutorial.gameObject.activeSelf == false ) {
					this.trapPanel.gameObject.SetActive(true);
					this.trapChargePanel.gameObject.SetActive(true);
					this.powerChargePanel.gameObject.SetActive(true);
					this.powerPanel.gameObject.SetActive(true);
					this.powerLabelPanel.gameObject.SetActive(true);
					this.trapLabelPanel.gameObject.SetActive(true);
				}

			TweenAlpha.Begin(this.defPanel.gameObject, 0.15f, 1f);
			TweenAlpha.Begin(this.trapPanel.gameObject, 0.15f, 1f);
			TweenAlpha.Begin(this.trapChargePanel.gameObject, 0.1f, 1f);
			TweenAlpha.Begin(this.powerChargePanel.gameObject, 0.1f, 1f);
			TweenAlpha.Begin(this.powerPanel.gameObject, 0.15f, 1f);
			TweenAlpha.Begin(this.powerLabelPanel.gameObject, 0.15f, 1f);
			TweenAlpha.Begin(this.trapLabelPanel.gameObject, 0.15f, 1f);
			TweenAlpha.Begin(this.shieldPanel.gameObject, 0.15f, 1f);

			// Sets a placed defender's starting facing. Four 3-unit linecasts at 1 unit of height
			// along ±z and ±x, against layer mask 1024, add up the normals of the walls they hit.
			// The total points away from nearby walls.
			if((valid) && this.currentPlaceable.GetComponent<SimpleDefender>()) {
				RaycastHit rh = new RaycastHit();
				Vector3 lookTarget = new Vector3(0, 0, 0);

				// Check on every side to make sure there's not
				// a wall in the way

				if(Physics.Linecast(	this.currentPlaceable.transform.position + new Vector3(0, 1, 0),
									this.currentPlaceable.transform.position + new Vector3(0, 1, 3),
									out rh,
									1024)
					) {
					lookTarget += rh.normal;
				}
				if(Physics.Linecast(	this.currentPlaceable.transform.position + new Vector3(0, 1, 0),
									this.currentPlaceable.transform.position + new Vector3(0, 1, -3),
									out rh,
									1024)
					) {
					lookTarget += rh.normal;
				}
				if(Physics.Linecast(	this.currentPlaceable.transform.position + new Vector3(0, 1, 0),
									this.currentPlaceable.transform.position + new Vector3(3, 1, 0),
									out rh,
									1024)
					) {
					lookTarget += rh.normal;
				}
				if(Physics.Linecast(	this.currentPlaceable.transform.position + new Vector3(0, 1, 0),
									this.currentPlaceable.transform.position + new Vector3(-3, 1, 0),
									out rh,
									1024)
					) {
					lookTarget += rh.normal;
				}

				// Adds the offset to the first entrance under Nav_Entrances that has a clear line.
				// The offset is not normalized, so a far entrance outweighs wall normals. For
				// example, a wall normal of (0,0,-1) plus an entrance at (5,0,-5) gives (5,0,-6).
				GameObject nav_entrances = GameObject.Find("Nav_Entrances");
				foreach(Transform entrance in nav_entrances.transform) {
					if(!Physics.Linecast(	this.currentPlaceable.transform.position + new Vector3(0, 1, 0),
										entrance.transform.position + new Vector3(0, 1, 0),
										out rh,
										1024)
						) {
						lookTarget += (entrance.transform.position - this.currentPlaceable.transform.position);
						break;
					}
				}

				// If nothing was hit and no entrance is visible, the defender faces -z. Otherwise
				// it turns only when more than about 11.5° off, which is where the dot product
				// falls below 0.98.
				if(lookTarget == Vector3.zero) {
					lookTarget = new Vector3(0, 0, -1);
					iTween.LookTo(	this.currentPlaceable.gameObject,
									iTween.Hash(	"name", "initialrotate",
													"looktarget", this.currentPlaceable.transform.position + lookTarget,
													"time", 0.15f,
													"easeType", iTween.EaseType.easeInOutQuad)
						);
				} else {
					lookTarget.Normalize();

					if(	Vector3.Dot(lookTarget, this.currentPlaceable.transform.forward) < 0.98f
						) {
						iTween.LookTo(	this.currentPlaceable.gameObject,
										iTween.Hash(	"name", "initialrotate",
														"looktarget", this.currentPlaceable.transform.position + lookTarget,
														"time", 0.15f,
														"easeType", iTween.EaseType.easeInOutQuad)
							);
					}
				}

			}

			// Clears the shared drag state so the next drag begin can run. A new drag also needs
			// placeableBeingPlaced to be set again.
			this.draggingPlaceableBegan = false;
			this.placeableBeingPlaced = null;
			this.currentPlaceable = null;
		}
	}

	/// <summary>
	/// Tween callbacks that show running totals. Score and money get group separators, while bonus
	/// money is shown plain.
	/// </summary>
	void tweenOnUpdateScoreCallBack(int newValue) {
		this.scoreLabel.text = newValue.ToString("n0");
	}
	void tweenOnUpdateMoneyCallBack(int newValue) {
		this.moneyLabel.text = newValue.ToString("n0");
	}
	void tweenOnUpdateBonusMoneyCallBack(int newValue) {
		this.bonusMoneyLabel.text = newValue.ToString();
	}
}
