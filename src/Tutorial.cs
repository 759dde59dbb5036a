/*
 * Drives a scripted tutorial as a state machine in which each State value has a private coroutine
 * named after it with a State suffix. NextState finds that coroutine by reflection and starts it.
 * The coroutine shows its instruction step through syncStep, polls every frame until the state
 * changes, then calls NextState again, so the steps run one after another. The state is changed by
 * taps, by GameManager placement, selection, upgrade, sell and entrance events, or by the wave
 * coroutines watching waveNum. While the tutorial is active, Update also recharges every placed
 * defender on a fixed interval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Each value that NextState reaches needs a matching private coroutine (Map needs
	/// WaitingForMapState's pattern, e.g. WaitingForMap → WaitingForMapState), so renaming a value
	/// means renaming its method. The order here does not matter: taps go from WaveLabel to
	/// ZombieGems to Map.
	/// </summary>
	public enum State
	{		
		Idle,
		WaitingForIconTouch,
		WaitingForDefenderDrop,
		WaitingForZombieCoins,
		WaitingForDefenderLimit,
		WaitingForScore,
		WaitingForWaveLabel,
		WaitingForMap,
		WaitingForBreachLabel,
		WaitingForFirstWaveCompletion,
		WaitingForAutoHealMessage,
		WaitingForBatterSelection,
		WaitingForBatterUpgrade,
		WaitingForSecondWaveCompletion,
		WaitingForIconTouchHandGun,
		WaitingForDefenderDropHandGun,
		WaitingForThirdWaveCompletion,
		WaitingForEntranceReveal,
		WaitingForBatterSelection2,
		WaitingForBatterSell,
		WaitingForIconTouchBatter2,
		WaitingForDefenderDropBatter2,
		WaitingForFourthWaveCompletion,
		
		Skipped,
		ConfirmSkipped,
		CancelSkipped,
		
		Inactive,
		WaitingForZombieGems
	}
	
	
	public bool ready = true;
	
	public Tutorial.State _prevState;
	/// <summary>
	/// Holds the serialized starting value, which the first NextState in OnEnable uses to pick the
	/// first coroutine; Idle, for example, waits for startTutorial.
	/// </summary>
	public Tutorial.State _state;
	public UISprite instructionsBackground;
	public UILabel instructions;
	public UIButton skipButton;
	public UISprite arrow;
	/// <summary>
	/// Markers for where the first, second and third tutorial defenders must be dropped;
	/// placingStopped accepts a drop within 0.4 units of the matching marker.
	/// </summary>
	public GameObject placementObject;
	public GameObject placementObject2;
	public GameObject placementObject3;
	
	public WavePauser pauseTrigger;
	
	public TutorialSteps tutorialSteps;
	

	/// <summary>
	/// Seconds since the last accepted tap; taps less than 0.5 s apart are ignored, so one quick
	/// double tap can't skip two info screens.
	/// </summary>
	private float touchTimer = 0;
	/// <summary>
	/// Countdown to the next defender recharge. Because it starts at zero, the first Update
	/// recharges at once.
	/// </summary>
	private float defenderRechargeTime = 0;
	
	
	/// <summary>
	/// Limits the unlocked sound to one play, even when a missed hand gun drop re-enters its icon
	/// step.
	/// </summary>
	private bool playedRevealSound = false;
	
	/// <summary>
	/// The setter only records the old value in _prevState; the running step coroutine notices the
	/// change on its next poll.
	/// </summary>
	public State state
	{
		get
		{
			return _state;
		}
		set
		{
			_prevState = _state;
			_state = value;
		}
	}
	
	void Start ()
	{
		touchTimer = 0;
		defenderRechargeTime = 0;
	}	
	/// <summary>
	/// Every subscription here is undone in OnDisable. The skip button coroutine is started by name
	/// so that OnDisable can stop it by the same name.
	/// </summary>
	void OnEnable()
	{
	
		FingerGestures.OnFingerTap +=  FingerGestures_OnFingerTap;
		pauseTrigger.onWavePaused += onWavePause;

		GameManager.instance.onPlaceModeStarted += placingStarted;
		GameManager.instance.onPlaceModeStopped += placingStopped;
		GameManager.instance.onDefenderSelected += onDefenderSelected;
		GameManager.instance.onDefenderUpgraded += onDefenderUpgraded;
		GameManager.instance.onDefenderRelieved += onDefenderRelieved;
		GameManager.instance.onEntranceRevealed += onEntranceRevealed;
		
		StartCoroutine("skipButtonFadeIn");
		
		playedRevealSound = false;
		
		// Starts the coroutine for whatever state is current, normally the serialized starting
		// one.
		NextState ();
	}
	
	/// <summary>
	/// Waits 3 s, then shows the skip button and tweens its alpha to 1 over 1 s.
	/// </summary>
	IEnumerator skipButtonFadeIn ()
	{
		yield return new WaitForSeconds(3);
		skipButton.gameObject.SetActive(true);
		TweenAlpha.Begin(skipButton.gameObject, 1, 1);
	}
	
	void OnDisable()
	{
	
		StopCoroutine("skipButtonFadeIn");
	
		FingerGestures.OnFingerTap -=  FingerGestures_OnFingerTap;
		pauseTrigger.onWavePaused -= onWavePause;
		
		// The manager and the UI references are tested before use because OnDisable can run during
		// scene teardown, when they may already be destroyed.
		if(GameManager.instance)
		{
			GameManager.instance.onPlaceModeStarted -= placingStarted;
			GameManager.instance.onPlaceModeStopped -= placingStopped;
			GameManager.instance.onDefenderSelected -= onDefenderSelected;
			GameManager.instance.onDefenderUpgraded -= onDefenderUpgraded;
			GameManager.instance.onDefenderRelieved -= onDefenderRelieved;
			GameManager.instance.onEntranceRevealed -= onEntranceRevealed;
		}

		if(skipButton)
		{
			skipButton.gameObject.SetActive(false);
		}
		
		if(arrow)
		{
			arrow.gameObject.SetActive(false);
		}
		if(instructions)
		{
			instructions.gameObject.SetActive(false);
		}
		if(instructionsBackground)
		{
			instructionsBackground.gameObject.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Every defenderRechargeRate seconds, each current defender gets
	/// recharge(defenderRechargeAmount). For example, a rate of 2 recharges on the first frame and
	/// then about every 2 s.
	/// </summary>
	void Update()
	{
		
		touchTimer += Time.deltaTime;
		
		defenderRechargeTime -= Time.deltaTime;
		
		if(defenderRechargeTime <= 0)
		{
			defenderRechargeTime = GameManager.instance.defenderRechargeRate;
			
			for(int i = 0; i < GameManager.instance.currentDefenders.Count; i++)
			{
				GameManager.instance.currentDefenders[i].recharge(GameManager.instance.defenderRechargeAmount);
			}
		}
	}
	
	/// <summary>
	/// Advances only from the two batter selection states; a selection in any other state is
	/// ignored.
	/// </summary>
	void onDefenderSelected(SimpleDefender defender)
	{
		if(state == State.WaitingForBatterSelection)
			state = State.WaitingForBatterUpgrade;
		else if(state == State.WaitingForBatterSelection2)
			state = State.WaitingForBatterSell;
	}
	
	/// <summary>
	/// An upgrade counts only during WaitingForBatterUpgrade, and it leads into the second wave
	/// step.
	/// </summary>
	void onDefenderUpgraded(SimpleDefender defender)
	{
		if(state == State.WaitingForBatterUpgrade)
			state = State.WaitingForSecondWaveCompletion;
		
	}
	
	void onDefenderRelieved()
	{
		if(state == State.WaitingForBatterSell)
		{
			state = State.WaitingForDefenderDropBatter2;
		}
	}
	
	void onEntranceRevealed()
	{
		if(state == State.WaitingForEntranceReveal)
		{
			state = State.WaitingForBatterSelection2;
		}
	}
	
	
	/// <summary>
	/// Each accepted tap moves one info screen along, from Zombie Coins through Breach Label to the
	/// first wave. A tap in any other state still resets the timer.
	/// </summary>
	void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		
		
		// A tap less than 0.5 s after the last accepted one, or after a step reset touchTimer,
		// does nothing.
		if(touchTimer < 0.5f)
			return;
		
		touchTimer = 0;
		
		
		if(state == State.WaitingForZombieCoins)
		{
			state = State.WaitingForDefenderLimit;
		}
		else if(state == State.WaitingForDefenderLimit)
		{
			state = State.WaitingForScore;
		}
		else if(state == State.WaitingForScore)
		{
			state = State.WaitingForWaveLabel;
		}
		else if(state == State.WaitingForWaveLabel)
		{
			state = State.WaitingForZombieGems;
		}
		else if(state == State.WaitingForZombieGems)
		{
			state = State.WaitingForMap;
		}
		else if(state == State.WaitingForMap)
		{
			state = State.WaitingForBreachLabel;
		}
		else if(state == State.WaitingForBreachLabel)
		{
			state = State.WaitingForFirstWaveCompletion;
		}
	
	}

	void onWavePause ()
	{	
	
	}
	
	/// <summary>
	/// stepName must match an entry in tutorialSteps, because every field below is read from the
	/// info that lookup returns.
	/// </summary>
	void syncStep (string stepName)
	{
		// Reports the step as an analytics design event named "Tutorial:" plus the step name
		// before updating the UI.
		GA.API.Design.NewEvent("Tutorial:" + stepName);
		
		TutorialSteps.TutorialStepInfo stepInfo = tutorialSteps.getStepInfoByName(stepName);
		
		instructions.text = stepInfo.stepText;
		
		
		// Positions and sizes the instruction panel from the step's anchor side, offset, container
		// and size; the z scale stays 1.
		instructionsBackground.GetComponent<UIAnchor>().side = stepInfo.backgroundAnchorSide;
		instructionsBackground.GetComponent<UIAnchor>().relativeOffset = stepInfo.backgroundRelativeOffset;
		instructionsBackground.GetComponent<UIAnchor>().widgetContainer = stepInfo.backgroundWidgetContainer;
		instructionsBackground.transform.localScale = new Vector3(stepInfo.backgroundSize.x, stepInfo.backgroundSize.y, 1);
		
		instructions.lineWidth = stepInfo.lineWidth; 
		
		arrow.GetComponent<UIAnchor>().side = stepInfo.indicatorAnchorSide;
		arrow.GetComponent<UIAnchor>().relativeOffset = stepInfo.indicatorRelativeOffset;
		arrow.GetComponent<UIAnchor>().widgetContainer = stepInfo.indicatorWidgetContainer;
		arrow.transform.localEulerAngles = new Vector3(0,0,stepInfo.indicatorZRotation);
		arrow.gameObject.SetActive(stepInfo.indicatorOn);
		
		// The sway axes are set for each step before reset is called on the sway component.
		arrow.GetComponent<SwayForever>().xAxis = stepInfo.indicatorSwayX;
		arrow.GetComponent<SwayForever>().yAxis = stepInfo.indicatorSwayY;
		arrow.GetComponent<SwayForever>().reset();
		
		instructionsBackground.gameObject.SetActive(true);
		instructions.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Called from outside to leave Idle. It shows the arrow and the in-game camera, then sets the
	/// first real step, which IdleState's poll picks up.
	/// </summary>
	public void startTutorial()
	{
		arrow.gameObject.SetActive(true);

		GameManager.instance.NGUI_InGameCamera.gameObject.SetActive(true);
		
		GameManager.instance.syncUI(false, 0.6f);
		
		state = State.WaitingForIconTouch;
		
	}
	
	/// <summary>
	/// Starts the fades, then deactivates this object, which runs OnDisable and stops its
	/// coroutines, and then tells GameManager the tutorial is done.
	/// </summary>
	public void endTutorial()
	{
		fadeOut();
		
		gameObject.SetActive(false);
		GameManager.instance.tutorialCompleted();
	}
	
	
	/// <summary>
	/// Touching a defender icon in either icon step fades the arrow out over 0.3 s and moves on to
	/// the matching drop step.
	/// </summary>
	public void placingStarted()
	{
		if(state == State.WaitingForIconTouch)
		{
			TweenAlpha.Begin(arrow.gameObject, 0.3f, 0);
			state = State.WaitingForDefenderDrop;
		}
		else if(state == State.WaitingForIconTouchHandGun)
		{
			TweenAlpha.Begin(arrow.gameObject, 0.3f, 0);
			state = State.WaitingForDefenderDropHandGun;			
		}
	}
	
	/// <summary>
	/// Checks the dropped defender against the step's marker. A drop within 0.4 world units is kept
	/// and advances the step; any other drop is removed and the step falls back so the player can
	/// retry. The local fadeIn flag only marks success and does not call the fadeIn method.
	/// </summary>
	public void placingStopped()
	{
		bool fadeIn = false;
		
		if(state == State.WaitingForDefenderDrop)
		{
			
			
			// Only the first defender is checked here. With any other count, nothing is removed
			// and the state returns to the icon step.
			if(GameManager.instance.currentDefenders.Count == 1)
			{
				
				if(Vector3.Distance(placementObject.transform.position, GameManager.instance.currentDefenders[0].transform.position) < 0.4)
				{
					// Once the drop is accepted, the defender's getCost is deducted from
					// currentMoney.
					GameManager.instance.currentMoney -= GameManager.instance.currentDefenders[0].getCost();
					
					placementObject.SetActive(false);
					state = State.WaitingForZombieCoins;
					fadeIn = true;
				}
				else
				{
					GameManager.instance.RemoveDefender(GameManager.instance.currentDefenders[0]);
				}
			}
			
			if(!fadeIn)
			{
				TweenAlpha.Begin(arrow.gameObject, 0.3f, 1);
				state = State.WaitingForIconTouch;
			}
		}
		else if(state == State.WaitingForDefenderDropHandGun)
		{
			
			
			// The hand gun is the second defender, so index 1 is compared with placementObject2.
			if(GameManager.instance.currentDefenders.Count == 2)
			{
				if(Vector3.Distance(placementObject2.transform.position, GameManager.instance.currentDefenders[1].transform.position) < 0.4)
				{
					GameManager.instance.currentMoney -= GameManager.instance.currentDefenders[1].getCost();
					
					placementObject2.SetActive(false);
					state = State.WaitingForThirdWaveCompletion;
					fadeIn = true;	
				}
				else
				{
					GameManager.instance.RemoveDefender(GameManager.instance.currentDefenders[1]);
				}
			}
			
			if(!fadeIn)
			{
				TweenAlpha.Begin(arrow.gameObject, 0.3f, 1);
				state = State.WaitingForIconTouchHandGun;
			}
		}

		else if(state == State.WaitingForDefenderDropBatter2)
		{
			
			
			// This branch deducts no money. On a miss it assigns the same state again, so its
			// coroutine keeps waiting without restarting.
			if(GameManager.instance.currentDefenders.Count == 2)
			{
				if(Vector3.Distance(placementObject3.transform.position, GameManager.instance.currentDefenders[1].transform.position) < 0.4)
				{				
					placementObject3.SetActive(false);
					state = State.WaitingForFourthWaveCompletion;
					fadeIn = true;		
				}
				else
				{
					GameManager.instance.RemoveDefender(GameManager.instance.currentDefenders[1]);
				}
			}
			
			if(!fadeIn)
			{
				state = State.WaitingForDefenderDropBatter2;
			}
		}
	}
	
	/// <summary>
	/// Both fade helpers tween the arrow, text and panel over 0.15 s. Steps wait 0.18 s after
	/// fadeOut so the fade finishes before syncStep swaps the text.
	/// </summary>
	void fadeOut()
	{
		TweenAlpha.Begin(arrow.gameObject, 0.15f, 0);		
		TweenAlpha.Begin(instructions.gameObject, 0.15f, 0);
		TweenAlpha.Begin(instructionsBackground.gameObject, 0.15f, 0);
	}

	void fadeIn()
	{
		TweenAlpha.Begin(arrow.gameObject, 0.15f, 1);		
		TweenAlpha.Begin(instructions.gameObject, 0.15f, 1);
		TweenAlpha.Begin(instructionsBackground.gameObject, 0.15f, 1);
	}
	
	
	/// <summary>
	/// Polls each frame until startTutorial moves the state on.
	/// </summary>
	IEnumerator IdleState()
	{
		while(state == State.Idle)
		{
			yield return 0;
		}
		NextState();
	}	
	/// <summary>
	/// Shows the marker and fades the defender panel in from 0 over 1 s. It zeroes the step
	/// widgets' alpha so that fadeIn starts from invisible.
	/// </summary>
	IEnumerator WaitingForIconTouchState()
	{
		syncStep("Place First Defender");
			
		
		placementObject.SetActive(true);
		
		GameManager.instance.defPanel.alpha = 0;
		TweenAlpha.Begin(GameManager.instance.defPanel.gameObject, 1f, 1f);
		
		GameManager.instance.syncUI(false, 0.6f);
		
		instructions.alpha = 0;
		instructionsBackground.alpha = 0;
		arrow.alpha = 0;
		
		fadeIn();
		
		while(state == State.WaitingForIconTouch)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Re-entered after each missed hand gun drop. It clears the current selection before the
	/// player places the hand gun.
	/// </summary>
	IEnumerator WaitingForIconTouchHandGunState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Place Second Defender");
		
		placementObject2.SetActive(true);
		
		
		GameManager.instance.syncUI(false, 0.6f);		
				
		GameManager.instance.DeselectCurrentSelection();
		
		fadeIn();
		
		if(!playedRevealSound)
		{
			AudioController.Play("unlocked");
		}
		
		playedRevealSound = true;
		
		while(state == State.WaitingForIconTouchHandGun)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForDefenderDropState()
	{
		GameManager.instance.syncUI(false, 0.6f);	
		while(state == State.WaitingForDefenderDrop)
		{
						
			yield return 0;
		}
		NextState();
	}	
	IEnumerator WaitingForDefenderDropHandGunState()
	{
		GameManager.instance.syncUI(false, 0.6f);	
		while(state == State.WaitingForDefenderDropHandGun)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// touchTimer is reset both before and after the 0.98 s of fades and waits, so the first
	/// accepted tap comes at least 0.5 s after fadeIn starts.
	/// </summary>
	IEnumerator WaitingForZombieCoinsState()
	{
		touchTimer = 0;
		
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		AudioController.Play("coin5");
		
		syncStep("Zombie Coins");
		
		GameManager.instance.syncUI(false, 0.6f);
		yield return new WaitForSeconds(0.8f);
		fadeIn();
		
		touchTimer = 0;
		
		while(state == State.WaitingForZombieCoins)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Each info step from here through Breach Label follows the same pattern: fade out, wait 0.18
	/// s, show its text, fade in, then wait for a tap to change the state.
	/// </summary>
	IEnumerator WaitingForDefenderLimitState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Defender Limit");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForDefenderLimit)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForScoreState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Score");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForScore)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForWaveLabelState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Wave Label");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForWaveLabel)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForZombieGemsState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Zombie Gems");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForZombieGems)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	
	IEnumerator WaitingForMapState()
	{
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);
		
		syncStep("Map");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForMap)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForBreachLabelState()
	{
		
		fadeOut();
			
		yield return new WaitForSeconds(0.18f);			
		
		syncStep("Breach Label");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
				
		while(state == State.WaitingForBreachLabel)
		{
						
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Waits 1 s, starts the first wave with its title, shows the step text for 6 s, then waits for
	/// waveNum to reach 1. It then sets WaitingForAutoHealMessage without starting that state's
	/// coroutine, shows the heal toast, and hands off to batter selection itself.
	/// </summary>
	IEnumerator WaitingForFirstWaveCompletionState()
	{
		fadeOut();
		
		yield return new WaitForSeconds(1);
		
		AudioController.Play("zombiesIncoming");				
		GameManager.instance.startTutorialWave();
		GameManager.instance.titleMessage.displayTitle("ZOMBIE DEAD AHEAD!", 0, 0.4f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);
		
		yield return new WaitForSeconds(3f);

		syncStep("First Wave");

		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		yield return new WaitForSeconds(6f);
		fadeOut();
		
		while(state == State.WaitingForFirstWaveCompletion)
		{
			
			// waveNum reaching 1 is taken to mean the first wave is finished.
			if(GameManager.instance.waveNum == 1)
			{
				state = State.WaitingForAutoHealMessage;
				break;
			}						
			yield return 0;
		}
		
		yield return new WaitForSeconds(2.4f);
		
		GameManager.instance.showToastMessage("ReKillers [ffd000]heal themselves [ffffff]over time.", null, false, null, 0f);
		
		yield return new WaitForSeconds(5.5f);
		
		
		// Here the step sets the state and calls NextState directly, instead of relying on the
		// poll loop the other steps use.
		state = State.WaitingForBatterSelection;
		NextState();
	}

	IEnumerator WaitingForBatterSelectionState()
	{
		
	
		syncStep("Select Batter");
		
		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForBatterSelection)
		{
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForBatterUpgradeState()
	{
		fadeOut();
		
		
		yield return new WaitForSeconds(0.18f);
			
		syncStep("Upgrade Batter");
		
		GameManager.instance.syncUI(false, 0.6f);
		fadeIn();
		
		while(state == State.WaitingForBatterUpgrade)
		{
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Works like the first wave step, but shows its text for 4 s. When waveNum reaches 2, it pans
	/// the camera up 2 units over 2 s and, after 2.4 s, moves to the hand gun step.
	/// </summary>
	IEnumerator WaitingForSecondWaveCompletionState()
	{
		fadeOut();
		
		yield return new WaitForSeconds(1);
		
		AudioController.Play("zombiesIncoming");				
		GameManager.instance.startTutorialWave();
		GameManager.instance.titleMessage.displayTitle("ZOMBIES INCOMING!", 0, 0.4f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);
		
		yield return new WaitForSeconds(3f);
		syncStep("Second Wave");
		GameManager.instance.syncUI(false, 0.6f);
		
		fadeIn();
		
		yield return new WaitForSeconds(4f);
		fadeOut();
		
		while(state == State.WaitingForSecondWaveCompletion)
		{
			
			if(GameManager.instance.waveNum == 2)
			{
				
				iTween.MoveTo(Camera.main.gameObject, iTween.Hash(	"position", Camera.main.gameObject.transform.position + new Vector3(0, 2, 0),
																	"time", 2f,
																	"easeType", iTween.EaseType.easeInOutQuad));
																	
		
				state = State.WaitingForIconTouchHandGun;
				break;
			}						
			yield return 0;
		}
		yield return new WaitForSeconds(2.4f);
		NextState ();
	}
	
	/// <summary>
	/// Ends the tutorial 3 s after waveNum reaches 3. No new state is set and NextState is not
	/// called, so no later step runs from here.
	/// </summary>
	IEnumerator WaitingForThirdWaveCompletionState()
	{
		fadeOut();
		
		yield return new WaitForSeconds(1);
		
		AudioController.Play("zombiesIncoming");				
		GameManager.instance.startTutorialWave();
		GameManager.instance.titleMessage.displayTitle("ZOMBIES INCOMING!", 0, 0.4f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);
		
		yield return new WaitForSeconds(3f);
		syncStep("Third Wave");
		GameManager.instance.syncUI(false, 0.6f);
		
		fadeIn();
		
		yield return new WaitForSeconds(4f);
		fadeOut();
		
		while(state == State.WaitingForThirdWaveCompletion)
		{
			
			if(GameManager.instance.waveNum == 3)
			{
				yield return new WaitForSeconds(3f);
				endTutorial();
				break;
			}						
			yield return 0;
		}
		
		
	}

		
	/// <summary>
	/// These states chain only among themselves: entrance reveal, second batter selection, sell,
	/// second batter drop, and fourth wave, which loops back to the reveal.
	/// </summary>
	IEnumerator WaitingForEntranceRevealState()
	{
	
		syncStep("Reveal Entrance");
		GameManager.instance.syncUI(false, 0.6f);
		
		while(state == State.WaitingForEntranceReveal)
		{						
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForBatterSelection2State()
	{
		syncStep("Batter Selection 2");
		GameManager.instance.syncUI(false, 0.6f);
		
		while(state == State.WaitingForBatterSelection2)
		{
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForBatterSellState()
	{
		syncStep("Batter Sell");
		GameManager.instance.syncUI(false, 0.6f);
		
		while(state == State.WaitingForBatterSell)
		{
			yield return 0;
		}
		NextState();
	}
	
	IEnumerator WaitingForDefenderDropBatter2State()
	{
		syncStep("Batter 2 Drop");
		placementObject3.SetActive(true);
		
		
		GameManager.instance.syncUI(false, 0.6f);		
	
		
		while(state == State.WaitingForDefenderDropBatter2)
		{						
			yield return 0;
		}
		NextState();
	}
	
	/// <summary>
	/// Starts a wave at once and returns to the entrance reveal step when waveNum reaches 4. If the
	/// state changes some other way, NextState runs for that state instead.
	/// </summary>
	IEnumerator WaitingForFourthWaveCompletionState()
	{
		
		syncStep("Fourth Wave");
		GameManager.instance.startTutorialWave();
		
		GameManager.instance.syncUI(false, 0.6f);
		while(state == State.WaitingForFourthWaveCompletion)
		{
			
			if(GameManager.instance.waveNum == 4)
			{
				state = State.WaitingForEntranceReveal;
				break;
			}						
			yield return 0;
		}
		
		NextState ();
	}
	
	/// <summary>
	/// Builds the coroutine name from the current state (WaitingForMap gives WaitingForMapState),
	/// finds it among the private instance methods, and starts the IEnumerator it returns. Every
	/// state that reaches this method needs such a coroutine.
	/// </summary>
	void NextState()
	{
		string methodName = state.ToString()+"State";
		System.Reflection.MethodInfo info = GetType().GetMethod(methodName, 
		                                                        BindingFlags.NonPublic | BindingFlags.Instance);
		StartCoroutine((IEnumerator)info.Invoke(this, null));
	}
}
