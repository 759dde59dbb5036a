/*
 * Runs the in-game screen of a night. It turns GameCommand button presses into state changes,
 * confirmation dialogs, store tab switches and scene exits. It turns FingerGestures touches into
 * defender and trap selection, bonus-wave taps and the intro cinema's skip button. OnCommand is
 * the hub: each confirm dialog reuses one confirmPanel and rewrites its buttons' commands, so the
 * player's answer comes back into OnCommand as another command. The tap handler sets
 * selectedPlaceable; DeselectCurrentSelection or DefenderHelp clears it, and each of these fades
 * the HUD panels out or back in. Time.timeScale is written by several commands, so pause dialogs,
 * fast forward and exits each overwrite the last value set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Utils;

public partial class GameManager : MonoBehaviour {

	// Traps out at once; also the number of the intro cinema's spawners (Spawner_IntroCinema1..3).
	private const int MAX_TRAPS_IN_PLAY = 3;

	/// <summary>
	/// Cached scene instance, filled lazily by the instance getter.
	/// </summary>
	private static GameManager _instance;

	/// <summary>
	/// Lazy singleton lookup. Unity's overloaded bool test also treats a destroyed GameManager as
	/// missing, so the scene is searched again. FindObjectOfType returns null when no GameManager
	/// exists, and so does this getter.
	/// </summary>
	public static GameManager instance {
		get {
			if (!_instance) {
				_instance = (GameManager)FindObjectOfType(typeof(GameManager));
			}
			return _instance;
		}
	}

	private State _state;
	private State _prevState;

	/// <summary>
	/// Every assignment moves the old value into _prevState, even when the new value is the same.
	/// Two assignments in a row, as SkipCinema's state change followed by NextState, leave
	/// _prevState holding the first of them.
	/// </summary>
	private State state {
		get {
			return _state;
		}
		set {
			_prevState = _state;
			_state = value;
		}
	}

	/// <summary>
	/// Events raised from this class are null-checked before they are invoked, since a subscriber
	/// list can be empty.
	/// </summary>
	public event OnDefenderRelievedDelegate onDefenderRelieved;
	public event OnDefenderSelectedDelegate onDefenderSelected;
	public event OnDefenderUpgradedDelegate onDefenderUpgraded;
	public event OnEntranceRevealedDelegate onEntranceRevealed;
	public event OnPlaceModeStartedDelegate onPlaceModeStarted;
	public event OnPlaceModeStoppedDelegate onPlaceModeStopped;
	public event OnStateEnterDelegate onStateEnter;
	public event OnStateExitDelegate onStateExit;
	public event OnWaveWonDelegate onWaveWon;

	// Scene references, set in the scene.
	public Camera cinemaCam;
	public Camera mainCam;
	public Camera NGUI_AwardMenuCamera;
	public Camera NGUI_BonusWaveCamera;
	public Camera NGUI_GameMessageCamera;
	public Camera NGUI_InGameCamera;
	public Camera NGUI_PauseMenuCamera;
	public Camera NGUI_UpgradeCamera;
	public UIPanel confirmPanel;
	public UIPanel defPanel;
	public UIPanel NGUI_AwardPanel;
	public UIPanel NGUI_GemBonusPanel;
	public UIPanel NGUI_PausePanel;
	public UIPanel NGUI_StorePanel;
	public UIPanel NGUI_SubStorePanel;
	public UIPanel NGUI_UpgradePanel;
	public UIPanel NGUI_WaveSaverPanel;
	public UIPanel NGUI_ZoneCompletePanel;
	public UIPanel NGUI_ZoneContinuePanel;
	public UIPanel NGUI_ZoneLostPanel;
	public UIPanel okPanel;
	public UIPanel powerChargePanel;
	public UIPanel powerLabelPanel;
	public UIPanel powerPanel;
	public UIPanel scoreTablePanel;
	public UIPanel shieldPanel;
	public UIPanel signPanel;
	public UIPanel storePanelBoosters;
	public UIPanel storePanelElites;
	public UIPanel storePanelGems;
	public UIPanel storePanelItems;
	public UIPanel toastPanel;
	public UIPanel topPanel;
	public UIPanel trapChargePanel;
	public UIPanel trapLabelPanel;
	public UIPanel trapPanel;
	public GameWonPanel gameWonPanel;
	public NightTitlePanel nightTitlePanel;
	public UILabel awardDescLabel;
	public UILabel awardDescLabel2;
	public UILabel awardPrice;
	public UILabel awardStats;
	public UILabel awardTitleLabel;
	public UILabel awardTitleLabel2;
	public UILabel bonusMoneyLabel;
	public UILabel boosterLabel;
	public UILabel breachLabel;
	public UILabel cancelButtonText;
	public UILabel confirmationMessage;
	public UILabel confirmButtonText;
	public UILabel costToSellLabel;
	public UILabel costToUpgradeLabel;
	public UILabel defenderCountLabel;
	public UILabel gemCountLabel;
	public UILabel gemLabel;
	public UILabel helpBoosterLabel;
	public UILabel helpSellLabel;
	public UILabel helpUpgradeLabel;
	public UILabel mobStopperLabel;
	public UILabel moneyLabel;
	public UILabel okMessage;
	public UILabel pauseQuitLabel;
	public UILabel[] powerLabels;
	public UILabel rageLabel;
	public UILabel scoreLabel;
	public UILabel statsLabel;
	public UILabel statsValueLabel;
	public UILabel toastLabel;
	public UILabel[] trapLabels;
	public UILabel waveLabel;
	public UILabel waveSaverText;
	public UISprite awardSprite;
	public UISprite awardSprite2;
	public UISprite awardSprite3;
	public UISprite boosterArmorBg;
	public UISprite boosterCoinsBg;
	public UISprite boosterDamageBg;
	public UISprite boosterHealthBg;
	public UISprite boosterPointsBg;
	public UISprite boosterRageBg;
	public UISprite boosterSprite;
	public UISprite boosterTutorialArrow;
	public UISprite callWaveFill;
	public UISprite coinSprite;
	public UISprite[] defShieldSprites;
	public UISprite gemSprite;
	public UISprite lockSprite;
	public UISprite loseTipSign;
	public UISprite minimapBaseSprite;
	public UISprite rageFillShield;
	public UISprite sellButtonBackground;
	public UISprite shieldSprite;
	public UISprite signTip;
	public UISprite statsBackground;
	public UISprite toastBackground;
	public UISprite toastPic;
	public UISprite upgradeButtonBackground;
	public UISprite waveSprite;
	public UIButton boosterButton;
	public UIButton boosterButtonNone;
	public UIButton[] boosterButtons;
	public UIButton callWaveButton;
	public UIButton cancelButton;
	public UIButton confirmButton;
	public UIButton[] debugButtons;
	public UIButton pauseButton;
	public UIButton sellButton;
	public UIButton skipCinemaButton;
	public UIButton speedButton;
	public UIButton upgradeButton;
	public PlaceableButton[] defButtons;
	public PlaceableButton[] powerButtons;
	public PlaceableButton[] trapButtons;
	public ChargeIcon[] powerChargeButtons;
	public ChargeIcon[] trapChargeButtons;
	public DefButtonBackground[] defButtonBgs;
	public Tutorial tutorial;
	public iTweenTitle titleMessage;
	public EntranceInfo[] entrances;
	public MinimapZone greatRoomMinimapZone;
	public MinimapZone[] minimapZones;
	public OcclusionList[] zoneOcclusions;
	public BonusRound[] bonusRounds;
	public UIAtlas extensionAtlas;
	public UIFont whiteArmy;
	public GameObject[] blackBoxes;
	public GameObject[] ceilings;
	public GameObject defenderDeathEffect;
	public GameObject frontDoorBlocker;
	public GameObject introMine;
	public GameObject introMineArmed;
	public GameObject introMineTriggered;
	public GameObject lensFlares;
	public GameObject rangeMesh;
	public GameObject[] roofs;
	public GameObject[] spawnGroupEast;
	public GameObject[] spawnGroupNorth;
	public GameObject[] spawnGroupSouth;
	public GameObject[] spawnGroupWest;
	public GameObject[] stairTargets;
	public GameObject unlockContainer;
	public GameObject unlockContainer2;
	public GameObject zombieMob;
	public GameObject zombieSpawnerPrefab;
	public Transform bloodPuddles;
	public Transform boosterArmorActivateEffect;
	public Transform boosterArmorEffect;
	public Transform boosterDamageActivateEffect;
	public Transform boosterDamageEffect;
	public Transform boosterHealthActivateEffect;
	public Transform boosterHealthEffect;
	public Transform boosterMoneyActivateEffect;
	public Transform boosterMoneyEffect;
	public Transform boosterPointsActivateEffect;
	public Transform boosterPointsEffect;
	public Transform boosterRageActivateEffect;
	public Transform boosterRageEffect;
	public Transform coinBonus2x;
	public Transform coinBonusLargeEffect;
	public Transform coinBonusSmallEffect;
	public Transform coinEffect;
	public Transform confettiEffect;
	public Transform gib;
	public Transform gibBlood;
	public Transform lightPulseEffect;
	public Transform rageActiveEffect;
	public Transform rageArmedEffect;
	public Transform rageEngageEffect;
	public Transform selectedEffect;
	public Transform upgradeEffect;

	// Tuning values and debug switches.
	public bool alwaysShowDefenders;
	public bool alwaysShowHealth;
	public float attackGoalIgnoreDistance = 3f;
	public float defenderMinCloseness = 2f;
	public float defenderRageRechargeAmount = 1f;
	public float defenderRageRechargeRate = 1f;
	public float defenderRechargeAmount = 1f;
	public float defenderRechargeRate = 1f;
	public float fireSpreadRadius = 3f;
	public bool neverLose;
	public bool showDebugButtonsAtStart;
	public float trapMinCloseness = 2f;
	public bool unlockAllWeapons;
	public float zombieMinCloseness = 2f;
	public float zombieSpeedScale = 1f;

	// The night's state.
	private UIAnchor anchorToMove;
	private List<GameDefs.AwardScreen> awardScreenQueue = new List<GameDefs.AwardScreen>();
	private AwardState awardState;
	private int bonusMoney;
	private bool closeStore;
	private int currentAwardScreen;
	/// <summary>
	/// Tap selection scans currentDefenders and currentTraps and skips entries whose GameObject is
	/// inactive. Bonus-wave taps scan currentZombies.
	/// </summary>
	public List<SimpleDefender> currentDefenders = new List<SimpleDefender>();
	public int currentFloorLayerMask;
	public int currentMoney;
	public int currentNavMeshLayerMask;
	private Placeable currentPlaceable;
	private List<ZombieSpawner> currentSpawners = new List<ZombieSpawner>();
	public List<SimpleTrap> currentTraps = new List<SimpleTrap>();
	public List<SimpleSeeker> currentZombies = new List<SimpleSeeker>();
	private float defenderRageRechargeTime;
	private float defenderRechargeTime;
	public int defendersLostThisZone;
	private int defendersSoldThisZone;
	private bool delayZoneStart;
	private bool draggingPlaceableBegan;
	private bool enableVigTex;
	/// <summary>
	/// Read and written outside the code shown here.
	/// </summary>
	private EntranceInfo entranceInfo;
	private bool fastForward;
	private List<EntranceInfo> firstWaveEntrances;
	private Fisheye fisheyeEffect;
	private string gameOverMessage;
	private GrayscaleEffect grayscaleEffect;
	public bool inBonusWave;
	private bool inBoosterSelection;
	private Transform introMineArmedEffectInstance;
	private int lastAwardScreen;
	private bool lockInput;
	private float lodVigIntensity;
	private bool lodVignette;
	private int moneyEarnedThisZone;
	private NoiseEffect noiseEffect;
	private int numZombiesBreachedThisWave;
	private int numZombiesBreachedThisZone;
	private List<GameObject> openEntrancesForBonusWave;
	private bool paused;
	private Placeable placeableBeingPlaced;
	private bool playedPerfectBounusWave;
	private Placeable prevSelectedPlaceable;
	private bool readyForFirstWave;
	private float refreshPanelTimer;
	private int scoreThisZone;
	public Placeable selectedPlaceable;
	private bool showStore;
	private Vector3 storeSpringTo;
	private TwirlEffect twirlEffect;
	private Vignetting vignette;
	private bool waitForiTween;
	/// <summary>
	/// Public counters for the current night, readable by other components.
	/// </summary>
	public int waveNum;
	private int waveNumOnDeath;
	private float zombieBreachTimer;
	private int zombiesKilledThisZone;
	public int zoneNum;
	private ZoneState zoneState;

	// The store tabs and where each was scrolled to, the flash sprite and the blood effect.
	public UISprite storeTabBoosters;
	public UISprite storeTabGems;
	public UISprite storeTabElites;
	public UISprite storeTabItems;
	/// <summary>
	/// The start value matches the x that OpenStoreFromTip computes for slot 1 (1 * -365). Each tab
	/// keeps its own value, so switching tabs returns a panel to where it was last scrolled.
	/// </summary>
	public float lastGemsPanelX = -365f;
	public float lastItemsPanelX = -365f;
	public float lastBoostersPanelX = -365f;
	public float lastElitesPanelX = -365f;
	public UISprite flashSprite;
	public Transform bloodSplatEffect;
	/// <summary>
	/// Queue of pending toast messages, handled outside the code shown here.
	/// </summary>
	private Queue<ToastMessage> toastQ = new Queue<ToastMessage>();

	
	/// <summary>
	/// Dispatches every command from the UI buttons. The command is tested against each case in
	/// order; an unmatched command does nothing. param is used only by OpenStoreFromTip. Several
	/// cases call OnCommand again, either directly or by rewriting confirmButton and cancelButton
	/// so that the next press sends a different command.
	/// </summary>
	public void OnCommand( GameCommandEnum command, int param ) {
		if ( command == GameCommandEnum.EnterMainMenu ) {
			state = State.MainMenu;
		} else if ( command == GameCommandEnum.EnterOptionsMenu ) {
			state = State.OptionsMenu;
		} else if ( command == GameCommandEnum.EnterPauseMenu ) {
			paused = true;
		} else if ( command == GameCommandEnum.ResumeGame ) {
			paused = false;
		} else if ( command == GameCommandEnum.ToggleSpeed ) {
			// The flag alone decides the new speed: on gives a timeScale of 2, off gives 1. The
			// button sprite is updated and the click sound plays on both.
			fastForward = !fastForward;
			if ( fastForward ) {
				changeSpeed( true, true, true );
			} else {
				changeSpeed( false, true, true );
			}
		} else if ( command == GameCommandEnum.SwitchToGemsPanel ) {
			// The order matters. saveStoreTabPosition must read the outgoing panel before
			// NGUI_SubStorePanel is reassigned, and storeTabSwitch must run after, because it
			// marks the incoming tab and springs it to its saved x.
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelGems;
		    storePanelGems.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToElitesPanel ) {
			saveStoreTabPosition();
			storePanelGems.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelElites;
		    storePanelElites.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToBoostersPanel ) {
			
			saveStoreTabPosition();
			
			storePanelElites.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelBoosters;
			storePanelBoosters.gameObject.SetActive(true);
			
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToItemsPanel ) {
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelItems;
			storePanelItems.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.RestartGame ) {
			// The confirm dialog is set up here. Confirm is rewired to send ConfirmRestart and
			// Cancel to send CancelConfirm. Alpha starts at 0 so the panel fades in over 0.3 s.
			confirmButtonText.text = "Restart";
			cancelButtonText.text = "Cancel";
			confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmRestart;
			cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
			confirmationMessage.text = "You will start over at wave 1 of this night.  Restart the night?";
			confirmPanel.alpha = 0f;
			confirmPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1.0f);
		} else if ( command == GameCommandEnum.ConfirmRestart ) {
			// StopCoroutine by string only stops coroutines that were started by string, which is
			// how delayedZoneStart is started. That keeps a pending zone start from running into
			// the restart.
			StopCoroutine("delayedZoneStart");
			titleMessage.stop();
			StartCoroutine("FadeOutConfirmPanel");
			pickupUnusedTraps();
			// The checkpoint is saved with true before the state changes to RestartGame.
			saveCheckpoint(true);
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CancelConfirm ) {
			StartCoroutine("FadeOutConfirmPanel");
		} else if ( command == GameCommandEnum.ExitGame ) {
			
			// Only the wording differs between a normal game and any other start type. Both
			// versions send ConfirmExit or CancelConfirm.
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Play ) {
				confirmButtonText.text = "Quit";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmExit;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
				confirmationMessage.text = "You will continue from this wave next time.  Save and quit?";
			} else {
				confirmButtonText.text = "Quit";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmExit;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
				confirmationMessage.text = "Your replay game will not be saved.  Quit this replay?";
			}
			
			confirmPanel.alpha = 0f;
			confirmPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1.0f);
		} else if ( command == GameCommandEnum.ConfirmExit ) {
			
			// Unused traps are picked up only in a replay before leaving.
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Replay ) {
				pickupUnusedTraps();
			}
			
			// The time scale goes back to 1 here, which undoes pause or fast forward before the
			// 0.5 s fades and the delayed scene load.
			Time.timeScale = 1.0f;
			
			iTween.Stop();
			
			AudioController.StopAll(0.5f);
			
			iTween.CameraFadeTo(iTween.Hash(
	            "amount",1,
	            "time",0.5f
	        ));
			
			// Every overlay that might be showing fades over the same 0.5 s as the camera fade.
			// The main scene loads after the same delay, so the load happens once the screen is
			// black.
			TweenAlpha.Begin(confirmPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneCompletePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(gameWonPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneLostPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_GemBonusPanel.gameObject, 0.5f, 0.0f);
			StartCoroutine(Misc.runCodeAfterDelay(0.5f, new Action(() => {
				Application.LoadLevel("mainScene");
				})));
			
		} else if ( command == GameCommandEnum.ExitGameNoConfirm ) {
			
			// Does the same as ConfirmExit, but is reached without the dialog.
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Replay ) {
				pickupUnusedTraps();
			}
			
			Time.timeScale = 1.0f;
			
			iTween.Stop();
			
			AudioController.StopAll(0.5f);
			
			iTween.CameraFadeTo(iTween.Hash(
	            "amount",1,
	            "time",0.5f
	        ));
			
			TweenAlpha.Begin(confirmPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneCompletePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(gameWonPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneLostPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_GemBonusPanel.gameObject, 0.5f, 0.0f);
			StartCoroutine(Misc.runCodeAfterDelay(0.5f, new Action(() => {
				Application.LoadLevel("mainScene");
				})));
			
		} else if ( command == GameCommandEnum.RestartGameNoConfirm ) {
			// Saves the checkpoint as a confirmed restart does. RestartReplay below changes state
			// without saving.
			saveCheckpoint(true);
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.RestartReplay ) {
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CallWave ) {
			// Only raises the flag; the wave start itself reads it elsewhere.
			readyForFirstWave = true;
		} else if ( command == GameCommandEnum.GetFreeGems ) {
			TapjoyAndroid.showOffers();
		} else if ( command == GameCommandEnum.GemTransaction ) {

		} else if ( command == GameCommandEnum.OpenStoreFromTip ) {
			GA.API.Design.NewEvent ("OpenStore:TipButton");
			NGUI_SubStorePanel.gameObject.SetActive(true);
			
			// param encodes a tab and a slot. Below 99 is the boosters tab at slot param. From 99
			// to 198 is items at param-100, from 199 to 298 elites at param-200, and from 299 to
			// 398 gems at param-300. For example, 203 opens elites at slot 3 and gives a
			// storeSpringTo x of 3 * -365 = -1095. A param of 399 or more matches no branch,
			// leaves position 0 and keeps the current tab.
			int position = 0;
			if ( param < 99 ) {
				OnCommand( GameCommandEnum.SwitchToBoostersPanel, 0 );
				position = param;
			} else if ( param < 199 ) {
				OnCommand( GameCommandEnum.SwitchToItemsPanel, 0 );
				position = param-100;
			} else if ( param < 299 ) {
				OnCommand( GameCommandEnum.SwitchToElitesPanel, 0 );
				position = param-200;
			} else if ( param < 399 ) {
				OnCommand( GameCommandEnum.SwitchToGemsPanel, 0 );
				position = param-300;
			}
			
			// Only stored here, with showStore. The nested tab switch has already started its own
			// spring to the tab's saved x.
			storeSpringTo = new Vector3( position*-365, 353.20f, -62.06f );
			
			showStore = true;
			
		} else if ( command == GameCommandEnum.OKPressed ) {
			
			StartCoroutine("FadeOutOKPanel");
			
		} else if ( command == GameCommandEnum.FacebookPostScore || command == GameCommandEnum.TwitterPostScore ) {


		} else if ( command == GameCommandEnum.UpgradeDefender ) {
			UpgradeSelectedDefender();
		} else if ( command == GameCommandEnum.ToggleBoosterRing ) {

			ToggleBoosterRing();
		} else if ( command == GameCommandEnum.RelieveDefender ) {
			RelieveSelectedDefender();
		} else if ( command == GameCommandEnum.EnterGemBonusScreen ) {
			NGUI_ZoneCompletePanel.gameObject.SetActive(false);
			NGUI_GemBonusPanel.gameObject.SetActive(true);
			NGUI_GemBonusPanel.GetComponent<GemBonusPanel>().go();
		} else if ( command == GameCommandEnum.NextAwardScreen ) {
			// Only advances the index; the award screens are shown elsewhere.
			currentAwardScreen ++;
		} else if ( command == GameCommandEnum.EnterAwardScreen ) {
			awardState = AwardState.ZoneAwards;
			NGUI_GemBonusPanel.gameObject.SetActive(false);
			NGUI_AwardPanel.gameObject.SetActive(true);
		} else if ( command == GameCommandEnum.DoWaveSave ) {
			state = State.WaveSaverEffect;
		} else if ( command == GameCommandEnum.SkipWaveSave ) {
			state = State.ReplayMenu;
		} else if ( command == GameCommandEnum.Store ) {
			showStore = true;
		} else if ( command == GameCommandEnum.CloseStore ) {
			closeStore = true;
		} else if ( command == GameCommandEnum.OpenScoreTable ) {
			// With LOD vignetting, the vignette texture is turned off while the score table is
			// open and back on when it closes.
			if ( lodVignette ) {
				enableVigTex = false;
			}
			scoreTablePanel.gameObject.SetActive(true);
		} else if ( command == GameCommandEnum.CloseScoreTable ) {
			if ( lodVignette ) {
				enableVigTex = true;
			}
			scoreTablePanel.gameObject.SetActive(false);
		} else if ( command == GameCommandEnum.SkipCinema ) {
			
			// The button hides first, then the cinema coroutine is stopped by name, which works
			// because it was started by name. State becomes SkipCinema and NextState runs at once,
			// in the same frame.
			skipCinemaButton.gameObject.SetActive(false);
			
			StopCoroutine("IntroCinemaState");
			
			state = State.SkipCinema;
			NextState();
			
		} else if ( command == GameCommandEnum.SkipTutorial ) {
			GA.API.Design.NewEvent ("SkipTutorialPrompt");
			// The dialog appears only while the stored award count is below
			// GameDefs.MAX_TUTORIAL_AWARDS. Otherwise the else branch skips at once, with the same
			// steps as ConfirmSkipTutorial.
			if ( PlayerPrefsX.GetInt("TutorialMaxAwards", 0) < GameDefs.MAX_TUTORIAL_AWARDS ) {
				NGUI_PauseMenuCamera.gameObject.SetActive(true);
				confirmButtonText.text = "Skip";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmSkipTutorial;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelSkipTutorial;
				confirmationMessage.text = "If you complete the short gameplay tutorial you'll get a special reward at the end.  Skip the tutorial anyway?";
				confirmPanel.gameObject.SetActive(true);
				// Alpha is set straight to 1, so the panel shows fully at once even though the
				// timeScale of 0 freezes gameplay while the player decides.
				confirmPanel.alpha = 1f;
				Time.timeScale = 0f;
				TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1f);
			} else {
				Time.timeScale = 1.0f;
				NGUI_InGameCamera.gameObject.SetActive(false);
				AudioController.StopMusic(0.9f);
				StartCoroutine("FadeOutConfirmPanel");
				tutorial.gameObject.SetActive(false);
				PlayerPrefsX.SetBool("Z1TutorialFinished", true);
				PlayerPrefsX.Save();
				state = State.RestartGame;
			}
			
		} else if ( command == GameCommandEnum.ConfirmSkipTutorial ) {
			GA.API.Design.NewEvent ("SkipTutorialConfirm");
			// Time scale is restored before FadeOutConfirmPanel starts. Its WaitForSeconds runs on
			// scaled time and would not finish at a timeScale of 0.
			Time.timeScale = 1.0f;
			NGUI_InGameCamera.gameObject.SetActive(false);
			AudioController.StopMusic(0.9f);
			StartCoroutine("FadeOutConfirmPanel");
			tutorial.gameObject.SetActive(false);
			// The finished flag is saved before the restart, so the restarted night no longer runs
			// the tutorial.
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.Save();
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CancelSkipTutorial ) {
			// Resets to 1 for the same reason as in ConfirmSkipTutorial, so the confirm panel can
			// finish fading and deactivate.
			Time.timeScale = 1.0f;
			StartCoroutine("FadeOutConfirmPanel");
		} else if ( command == GameCommandEnum.DefenderHelp ) {
			
			// Only acts on a current selection. It shows that placeable's help, then deselects it
			// and fades the HUD panels back in, as DeselectCurrentSelection does.
			if ( selectedPlaceable ) {
				
				selectedPlaceable.showHelp();
				selectedPlaceable.deselect();
				
				prevSelectedPlaceable = selectedPlaceable;
				
				selectedPlaceable = null;
				
				TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1f);
				TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1f);
				TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1f);
				
			}
			
		} else if ( command == GameCommandEnum.RestorePurchases ) {
			GA.API.Design.NewEvent ("RestorePurchases");

		}
	}

	
	
	/// <summary>
	/// Takes one value and feeds both intensity and blur. With LOD vignetting the value is only
	/// stored in lodVigIntensity for use elsewhere; otherwise it goes straight into the Vignetting
	/// component.
	/// </summary>
	public void VignettingPump(float newValue) {
		
		if ( lodVignette ) {
			lodVigIntensity = newValue;
		} else {
			vignette.intensity = newValue;
			vignette.blur = newValue;
		}
	}
	
	
	private void OnToggleMiniMap() {
	}
	
	private void OnSpeed5x() {
		
		
		// Sets the scale directly. The fastForward flag and the speed button sprite are left
		// unchanged.
		Time.timeScale = 5f;
	}
	

/// <summary>
/// Touch-down has two independent jobs, and neither checks lockInput. In a bonus wave it damages a
/// zombie. During the intro cinema it reveals the skip button.
/// </summary>
private void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos) {

	
	if ( inBonusWave ) {

		Ray ray = Camera.main.ScreenPointToRay(fingerPos);
		RaycastHit hit;
		// The ray reaches 500 units and hits only the GroundPlane layer. A touch that misses the
		// ground does nothing here.
		if(Physics.Raycast(ray, out hit, 500f, 1<< LayerMask.NameToLayer("GroundPlane"))) {
			


			float min = 99999f;
			SimpleSeeker closestZombie = null;
			
			foreach ( SimpleSeeker zombie in currentZombies ) {
				float tmpDist = Vector3.Distance( hit.point, zombie.transform.position );
				// The nearest zombie within 2 units of the hit point wins. With zombies at 1.5 and
				// 0.8 units, the one at 0.8 takes the damage; with none inside 2 units, nothing is
				// hit.
				if ( tmpDist <= 2f && tmpDist < min ) {
					min = tmpDist;
					closestZombie = zombie;
				}
				
			}

			if ( closestZombie ) {
				closestZombie.takeDamageInBonusWave(34f);
			}
			
		}
	}
	
	
	if ( state == State.IntroCinema ) {
		
		skipCinemaButton.gameObject.SetActive(true);
		// Fades in over 1 s each time a finger goes down during the cinema.
		TweenAlpha.Begin(skipCinemaButton.gameObject, 1.0f, 1.0f);
		
	}
	
}

private void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
{
	if ( lockInput ) {
		return;
	}
	
	// Acts only when the last finger lifts; while any touch remains, the release is ignored.
	if ( FingerGestures.Touches.Count != 0 )
		return;
	

	// A press that never turned into a drag cancels place mode. A press that did start a drag
	// leaves placeableBeingPlaced set.
	if ( !draggingPlaceableBegan ) {
		placeableBeingPlaced = null;
		if ( onPlaceModeStopped != null ) {
			onPlaceModeStopped();
		}
	}
		
}


/// <summary>
/// Apart from the lock check, a long press does nothing.
/// </summary>
private void FingerGestures_OnFingerLongPress(int fingerIndex, Vector2 fingerPos) {
	
	if ( lockInput ) {
		return;
	}
	
}

private void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos) {

	
	if ( lockInput ) {
		return;
	}
	
	// A tap counts only with no fingers still down and outside bonus waves, where touch-down
	// handles taps instead.
	if ( FingerGestures.Touches.Count != 0 )
		return;
	
	if ( inBonusWave ) {
		return;
	}

	
	Ray ray = Camera.main.ScreenPointToRay(fingerPos);
	RaycastHit hit;
	if(Physics.Raycast(ray, out hit, 500f, 1<< LayerMask.NameToLayer("GroundPlane"))) {
		
		float min = 99999f;
		Component closest = null;
		// Defenders and traps share one running minimum within 3 units of the hit point. A trap
		// replaces a defender only if strictly closer, so a tie goes to the defender.
		foreach ( SimpleDefender defender in currentDefenders ) {
			
			if ( !defender.gameObject.activeSelf )
				continue;
			
			float tmpDist = Vector3.Distance( hit.point, defender.transform.position );
			if ( tmpDist <= 3f && tmpDist < min ) {
				min = tmpDist;
				closest = defender;
			}
			
		}
		
		foreach ( SimpleTrap trap in currentTraps ) {
			
			if ( !trap.gameObject.activeSelf )
				continue;
			
			float tmpDist2 = Vector3.Distance( hit.point, trap.transform.position );
			if ( tmpDist2 <= 3f && tmpDist2 < min ) {
				min = tmpDist2;
				closest = trap;
			}
			
		}
		

		// When something is already selected, any ground tap only deselects it. Picking another
		// placeable then takes a second tap. A tap that misses the ground leaves the selection as
		// it is.
		if ( selectedPlaceable ) {
			DeselectCurrentSelection();
		} else if ( closest ) {
			var placeable = closest.GetComponent<Placeable>();
			// canSelect can refuse, and then nothing happens. The selection ring spawns 0.025
			// above the placeable so it sits just over the ground.
			if ( placeable.canSelect() ) {
				AudioController.Play("upgradeMenu");
				PoolManager.Pools["Pool_Standard"].SpawnEffect( selectedEffect, closest.transform.position + new Vector3(0f,0.025f,0f), transform.rotation, true );
				placeable.select();
				selectedPlaceable = placeable;
				
				// The HUD panels fade out over 0.05 to 0.15 s while something is selected.
				// DeselectCurrentSelection fades them back in.
				TweenAlpha.Begin(defPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapChargePanel.gameObject, 0.15f, 0f);
				TweenAlpha.Begin(powerChargePanel.gameObject, 0.15f, 0f);
				TweenAlpha.Begin(powerPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(powerLabelPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapLabelPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(shieldPanel.gameObject, 0.05f, 0f);
				
				Vector3 vp = Camera.main.WorldToViewportPoint(placeable.transform.position);
				Vector3 distToMove = Vector3.zero;
				float distScale = 1f;
				// The nudge grows by 0.1 per unit of camera height above 12, so at a height of 17
				// the scale is 1.5.
				if ( Camera.main.transform.position.y > 12f ) {
					distScale += ( Camera.main.transform.position.y - 12f ) * 0.1f;
				}
				// A placeable near a screen edge is pulled inward by moving the camera in world x
				// and z. Right edge: at vp.x 0.9 the shift is (1 - 0.1/0.2) * 3.5 = 1.75. Left
				// edge: at vp.x 0.1 it is -(0.1/0.2) * 3.5 = -1.75. Top edge: at vp.y 0.875, z
				// gains (1 - 0.125/0.25) * 4.5 = 2.25. Bottom edge: at vp.y 0.1, z loses (0.1/0.2)
				// * 2.5 = 1.25. Each value is then multiplied by distScale.
				if ( vp.x > 0.8f ) {
					distToMove.x += (1.0f - ( 1f - vp.x ) / 0.2f) * 3.5f * distScale;
				}
				if ( vp.x < 0.2f ) {
					distToMove.x -= (0.2f - vp.x ) / 0.2f * 3.5f * distScale;
				}
				if ( vp.y > 0.75f ) {
					distToMove.z += (1.0f - ( 1f - vp.y ) / 0.25f) * 4.5f * distScale;
				}
				if ( vp.y < 0.2f ) {
					distToMove.z -= (0.2f - vp.y ) / 0.2f * 2.5f  * distScale;
				}
				
				if ( distToMove != Vector3.zero ) {
					// The camera move is tweened over 0.2 s, and only when some edge needs it.
					iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", Camera.main.transform.position + distToMove, "time", 0.2f, "easeType", iTween.EaseType.easeInOutQuad));
				}
				
				// The event fires only when the selected placeable is a defender; selecting a trap
				// raises nothing.
				if ( placeable.GetComponent<SimpleDefender>() && onDefenderSelected != null ) { 
					onDefenderSelected(selectedPlaceable.GetComponent<SimpleDefender>());
				}
				
			}
			
		}

	}

}

	/// <summary>
	/// Handlers attach to FingerGestures' static events while enabled and detach in OnDisable.
	/// Without that pairing, the static events would keep calling a disabled or destroyed manager.
	/// </summary>
	private void OnEnable() {
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
		FingerGestures.OnFingerLongPress += FingerGestures_OnFingerLongPress;
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
		AppManager.instance.onGemTransaction += onGemTransaction;
	}

	private void OnDisable() {
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
		FingerGestures.OnFingerLongPress -= FingerGestures_OnFingerLongPress;
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
		FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
		FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
		// AppManager is unsubscribed only if one can still be found, since it may be destroyed
		// first when the scene unloads.
		if (AppManager.instance) {
			AppManager.instance.onGemTransaction -= onGemTransaction;
		}
	}

	// Fast forward doubles the game's speed; updateButton shows it on the speed button, playSound clicks.
	void changeSpeed(bool fast, bool updateButton, bool playSound = false) {
		// Time.timeScale is global, so it also scales every tween, animation and WaitForSeconds
		// that uses scaled time.
		Time.timeScale = fast ? 2f : 1f;
		if (updateButton) {
			UISprite sprite = speedButton.GetComponentInChildren<UISprite>();
			if (sprite) {
				sprite.spriteName = fast ? "FastForward_On" : "FastForward_Off";
			}
		}
		if (playSound) {
			AudioController.Play("fastForward");
		}
	}

	/// <summary>
	/// Does nothing when nothing is selected. The deselected placeable is kept in
	/// prevSelectedPlaceable, and the HUD panels fade back to full alpha over 0.1 to 0.15 s.
	/// </summary>
	public void DeselectCurrentSelection() {
		if (selectedPlaceable) {
			selectedPlaceable.deselect();
			prevSelectedPlaceable = selectedPlaceable;
			selectedPlaceable = null;
			TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1.0f);
		}
	}

	// A full-screen flash of the colour at alpha a, fading out over time seconds.
	public void doFlash(float r, float g, float b, float a, float time) {
		// The sprite stays active at alpha 0 afterwards; nothing here deactivates it.
		flashSprite.gameObject.SetActive(true);
		flashSprite.color = new Color(r, g, b, a);
		TweenAlpha.Begin(flashSprite.gameObject, time, 0f);
	}

	public void playGlobalBloodSplat(Vector3 pos) {
		// Spawns from the shared "Pool_Standard" pool with no rotation.
		PoolManager.Pools["Pool_Standard"].SpawnEffect(bloodSplatEffect, pos, Quaternion.identity, true);
	}

	/// <summary>
	/// The wait matches the 0.3 s fade, so the panel is deactivated once it is invisible. Callers
	/// start it by name, and WaitForSeconds runs on scaled time.
	/// </summary>
	private IEnumerator FadeOutConfirmPanel() {
		TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		confirmPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Records the scroll x of whichever panel is current, matched by reference. If
	/// NGUI_SubStorePanel is none of the four store panels, nothing is saved.
	/// </summary>
	void saveStoreTabPosition() {
		if( NGUI_SubStorePanel == storePanelElites ) {
			lastElitesPanelX = NGUI_SubStorePanel.transform.localPosition.x;
		}
		if( NGUI_SubStorePanel == storePanelGems ) {
			lastGemsPanelX = NGUI_SubStorePanel.transform.localPosition.x;
		}
		if( NGUI_SubStorePanel == storePanelBoosters ) {
			lastBoostersPanelX = NGUI_SubStorePanel.transform.localPosition.x;
		}
		if( NGUI_SubStorePanel == storePanelItems ) {
			lastItemsPanelX = NGUI_SubStorePanel.transform.localPosition.x;
		}
	}

	/// <summary>
	/// Every tab is reset to the default sprite first, so only the current tab ends up pushed. The
	/// current panel then springs, with strength 1000, to its saved x at a fixed y and z. If
	/// NGUI_SubStorePanel matches none of the four, all tabs stay unpushed and nothing moves.
	/// </summary>
	void storeTabSwitch() {
		storeTabBoosters.spriteName = "StoreIcon_Tab_Default";
		storeTabGems.spriteName = "StoreIcon_Tab_Default";
		storeTabElites.spriteName = "StoreIcon_Tab_Default";
		storeTabItems.spriteName = "StoreIcon_Tab_Default";

		if( NGUI_SubStorePanel == storePanelElites ) {
			storeTabElites.spriteName = "StoreIcon_Tab_Pushed";
			SpringPanel.Begin( storePanelElites.gameObject, new Vector3( lastElitesPanelX, 349.54f, -60.59f ), 1000 );
		}
		if( NGUI_SubStorePanel == storePanelGems ) {
			storeTabGems.spriteName = "StoreIcon_Tab_Pushed";
			SpringPanel.Begin( storePanelGems.gameObject, new Vector3( lastGemsPanelX, 349.54f, -60.59f ), 1000 );
		}
		if( NGUI_SubStorePanel == storePanelBoosters ) {
			storeTabBoosters.spriteName = "StoreIcon_Tab_Pushed";
			SpringPanel.Begin( storePanelBoosters.gameObject, new Vector3( lastBoostersPanelX, 349.54f, -60.59f ), 1000 );
		}
		if( NGUI_SubStorePanel == storePanelItems ) {
			storeTabItems.spriteName = "StoreIcon_Tab_Pushed";
			SpringPanel.Begin( storePanelItems.gameObject, new Vector3( lastItemsPanelX, 349.54f, -60.59f ), 1000 );
		}
	}
}
