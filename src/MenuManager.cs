/*
 * Runs the title and menu screens as a chain of coroutines, one for each State value. NextState
 * builds a method name from the current state, and that coroutine slides its panel in with iTween.
 * It then waits while the state stays the same, slides the panel back out and calls NextState
 * again. OnCommand receives button commands and either assigns a new state, which ends the running
 * coroutine's wait, or drives the store tabs, the confirm dialog and the OK message box directly.
 * Start picks the first state from AppManager flags and starts the chain. createDefaultCheckpoint
 * seeds or wipes the saved progress keys in PlayerPrefsX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Each value's name plus "State" must match a private instance coroutine in this class,
	/// because NextState finds it by reflection. For example, NightSelectMenu runs
	/// NightSelectMenuState. A value with no such method leaves GetMethod returning null, and the
	/// Invoke call then throws.
	/// </summary>
	public enum State
	{
		StartMenu,
		MainMenu,
		OptionsMenu,
		StoreMenu,
		StartGame,
		NightSelectMenu,
		StartTraining
	}
	
	/// <summary>
	/// OnCommand matches these values in one if/else chain with an int parameter. A value that has
	/// no branch there, or whose branch is empty, does nothing when sent.
	/// </summary>
	public enum MenuCommandEnum
	{
		StartMenu,
		StartGame, 
		Options, 
		Store,
		RestorePurchases,
		Back, 
		NewGame,
		GameCenter,
		GameCenterLeaderboard,
		GameCenterAcheivements,
		TwitterLogin,
		FacebookLogin,
		iCloud,
		SecretButton,
		ConfirmNewGame,
		CancelConfirm,
		OKPressed,
		ContinueGame,
		ReplayGame,
		NightSelectMenu,
		OpenScoreTable,
		CloseScoreTable,
		GooglePlaySignOut,
		GetFreeGems,
		GemTransaction,
		GetSupport,
		SwitchToGemsPanel,
		SwitchToElitesPanel,
		SwitchToBoostersPanel,
		SwitchToItemsPanel,
		Training
	}
	
	/// <summary>
	/// Backing field for the lazily found singleton returned by instance.
	/// </summary>
	private static MenuManager _instance;
	/// <summary>
	/// Length in seconds of every panel slide, and also how long each state coroutine waits before
	/// going on, so the panel is deactivated only after it has left the screen.
	/// </summary>
	public float menuTransitionTime = 0.30f;
	public float onScreenYOffset = -0.25f;
	/// <summary>
	/// MainMenuState places MainPanel's anchor at this vertical offset before activating it and
	/// sliding it in.
	/// </summary>
	public float offScreenYOffset = -0.75f;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutBounce;
	public UIWidget[] loadingWidgets;
	public EffectManager rekillerText;
	public EffectManager reText;
	public GameObject shield3D;
	public GameObject banner3D;
	public UISlider musicSlider;
	public UISlider sfxSlider;
	public GameObject startButton;
	public UILabel loadingLabel;
	public UISprite defenders;
	public UIPanel subStorePanel;
	public UIPanel storePanelBoosters;
	public UIPanel storePanelElites;
	public UIPanel storePanelItems;
	public UIPanel storePanelGems;
	public UISprite storeTabBoosters;
	public UISprite storeTabGems;
	public UISprite storeTabElites;
	public UISprite storeTabItems;
	public UIPanel subNightSelectPanel;
	public GameObject fire;
	public UISprite fadePiece;
	public UISprite fadePiece2;
	public UIButton[] newGameButtons;
	public UIButton[] continueButtons;
	public UILabel playButtonText;
	/// <summary>
	/// These four fields hold the last local x of each store tab's scrolling panel.
	/// saveStoreTabPosition writes them and storeTabSwitch springs the panel back to them, so each
	/// tab reopens where it was left.
	/// </summary>
	public float lastGemsPanelX = -365f;
	public float lastItemsPanelX = -365f;
	public float lastBoostersPanelX = -365f;
	public float lastElitesPanelX = -365f;
	/// <summary>
	/// The UIAnchor that anchorMoveCallback writes to. Each state coroutine sets it right before
	/// starting its ValueTo tween, because the callback has no other way to know which panel is
	/// moving.
	/// </summary>
	private UIAnchor anchorToMove;
	public UIAnchor logoTextAnchor;
	public UIAnchor logoShieldAnchor;
	/// <summary>
	/// The state that FadeOutOKPanel assigns once the OK box has faded out. showMessageBox sets it.
	/// </summary>
	public State returnStateAfterOkPanel;

	public UIPanel confirmPanel;
	public UIButton confirmButton;
	public UIButton cancelButton;
	public UILabel confirmButtonText;
	public UILabel cancelButtonText;
	public UILabel confirmationMessage;
	public UIPanel scoreTablePanel;
	public UILabel gemCountLabel;

	public UIPanel okPanel;
	public UILabel okMessage;
	public UISprite googleGameServicesButtonBackground;
	public Camera fireCam;
	
	/// <summary>
	/// Searches the scene only when the cached reference tests false. Unity's overloaded bool check
	/// also treats a destroyed object as false, so a destroyed instance is looked up again.
	/// </summary>
	public static MenuManager instance {
		get { 
			if (!_instance) {
				_instance = (MenuManager)FindObjectOfType(typeof(MenuManager));
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Every assignment copies the old value into _prevState, even when the new value is the same.
	/// Back uses this to leave the store to whatever state opened it.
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
	
	public UIPanel GUIPanel;
	public UIPanel MainPanel; 
	public UIPanel OptionsPanel; 
	public UIPanel StartPanel; 
	public UIPanel StorePanel;
	public UIPanel NightSelectPanel;
	/// <summary>
	/// Seconds counted by Update; every 2 seconds this and the press count are zeroed.
	/// </summary>
	private float secretButtonTimer;
	/// <summary>
	/// Presses of the secret button counted in the current 2-second window; 10 plays a sound.
	/// </summary>
	private float secretPressTimes;
	private MenuManager.State _prevState;
	private MenuManager.State _state;
	public UIButton[] storeButtons;

	/// <summary>
	/// Adds iTween's camera fade object and hides the store sub-panel at zero alpha. The
	/// night-select sub-panel also starts at zero alpha so the state coroutines can fade it in.
	/// firstNightSelection is reset so the first night-select visit after each load refreshes the
	/// list.
	/// </summary>
	private void Awake()
	{
		iTween.CameraFadeAdd ();
		subStorePanel.gameObject.SetActive(false);
		subStorePanel.alpha = 0f;
		subNightSelectPanel.alpha = 0f;
		firstNightSelection = true;
	}

	/// <summary>
	/// Subscriptions pair with OnDisable. AppManager.instance must already exist when this
	/// component is enabled.
	/// </summary>
	private void OnEnable()
	{
		AppManager.instance.onGemTransaction += onGemTransaction;
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
	}

	private void OnDisable()
	{
		AppManager.instance.onGemTransaction -= onGemTransaction;
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
		GPGManager.userSignedOutEvent -= userSignedOutEvent;
	}

	/// <summary>
	/// Only the "Sign Out" label, the confirm button of the alert shown by GooglePlaySignOut, signs
	/// the player out. Cancel falls through with no effect.
	/// </summary>
	private void alertButtonClickedEvent( string clickedButton )
	{
		if( clickedButton == "Sign Out" )
		{
			PlayGameServices.signOut();
		}
	}

	/// <summary>
	/// Restores the white, signed-out icon, the same sprite OptionsMenuState picks when not signed
	/// in.
	/// </summary>
	private void userSignedOutEvent()
	{
		googleGameServicesButtonBackground.spriteName = "GoogleGameServicesIcon_White";
	}

	/// <summary>
	/// Format "n0" adds group separators and no decimals. For example, 12345 becomes "12,345" under
	/// an English culture.
	/// </summary>
	public void onGemTransaction( int gemChange, int newBalance )
	{
		gemCountLabel.text = newBalance.ToString("n0");
	}

	/// <summary>
	/// The stored and applied volume never drops below 0.001 or exceeds 1. A slider value of 0
	/// saves 0.001, and 1.2 saves 1. The value is saved immediately so Start can restore it.
	/// </summary>
	private void OnMusicVolumeChange(float value)
	{
		float val = Mathf.Clamp(value, 0.001f, 1f);
		PlayerPrefsX.SetFloat("MusicVolume", val);
		PlayerPrefsX.Save();
		AudioController.SetCategoryVolume("Music", val);
	}

	private void OnSoundEffectsVolumeChange(float value)
	{
		float val = Mathf.Clamp(value, 0.001f, 1f);
		PlayerPrefsX.SetFloat("EffectsVolume", val);
		PlayerPrefsX.Save();
		AudioController.SetCategoryVolume("SFX", val);
		// Plays a sample shot while a finger is on the slider so the new effects volume can be
		// heard. FingerGestures_OnFingerUp stops it, and the IsPlaying check stops it from
		// restarting on every slider change.
		if (FingerGestures.Touches.Count > 0 && !AudioController.IsPlaying("HandGun_L1"))
		{
			AudioController.Play("HandGun_L1");
		}
	}

// Message box with custom OK method
	public void showMessageBox(string message, State returnToState, string soundName = "achieve")
	{
		// The current state is not changed here. The running state coroutine keeps waiting, and
		// only FadeOutOKPanel applies this return state after OK is pressed.
		returnStateAfterOkPanel = returnToState;
		AudioController.Play(soundName);
		okPanel.alpha = 0f;
		okMessage.text = message;
		okPanel.gameObject.SetActive(true);
		TweenAlpha.Begin(okPanel.gameObject, 0.3f, 1f);
	}

	/// <summary>
	/// The 0.3-second wait equals the tween length, so the panel is deactivated only after it is
	/// fully transparent.
	/// </summary>
	private IEnumerator FadeOutConfirmPanel()
	{
		TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		confirmPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Run after a confirmed new game. It sets the start type to Continue so that, once OK is
	/// pressed, the StartGame state begins from the freshly reset checkpoint.
	/// </summary>
	private IEnumerator FadeOutConfirmPanelThenShowOKPanel()
	{
		TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		confirmPanel.gameObject.SetActive(false);
		AppManager.instance.startGameType = AppManager.StartGameType.Continue;
		this.showMessageBox("Game progress has been reset.  In-app purchases were not deleted.  Boosters aren't available until Night 2.", State.StartGame);
	}

	/// <summary>
	/// Assigning state here ends the wait loop of whichever state coroutine is running. That
	/// coroutine slides its panel out and calls NextState for this return state.
	/// </summary>
	private IEnumerator FadeOutOKPanel()
	{
		TweenAlpha.Begin(okPanel.gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		okPanel.gameObject.SetActive(false);
		state = returnStateAfterOkPanel;
	}

	/// <summary>
	/// Compares subStorePanel by reference with each tab panel and records the x of the one that
	/// matches. It must run before subStorePanel is reassigned, or the position would be stored
	/// under the wrong tab.
	/// </summary>
	private void saveStoreTabPosition()
	{
		if( subStorePanel == storePanelElites )
		{
			lastElitesPanelX = subStorePanel.transform.localPosition.x;
		}
		if( subStorePanel == storePanelGems )
		{
			lastGemsPanelX = subStorePanel.transform.localPosition.x;
		}
		if( subStorePanel == storePanelBoosters )
		{
			lastBoostersPanelX = subStorePanel.transform.localPosition.x;
		}
		if( subStorePanel == storePanelItems )
		{
			lastItemsPanelX = subStorePanel.transform.localPosition.x;
		}
	}

	/// <summary>
	/// Resets every tab sprite to the default look, then highlights the active tab. It springs that
	/// tab's panel to its saved x, keeping the same fixed y and z for every tab, with strength
	/// 1000.
	/// </summary>
	private void storeTabSwitch()
	{
		storeTabBoosters.spriteName = "StoreIcon_Tab_Default";
		storeTabGems.spriteName = "StoreIcon_Tab_Default";
		storeTabElites.spriteName = "StoreIcon_Tab_Default";
		storeTabItems.spriteName = "StoreIcon_Tab_Default";

		if( subStorePanel == storePanelElites )
		{
			storeTabElites.spriteName = "StoreIcon_Tab_Pushed";
			var position = new Vector3( lastElitesPanelX, 349.54f, -60.59f );
			SpringPanel.Begin( storePanelElites.gameObject, position, 1000 );
		}
		if( subStorePanel == storePanelGems )
		{
			storeTabGems.spriteName = "StoreIcon_Tab_Pushed";
			var position = new Vector3( lastGemsPanelX, 349.54f, -60.59f );
			SpringPanel.Begin( storePanelGems.gameObject, position, 1000 );
		}
		if( subStorePanel == storePanelBoosters )
		{
			storeTabBoosters.spriteName = "StoreIcon_Tab_Pushed";
			var position = new Vector3( lastBoostersPanelX, 349.54f, -60.59f );
			SpringPanel.Begin( storePanelBoosters.gameObject, position, 1000 );
		}
		if( subStorePanel == storePanelItems )
		{
			storeTabItems.spriteName = "StoreIcon_Tab_Pushed";
			var position = new Vector3( lastItemsPanelX, 349.54f, -60.59f );
			SpringPanel.Begin( storePanelItems.gameObject, position, 1000 );
		}
	}

	/// <summary>
	/// Called with a command and an int parameter whose meaning depends on the command, such as a
	/// zone index for ReplayGame and OpenScoreTable. Branches that only assign state start no
	/// coroutine here; the running state coroutine notices the change and moves on.
	/// </summary>
	public void OnCommand( MenuCommandEnum command, int param)
	{
		if( command == MenuCommandEnum.NightSelectMenu )
		{
			state = State.NightSelectMenu;
		}
		else
		if( command == MenuCommandEnum.ContinueGame )
		{
			AppManager.instance.startGameType = AppManager.StartGameType.Continue;
			state = State.StartGame;
		}
		else
		if( command == MenuCommandEnum.ReplayGame )
		{
			// The parameter is a zero-based zone, while the event label is one-based. For example,
			// param 0 logs "Replay:Zone1" and stores 0 as the replay zone.
			GA.API.Design.NewEvent("Replay:Zone" + (param+1).ToString());
			AppManager.instance.startGameType = AppManager.StartGameType.Replay;
			AppManager.instance.replayZoneNum = param;
			state = State.StartGame;
		}
		else
		if( command == MenuCommandEnum.StartMenu )
		{
			// Until the first tutorial is finished, the start button skips the main menu and goes
			// straight into the game.
			if( PlayerPrefsX.GetBool("Z1TutorialFinished", false) == false )
			{
				AppManager.instance.startGameType = AppManager.StartGameType.Continue;
				state = State.StartGame;
			}
			else
			{
				state = State.MainMenu;
			}
		}
		else
		if( command == MenuCommandEnum.Options )
		{
			state = State.OptionsMenu;
		}
		else
		if( command == MenuCommandEnum.SwitchToGemsPanel )
		{
			// Saving first stores the outgoing tab's scroll x before subStorePanel points at the
			// gems panel. The other three switch branches follow the same order.
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			subStorePanel = storePanelGems;
			storePanelGems.gameObject.SetActive(true);
			storeTabSwitch();
		}
		else
		if( command == MenuCommandEnum.SwitchToElitesPanel )
		{
			saveStoreTabPosition();
			storePanelGems.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			subStorePanel = storePanelElites;
			storePanelElites.gameObject.SetActive(true);
			storeTabSwitch();
		}
		else
		if( command == MenuCommandEnum.SwitchToBoostersPanel )
		{
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			subStorePanel = storePanelBoosters;
			storePanelBoosters.gameObject.SetActive(true);
			storeTabSwitch();
		}
		else
		if( command == MenuCommandEnum.SwitchToItemsPanel )
		{
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			subStorePanel = storePanelItems;
			storePanelItems.gameObject.SetActive(true);
			storeTabSwitch();
		}
		else if( command == MenuCommandEnum.SecretButton )
		{
			// Because Update zeroes this counter every 2 seconds no matter when presses happen,
			// all 10 presses must fall inside one such window.
			this.secretPressTimes++;
			if( secretPressTimes >= 10 )
			{
				AudioController.Play( "kungfu" );
				this.secretPressTimes = 0f;
			}
		}
		else
		if( command == MenuCommandEnum.ConfirmNewGame )
		{
			GA.API.Design.NewEvent("NewGame");
			// Order matters: achievements are cleared and the checkpoint is force-rewritten before
			// the dialog fades and the OK message appears.
			AppManager.instance.achievements.reset();
			MenuManager.createDefaultCheckpoint(true);
			StartCoroutine("FadeOutConfirmPanelThenShowOKPanel");
		}
		else
		if( command == MenuCommandEnum.CancelConfirm )
		{
			StartCoroutine("FadeOutConfirmPanel");
		}
		else
		if( command == MenuCommandEnum.OpenScoreTable )
		{
			// zoneNum is assigned before activation so the score table has the chosen zone when it
			// becomes active.
			scoreTablePanel.GetComponent<ScoreTablePanel>().zoneNum = param;
			scoreTablePanel.gameObject.SetActive(true);
		}
		else
		if( command == MenuCommandEnum.CloseScoreTable )
		{
			scoreTablePanel.gameObject.SetActive(false);
		}
		else
		if( command == MenuCommandEnum.OKPressed )
		{
			StartCoroutine("FadeOutOKPanel");
		}
		else
		if( command == MenuCommandEnum.Store )
		{
			GA.API.Design.NewEvent("OpenStore:MainMenu");
			state = State.StoreMenu;
		}
		else
		if( command == MenuCommandEnum.Training )
		{
			GA.API.Design.NewEvent("OpenTraining");
			state = State.StartTraining;
		}
		else
		if( command == MenuCommandEnum.GetSupport )
		{
			EtceteraAndroid.showEmailComposer( "support@game-studio.example", "ReKillers Support!", "\n\n" + "Android Code: " + SystemInfo.deviceUniqueIdentifier, false );
		}
		else
		if( command == MenuCommandEnum.Back )
		{
			// Priority order: if the store was opened through the gem-store flag, Back goes to
			// night select and clears the flag. Otherwise, from the store it returns to the
			// previous state, and from anything else it goes to the main menu. For example,
			// MainMenu then Store then Back gives MainMenu.
			if( AppManager.instance.showGemStore )
			{
				state = State.NightSelectMenu;
				AppManager.instance.showGemStore = false;
			}
			else
			if( state == State.StoreMenu )
			{
				state = _prevState;
			}
			else
			{
				state = State.MainMenu;
			}
		}
		else
		if( command == MenuCommandEnum.GetFreeGems )
		{
			TapjoyAndroid.showOffers();
		}
		else
		if( command == MenuCommandEnum.RestorePurchases )
		{
			GA.API.Design.NewEvent("RestorePurchases");
		}
		else
		if( command == MenuCommandEnum.NewGame )
		{
			confirmButtonText.text = "Yes";
			cancelButtonText.text = "No";
			// Rebinds what the dialog's two buttons send each time it opens, because
			// confirmPanel's buttons carry their command on a MenuCommand component.
			confirmButton.GetComponent<MenuCommand>().command = MenuCommandEnum.ConfirmNewGame;
			cancelButton.GetComponent<MenuCommand>().command = MenuCommandEnum.CancelConfirm;
			confirmationMessage.text = "[ff0000]WARNING! [ffffff]Your saved game will be deleted and all progress lost!  You will not lose in-app purchases.  Start a new game?";
			confirmPanel.alpha = 0f;
			confirmPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1f);
		}
		else
		if( command == MenuCommandEnum.GameCenterLeaderboard )
		{
			GA.API.Design.NewEvent("OpenLeaderboards");
			// Requests sign-in when the player is not signed in, then asks Play Games Services for
			// the leaderboard screen.
			if (!PlayGameServices.isSignedIn())
			{
				PlayGameServices.authenticate();
			}
			PlayGameServices.showLeaderboards();

		}
		else
		if( command == MenuCommandEnum.GameCenterAcheivements )
		{
			GA.API.Design.NewEvent("OpenAchievements");
			if (!PlayGameServices.isSignedIn())
			{
				PlayGameServices.authenticate();
			}
			PlayGameServices.showAchievements();
		}
		else
		if( command == MenuCommandEnum.TwitterLogin )
		{
		}
		else
		if( command == MenuCommandEnum.FacebookLogin )
		{
		}
		else if ( command == MenuCommandEnum.GooglePlaySignOut )
		{
			// When signed in, shows a native alert whose "Sign Out" click reaches
			// alertButtonClickedEvent. When not signed in, the same button starts sign-in instead.
			if( PlayGameServices.isSignedIn() )
			{
				EtceteraAndroid.showAlert( "Google Game Services", "Sign out of Google Game Services? Leaderboards and Achievements will no longer be tracked.", "Sign Out", "Cancel" );
			}
			else
			{
				PlayGameServices.authenticate();
			}
		}
	}

	private void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
	}
	
	private void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		// Ends the volume-test sound from OnSoundEffectsVolumeChange with a 0.3-second fade.
		AudioController.Stop("HandGun_L1", 0.3f);
	}
	
	private void FingerGestures_OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
	{
	}
	
	private void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
	}
	
	private void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
	}
	
	private void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
	}
	
	private void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
	}
	
	private void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
	}

	/// <summary>
	/// Restores both sliders from saved volumes, where 1 is the default, and hooks the gesture
	/// events. It then sets the first state and calls NextState once. Every later state change goes
	/// through the coroutine chain.
	/// </summary>
	private void Start () 
	{
		musicSlider.sliderValue = PlayerPrefsX.GetFloat( "MusicVolume", 1f );
		sfxSlider.sliderValue = PlayerPrefsX.GetFloat( "EffectsVolume", 1f );

		AudioController.PlayMusicPlaylist();
		
		FingerGestures.OnFingerDown += this.FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp += this.FingerGestures_OnFingerUp;
		FingerGestures.OnFingerLongPress += this.FingerGestures_OnFingerLongPress;
		FingerGestures.OnFingerTap += this.FingerGestures_OnFingerTap;
		FingerGestures.OnFingerSwipe += this.FingerGestures_OnFingerSwipe;
		FingerGestures.OnFingerDragBegin += this.FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += this.FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += this.FingerGestures_OnFingerDragEnd;
		// Coming back to open the gem store skips the title intro: the title texts are hidden, the
		// GUI and defenders fade in, the fire stops emitting, and the store opens on the gems tab.
		if (AppManager.instance.showGemStore)
		{
			rekillerText.gameObject.SetActive(false);
			reText.gameObject.SetActive(false);
			TweenAlpha.Begin(GUIPanel.gameObject, 0f, 0f);
			TweenAlpha.Begin(GUIPanel.gameObject, 1f, 1f);
			TweenAlpha.Begin(defenders.gameObject, 1f, 1f);
			this.fire.GetComponent<ParticleEmitter>().emit = false;
			state = State.StoreMenu;
			storeTabSwitch();
			TweenAlpha.Begin(subStorePanel.gameObject, 1f, 1f);
			OnCommand(MenuCommandEnum.SwitchToGemsPanel, 0);
		}
		else
		if( AppManager.instance.hasPlayed )
		{
			rekillerText.gameObject.SetActive(false);
			reText.gameObject.SetActive(false);
			TweenAlpha.Begin(GUIPanel.gameObject, 0f, 0f);
			TweenAlpha.Begin(GUIPanel.gameObject, 1f, 1f);
			TweenAlpha.Begin(defenders.gameObject, 1f, 1f);
			this.fire.GetComponent<ParticleEmitter>().emit = false;
			state = State.NightSelectMenu;
		}
		else
		{
			state = State.StartMenu;
		}
		gemCountLabel.text = AppManager.instance.gemBalance.ToString("n0");
		// Must come after state is assigned, since it starts the coroutine named after the current
		// state.
		NextState();
	}

	/// <summary>
	/// The FingerGestures events are static, so the handlers are removed here to stop a destroyed
	/// menu from still receiving touches.
	/// </summary>
	private void OnDestroy()
	{
		FingerGestures.OnFingerDown -= this.FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp -= this.FingerGestures_OnFingerUp;
		FingerGestures.OnFingerLongPress -= this.FingerGestures_OnFingerLongPress;
		FingerGestures.OnFingerTap -= this.FingerGestures_OnFingerTap;
		FingerGestures.OnFingerSwipe -= this.FingerGestures_OnFingerSwipe;
		FingerGestures.OnFingerDragBegin -= this.FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= this.FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= this.FingerGestures_OnFingerDragEnd;
	}
	
    // Update is called once per frame
	private void Update () 
	{
		// The window runs continuously rather than from the first press. For example, presses at
		// 1.5 s and 2.1 s fall into different windows.
		secretButtonTimer += Time.deltaTime;
		if( secretButtonTimer >= 2f )
		{
			secretButtonTimer = 0f;
			secretPressTimes = 0f;
		}
	}
	
	private void onLogoComplete()
	{
	}
	
	/// <summary>
	/// iTween's onupdate passes the tweened value, which becomes the anchor's vertical relative
	/// offset; the horizontal offset is kept.
	/// </summary>
	private void anchorMoveCallback( float newValue )
	{
		anchorToMove.relativeOffset = new Vector2(anchorToMove.relativeOffset.x, newValue);
	}
	
	/// <summary>
	/// Slides the start panel, fades the defenders, moves the fire and fades all audio over 1.3
	/// seconds, then loads the training scene after the same 1.3 seconds. Setting hasPlayed makes
	/// Start open night select when the menu scene loads again.
	/// </summary>
	private IEnumerator StartTrainingState ()
	{
		startButton.gameObject.SetActive( false );
		anchorToMove = StartPanel.GetComponent<UIAnchor>();
		iTween.ValueTo( StartPanel.gameObject, iTween.Hash( "from", (-0.5f), "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		TweenAlpha.Begin(defenders.gameObject, 1f, 0f);
		fire.gameObject.transform.position = new Vector3(0, 3f, 1.5f);
		AudioController.StopAll(1.3f);
		AudioController.Play("swoosh");
		yield return new WaitForSeconds(1.3f);
		iTween.Stop();
		AppManager.instance.hasPlayed = true;
		Application.LoadLevel ("trainingScene");
	}
	
	private IEnumerator StartGameState ()
	{
		bool checkGenuinePass = false;
		bool okayToStart = true;
		if (Application.genuineCheckAvailable && PlayerPrefsX.GetBool( "Config_UnityGenuineCheck", true ) && !PlayerPrefsX.GetBool( "Config_JailbreakPass" ) )
		{
			if (!Application.genuine && !PlayerPrefsX.GetBool( "Config_JailbreakPass", false ) )
			{
				checkGenuinePass = true;
			}
		}
		if( okayToStart )
		{
			// Non-forced, so only missing progress keys are created and an existing save is kept.
			createDefaultCheckpoint( false );
		
			startButton.gameObject.SetActive( false );
			anchorToMove = StartPanel.GetComponent<UIAnchor>();
			iTween.ValueTo( StartPanel.gameObject, iTween.Hash( "from", (-0.5f), "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
			TweenAlpha.Begin(defenders.gameObject, 1f, 0f);
			fire.gameObject.transform.position = new Vector3(0, 3f, 1.5f);
			AudioController.StopAll(1.3f);
			AudioController.Play("swoosh");
			yield return new WaitForSeconds(1.3f);
			iTween.Stop();
			AppManager.instance.hasPlayed = true;
			// The wait above lets the swoosh, the slide and the 1.3-second audio fade finish
			// before the game scene replaces this one.
			Application.LoadLevel ("navMeshScene");
		}
		else
		{
			state = State.MainMenu;
			NextState();
		}
	}
	
	/// <summary>
	/// Only the alpha is tweened, from 0 to 0.5 over 2 seconds, starting from the grey tint set in
	/// StartMenuState.
	/// </summary>
	private void fireAlphaCallback( float value )
	{
		fire.GetComponent<ParticleRenderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, value));
	}
	
	/// <summary>
	/// Plays the timed title intro: the shotgun sound, then 1 second later the ignition, the fire
	/// fade-in and the text animations. The shield moves at 2.9 s and the banner appears at 4.2 s
	/// after the ignition. The start button appears after 4.9 seconds.
	/// </summary>
	private IEnumerator StartMenuState ()
	{
		rekillerText.gameObject.SetActive(true);
		reText.gameObject.SetActive(true);

		fire.GetComponent<ParticleRenderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
		fire.GetComponent<ParticleEmitter>().emit = true;
		AudioController.Play("TitleShotgun", 0f);
		yield return new WaitForSeconds(1f);
		AudioController.Play("TitleIgnite");
		
		AudioController.Play("fireLoop");
		iTween.ValueTo( base.gameObject, iTween.Hash( "from", 0, "to", 0.5f, "time", 2, "onupdatetarget", this.gameObject, "onupdate", "fireAlphaCallback"  ) );
		rekillerText.PlayAnimation();
		reText.PlayAnimation ();
		iTween.MoveTo(rekillerText.gameObject, iTween.Hash("x", 107.4f, "time", 0.5f, "delay", 3.5f));
		TweenAlpha.Begin(GUIPanel.gameObject, 0f, 0f);
		TweenAlpha.Begin(GUIPanel.gameObject, 1f, 1f);
		TweenAlpha.Begin(defenders.gameObject, 3f, 1f);
		iTween.MoveTo(shield3D.gameObject, iTween.Hash("x", 100.36, "time", 1f, "delay", 2.9f, "easetype", iTween.EaseType.linear));
		iTween.FadeTo(banner3D.gameObject, iTween.Hash("alpha", 1, "time", 1f, "delay", 4.2f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(4f);
		yield return new WaitForSeconds(0.9f);
		startButton.gameObject.SetActive(true);
		// Waits until the start button's StartMenu command changes the state, to MainMenu or
		// StartGame.
		while (state == State.StartMenu)
		{
			yield return 0;
		}
		AudioController.Stop("fireLoop", 10f);
		startButton.gameObject.SetActive(false);
		rekillerText.ContinueAnimation();
		reText.ContinueAnimation();
		iTween.FadeTo(banner3D.gameObject, iTween.Hash("alpha", 0, "time", 2f, "easetype", iTween.EaseType.linear));
		// Gives the banner fade and the continued text animations time to play before the shield
		// moves off and the fire camera is lowered.
		yield return new WaitForSeconds(4f);
		iTween.MoveTo(shield3D.gameObject, iTween.Hash("x", 90, "time", 9f));
		fireCam.depth = 0;
		fire.GetComponent<ParticleEmitter>().emit = false;
		this.NextState();
	}
	
	private IEnumerator MainMenuState ()
	{
		AudioController.Play("swoosh");
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		// move menu onto the screen
		MainPanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(MainPanel.GetComponent<UIAnchor>().relativeOffset.x, this.offScreenYOffset);
		MainPanel.gameObject.SetActive(true);
		anchorToMove = MainPanel.GetComponent<UIAnchor>();
		// The tween starts at -0.45, not at offScreenYOffset, so the first update jumps the panel
		// to that offset.
		iTween.ValueTo( MainPanel.gameObject, iTween.Hash( "from", (-0.45f), "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		EtceteraAndroid.askForReview (10, 2, 24, "Rate ReKillers?", "Your positive feedback keeps the updates coming!");
		// Leaves the loop once any command assigns another state. The exit slide then uses the
		// same time and ease.
		while ( state == State.MainMenu )
		{
			yield return 0;
		}
		anchorToMove = MainPanel.GetComponent<UIAnchor>();
		iTween.ValueTo( MainPanel.gameObject, iTween.Hash( "from", 0, "to", (-0.45f), "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		MainPanel.gameObject.SetActive(false);
		NextState();
	}
	
	private IEnumerator OptionsMenuState ()
	{
		// Picks the colour or white Play Games Services icon from the current sign-in state each
		// time the options open.
		if( PlayGameServices.isSignedIn() )
		{
			googleGameServicesButtonBackground.spriteName = "GoogleGameServicesIcon_Color";
		}
		else
		{
			googleGameServicesButtonBackground.spriteName = "GoogleGameServicesIcon_White";
		}
		AudioController.Play("swoosh");
		// move menu onto the screen
		OptionsPanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(OptionsPanel.GetComponent<UIAnchor>().relativeOffset.x, -1f);
		OptionsPanel.gameObject.SetActive(true);
		anchorToMove = OptionsPanel.GetComponent<UIAnchor>();
		// Options, store and night select slide from a full screen below (-1) to 0, unlike the
		// main menu's -0.45.
		iTween.ValueTo( OptionsPanel.gameObject, iTween.Hash( "from", (-1), "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		while ( state == State.OptionsMenu )
		{
			yield return 0;
		}
		anchorToMove = OptionsPanel.GetComponent<UIAnchor>();
		iTween.ValueTo( OptionsPanel.gameObject, iTween.Hash( "from", 0, "to", (-1), "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		OptionsPanel.gameObject.SetActive(false);
		NextState();
	}
	
	private IEnumerator StoreMenuState ()
	{
		AudioController.Play("swoosh");
		StorePanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(StorePanel.GetComponent<UIAnchor>().relativeOffset.x, -1f );
		StorePanel.gameObject.SetActive(true);
		anchorToMove = StorePanel.GetComponent<UIAnchor>();
		iTween.ValueTo( StorePanel.gameObject, iTween.Hash( "from", (-1f), "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );

		// The sub-panel is activated only after the slide finishes. The Tapjoy point balance is
		// requested each time the store opens.
		subStorePanel.gameObject.SetActive(true);
		TapjoyAndroid.getTapPoints();
		// With no product list loaded, it asks for the list again and shows a message whose OK
		// returns to the main menu.
		if (AppManager.instance.googleSkus == null)
		{
			AppManager.instance.queryGoogleSkus();
			this.showMessageBox("Unable to connect to Google Play. Make sure your internet connection is working properly and try again.", State.MainMenu);
		}

		storeTabSwitch();
		TweenAlpha.Begin(subStorePanel.gameObject, 1f, 1f);
		while ( state == State.StoreMenu )
		{
			yield return 0;
		}

		anchorToMove = StorePanel.GetComponent<UIAnchor>();
		iTween.ValueTo( StorePanel.gameObject, iTween.Hash( "from", 0, "to", (-1), "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		// Saves the open tab's scroll x after the slide-out so the next visit restores it.
		saveStoreTabPosition();
		StorePanel.gameObject.SetActive(false);
		NextState();
	}

	/// <summary>
	/// Set back to true in Awake. It limits the NightSelectCenter refresh to the first night-select
	/// visit after each scene load.
	/// </summary>
	private bool firstNightSelection = true;

	private IEnumerator NightSelectMenuState ()
	{
		AudioController.Play("swoosh");
		NightSelectPanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(NightSelectPanel.GetComponent<UIAnchor>().relativeOffset.x, -1f);
		NightSelectPanel.gameObject.SetActive(true);
		if (firstNightSelection)
		{
			firstNightSelection = false;
			this.subNightSelectPanel.GetComponent<NightSelectCenter>().refresh();
		}
		anchorToMove = NightSelectPanel.GetComponent<UIAnchor>();
		iTween.ValueTo( NightSelectPanel.gameObject, iTween.Hash( "from", -1f, "to", 0, "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		// The sub-panel is shown after the slide and faded from the zero alpha set in Awake. On
		// exit it stays active; only the outer panel slides away.
		this.subNightSelectPanel.gameObject.SetActive(true);
		TweenAlpha.Begin(this.subNightSelectPanel.gameObject, 1f, 1f);
		while ( state == State.NightSelectMenu )
		{
			yield return 0;
		}
		this.anchorToMove = NightSelectPanel.GetComponent<UIAnchor>();
		iTween.ValueTo( NightSelectPanel.gameObject, iTween.Hash( "from", 0, "to", (-1), "time", menuTransitionTime, "easetype", easeType, "onupdatetarget", this.gameObject, "onupdate", "anchorMoveCallback"  ) );
		yield return new WaitForSeconds( menuTransitionTime );
		NextState();
	}

	/// <summary>
	/// Forms the coroutine name from the state's name. For example, StoreMenu gives
	/// "StoreMenuState". The binding flags find only non-public instance methods, so state
	/// coroutines must stay private or protected. Each coroutine calls this again at its end, which
	/// keeps the chain going.
	/// </summary>
	private void NextState()
	{
		// take our enum name, concatenate State to the end, and find the coroutine to execute with that name
		string nextStateRoutine = state.ToString() + "State";
		System.Reflection.MethodInfo stateMethod = this.GetType().GetMethod(nextStateRoutine, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		this.StartCoroutine((IEnumerator)stateMethod.Invoke(this, null));
	}
	
	/// <summary>
	/// Each key is written only when it is missing, unless force is true, in which case every key
	/// is reset. Starting money comes from the "Config_StartMoney_Z1" setting, or from the first
	/// zone definition when that setting is absent.
	/// </summary>
	public static void createDefaultCheckpoint( bool force = false )
	{
		if( !PlayerPrefsX.HasKey("PlayerMoney") || force )
		{
			PlayerPrefsX.SetInt("PlayerMoney", PlayerPrefsX.GetInt( "Config_StartMoney_Z1", GameDefs.zoneDefs[0].startMoney ) );
		}

		if( !PlayerPrefsX.HasKey( "NumZombiesBreachedThisZone" ) || force )
		{
			PlayerPrefsX.SetInt("NumZombiesBreachedThisZone", 0);
		}
		
		if( !PlayerPrefsX.HasKey( "DefendersLostThisZone" ) || force )
		{
			PlayerPrefsX.SetInt("DefendersLostThisZone", 0);
		}
		
		if( !PlayerPrefsX.HasKey( "ZombiesKilledThisZone" ) || force )
		{
			PlayerPrefsX.SetInt("ZombiesKilledThisZone", 0);
		}

		if (!PlayerPrefsX.HasKey("DefendersSoldThisZone") || force)
		{
			PlayerPrefsX.SetInt("DefendersSoldThisZone", 0);
		}

		if (!PlayerPrefsX.HasKey("MoneyEarnedThisZone") || force)
		{
			PlayerPrefsX.SetInt("MoneyEarnedThisZone", 0);
		}
		
		if( !PlayerPrefsX.HasKey( "ScoreThisZone" ) || force )
		{
			PlayerPrefsX.SetInt("ScoreThisZone", 0);
		}
		
		// Covers night indices 0 through 10, 11 in all, with a high score, a shield value and a
		// perfect flag for each.
		for( var i=0; i<11; ++i )
		{
			if( !PlayerPrefsX.HasKey( "NightHighScore"+i ) || force )
			{
				PlayerPrefsX.SetInt( "NightHighScore"+i, 0 );
			}
			
			if( !PlayerPrefsX.HasKey( "NightHighShield"+i ) || force )
			{
				PlayerPrefsX.SetInt( "NightHighShield"+i, 0 );
			}
			
			if( !PlayerPrefsX.HasKey( "NightPerfectBanner"+i ) || force )
			{
				PlayerPrefsX.SetBool( "NightPerfectBanner"+i, false );
			}
		}

		if( !PlayerPrefsX.HasKey("CurrentZone") || force )
		{
			PlayerPrefsX.SetInt( "CurrentZone", 0 );
		}

		if( !PlayerPrefsX.HasKey("CurrentWave") || force )
		{
			PlayerPrefsX.SetInt( "CurrentWave", 0 );
		}
		
		// Saved defender and trap layouts are removed only on a forced reset, so a normal start
		// keeps the layout.
		if( force )
		{
			PlayerPrefsX.DeleteKey("DefenderTypes");
			PlayerPrefsX.DeleteKey("DefenderPositions");
			PlayerPrefsX.DeleteKey("DefenderRotations");
			PlayerPrefsX.DeleteKey("DefenderLevels");
			PlayerPrefsX.DeleteKey("TrapTypes");
			PlayerPrefsX.DeleteKey("TrapPositions");
		}
		
		// A forced reset marks the tutorial unfinished, so the StartMenu command sends the player
		// straight into the game again.
		if( !PlayerPrefsX.HasKey( "Z1TutorialFinished" ) || force )
		{
			PlayerPrefsX.SetBool( "Z1TutorialFinished", false );
		}
		
		// Writes everything at once after all keys are set.
		PlayerPrefsX.Save();
	}
}
