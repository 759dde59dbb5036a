/*
 * Drives the training scene where gems buy per-defender damage, armor and rage steps. Start shows
 * a first-visit welcome panel and shows only the defender buttons unlocked by the saved zone and
 * wave. It also centers that row, fades camera and UI in, puts the elite texture on elite
 * defenders and selects defender 0. The select methods go through setIndex, syncIndex and syncUI,
 * which read the saved step counts from PlayerPrefsX into bars, labels and prices. Each train
 * method checks and spends gems, then runs a coroutine that plays effects, saves the new count and
 * refreshes the UI.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class TrainingCamera : MonoBehaviour {

	/// <summary>
	/// Indexed in step with trainingDefs; syncIndex uses the same index into defButtonBackgrounds.
	/// </summary>
	public UIButton[] defButtons;
	public UISprite[] defButtonBackgrounds;
	public UIPanel defPanel;
	public UIPanel welcomePanel;

	public int currentIndex = 0;
	/// <summary>
	/// Stays -1 until the first setIndex; while it is -1, syncIndex does not dim or hide the
	/// unselected defenders.
	/// </summary>
	public int oldIndex = -1;

	public UILabel gemCountLabel;
	public UICamera inGameCamera;

	public Texture2D eliteTexture;

	public UIPanel damagePanel;
	public UIPanel armorPanel;
	public UIPanel ragePanel;

	public UILabel fireRateLabel;

	public UISprite damageFill;
	public UISprite armorFill;
	public UISprite rageFill;
	public UILabel[] damageSegLabels;
	public UILabel[] armorSegLabels;
	public UILabel[] rageSegLabels;
	public UILabel currentDamageLabel;
	public UILabel currentArmorLabel;
	public UILabel currentRageLabel;

	public UILabel currentDamagePrice;
	public UILabel currentArmorPrice;
	public UILabel currentRagePrice;
	public UILabel rekillerName;

	public UIButton trainDamageButton;
	public UIButton trainArmorButton;
	public UIButton trainRageButton;

	/// <summary>
	/// Set once an exit starts so later exitTraining calls return instead of starting another fade.
	/// </summary>
	private bool exiting = false;

	[System.Serializable]
	public class TrainingDef {
		public string rekillerName;
		public SimpleDefender prefab;
		public Transform locatorNode;
		public Transform defender;
		public int damageCost;
		public int armorCost;
		public int rageCost;
	}
	
	public TrainingDef[] trainingDefs;

	/// <summary>
	/// Sets AppManager's showGemStore flag, then leaves the scene the same way exitTraining does.
	/// </summary>
	public void exitToGemStore() {
		AppManager.instance.showGemStore = true;
		
		exiting = true;
		StartCoroutine( exitTrainingDelayed() );
	}

	public void exitTraining() {
		
		if( exiting ) {
			return;	
		}
		exiting = true;
		StartCoroutine( exitTrainingDelayed() );
	}

	/// <summary>
	/// Fades every UIPanel under inGameCamera and the screen out over 0.5 s and fades audio over
	/// 0.4 s. The 0.6 s wait lets these finish before mainScene loads.
	/// </summary>
	public IEnumerator exitTrainingDelayed() {
		
		foreach( UIPanel p in inGameCamera.GetComponentsInChildren<UIPanel>() ) {
			HOTween.To( p, 0.5f, "alpha", 0 );
		}
		
		iTween.CameraFadeTo( iTween.Hash( "amount", 1, "time", 0.5f ) );
		AudioController.StopAll( 0.4f );
		yield return new WaitForSeconds( 0.6f );
				
		Application.LoadLevel( "mainScene" );
	}
	
	void OnEnable() {
		// Paired with the removal in OnDisable so the handler is attached only while this object
		// is enabled.
		AppManager.instance.onGemTransaction += onGemTransaction;	
		
		// to pick up any new surveys, etc
		TapjoyAndroid.getTapPoints();
		
	}
	
	void OnDisable() {
		AppManager.instance.onGemTransaction -= onGemTransaction;	
	}

	// Use this for initialization
	void Start() {
		GA.API.Design.NewEvent( "OpenTrainingZone" );

		// The key's presence alone marks the welcome as seen, and it is saved at once so it shows
		// only on the first visit.
		if( !PlayerPrefsX.HasKey( "TIP_WelcomeToTrainingZone" ) ) {
			PlayerPrefsX.SetBool( "TIP_WelcomeToTrainingZone", true );
			PlayerPrefsX.Save();

			welcomePanel.alpha = 0;
			welcomePanel.gameObject.SetActive( true );
		}
		else {
			welcomePanel.gameObject.SetActive( false );
		}
		
		PlayerPrefsX.Save();

		for( int i = 0; i < defButtons.Length; i++ ) {
			// Saved zone and wave get 1 added before the unlock test, e.g. saved zone 0, wave 4
			// are passed as 1 and 5.
			bool unlocked = defButtons[i].GetComponent<ZoneWaveUnlock>().unlocked( PlayerPrefsX.GetInt( "CurrentZone", 0 ) + 1, PlayerPrefsX.GetInt( "CurrentWave", 0 ) + 1 );
			
			defButtons[i].gameObject.SetActive( unlocked );
		}

		int unlockCount = 0;
		for( int i = 0; i < defButtons.Length; i++ ) {
			if( defButtons[i].gameObject.activeSelf ) { 
				unlockCount += 1;
			}
		}
		
		Vector3 tempPos = defPanel.transform.localPosition;
		// Shifts the row left by half a cell per button beyond the first so it centers around x =
		// 0, e.g. cellWidth 150 and 4 unlocked give x = -75 * 3 = -225.
		tempPos.x = - ( defPanel.GetComponent<UIGrid>().cellWidth / 2f ) * ( unlockCount - 1 );
		defPanel.transform.localPosition = tempPos;
				
		iTween.CameraFadeAdd();
		// The screen starts opaque and clears over one second, while the UI panels are zeroed here
		// and only faded in one second later by the coroutine below.
		iTween.CameraFadeFrom( 1, 0 );
		
		
		foreach( UIPanel p in inGameCamera.GetComponentsInChildren<UIPanel>() ) {
			p.alpha = 0;
		}
		
		iTween.CameraFadeTo( iTween.Hash( "amount", 0, "time", 1f ) );

		AudioController.SetCategoryVolume( "Music", PlayerPrefsX.GetFloat( "MusicVolume", 1 ) );
		AudioController.SetCategoryVolume( "SFX", PlayerPrefsX.GetFloat( "EffectsVolume", 1 ) );
		AudioController.PlayMusic( "warehouse" );

		// set up skins for elite training defenders on training def
		for( int i = 0; i < trainingDefs.Length; i++ ) {
			// Renderer.material gives each renderer its own material instance, so swapping
			// _MainTex does not alter the shared asset; renderers without a main texture and the
			// ShadowBlob object are left alone.
			if( PlayerPrefsX.GetBool( trainingDefs[i].prefab.eliteID, false ) ) {
				
				Renderer[] currentDefRenderers = trainingDefs[i].defender.GetComponentsInChildren<Renderer>();
				
				foreach( Renderer r in currentDefRenderers ) {
					if( r.material != null && r.material.GetTexture("_MainTex") != null && r.gameObject.name != "ShadowBlob" ) {
						r.material.SetTexture( "_MainTex", eliteTexture );
					}
				}
			}
		}
		
		setIndex( 0 );
		syncIndex();
		
		// After a one-second delay, fades all panels under inGameCamera up to full alpha over 1.5
		// s.
		StartCoroutine( Utils.Misc.runCodeAfterDelay( 1f, () => {
			foreach( UIPanel p in inGameCamera.GetComponentsInChildren<UIPanel>() ) {
				HOTween.To( p, 1.5f, "alpha", 1 );
			}
		}) );
		
		// "n0" formats with group separators and no decimals, e.g. 12345 becomes "12,345" under an
		// English culture.
		gemCountLabel.text = AppManager.instance.gemBalance.ToString("n0");
	}
	
	/// <summary>
	/// Before switching, stops the "rageflash" tint on the outgoing defender and resets its colour
	/// to white, so a flash cut short by reselection does not stay tinted. The index is not
	/// range-checked and must be valid for trainingDefs and defButtonBackgrounds.
	/// </summary>
	public void setIndex( int index ) {
		
		// reset any color change too
		iTween.StopByName( trainingDefs[currentIndex].defender.gameObject, "rageflash", true );
		
		foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
			r.material.color = Color.white;			
		}
		
		oldIndex = currentIndex;
		currentIndex = index;
		syncIndex();
	}
	
	/// <summary>
	/// Shows the selected defender idling, plays its placed sound and sets its name, with " Elite"
	/// added when its elite flag is saved. Its button background becomes white at 140 while the
	/// others turn grey at 115 with their defenders hidden. It ends with syncUI.
	/// </summary>
	private void syncIndex() {

		for( int i = 0; i < trainingDefs.Length; i++ ) {
			
			if( i == currentIndex ) {
				
				if( !string.IsNullOrEmpty( trainingDefs[i].prefab.soundPlacedName ) ) {
					AudioController.Play( trainingDefs[i].prefab.soundPlacedName );
				}

				trainingDefs[i].defender.gameObject.SetActive( true );
				trainingDefs[i].defender.animation.Play( "Idle" );
				
				rekillerName.text = trainingDefs[i].rekillerName;
				
				if( PlayerPrefsX.GetBool( trainingDefs[i].prefab.eliteID, false ) ) {
					rekillerName.text += " Elite";
				}
				
				defButtonBackgrounds[i].color = Color.white;
				defButtonBackgrounds[i].transform.localScale = new Vector3( 140, 140, 1 );
			}
			else if( oldIndex != -1 ) {
				defButtonBackgrounds[i].color = new Color( 0.7f, 0.7f, 0.7f, 1f );
				defButtonBackgrounds[i].transform.localScale = new Vector3( 115, 115, 1 );
				trainingDefs[i].defender.gameObject.SetActive( false );				
			}
		}
		
		syncUI();
	}
	
	public void syncUI() {

		// Counts are saved under a stat prefix plus levels[0].achKillID, so each defender keeps
		// its own damage, armor and rage counts.
		int trainCount = PlayerPrefsX.GetInt( GameDefs.DAMAGE_TRAIN + trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		// The train button is hidden once the count equals MAX_TRAIN.
		trainDamageButton.gameObject.SetActive( trainCount != GameDefs.MAX_TRAIN );
			
		if( trainCount == 0  ) {
			
			HOTween.To( damageFill, 0.5f, "fillAmount", 0 );
			
			float eliteBonus = 0;
			
			if( PlayerPrefsX.GetBool( trainingDefs[currentIndex].prefab.eliteID, false ) ) {
				eliteBonus = GameDefs.EliteUpgradePercent;
			}
			
			// Base damage is levels[3].damageAmount raised by the elite percentage when the elite
			// flag is saved.
			float damage = trainingDefs[currentIndex].prefab.levels[3].damageAmount + ( trainingDefs[currentIndex].prefab.levels[3].damageAmount * eliteBonus );
			currentDamageLabel.text = damage.ToString("#.#");
		}
		else {
			// The bar fills in sixths, e.g. a count of 3 gives 0.5.
			HOTween.To( damageFill, 0.5f, "fillAmount", trainCount / 6f );
			
			float eliteBonus = 0;
			
			if( PlayerPrefsX.GetBool( trainingDefs[currentIndex].prefab.eliteID, false ) ) {
				eliteBonus = GameDefs.EliteUpgradePercent;
			}
			
			float damage = trainingDefs[currentIndex].prefab.levels[3].damageAmount + ( trainingDefs[currentIndex].prefab.levels[3].damageAmount * eliteBonus );
			
			// Each step adds 5% of the elite-adjusted base, e.g. base 20, no elite and count 3
			// give 20 + 20 * 0.15 = 23.
			damage += damage * ( trainCount * 5f / 100f );
			
			currentDamageLabel.text = damage.ToString("#.#");
		}
		
		fireRateLabel.text = "Per Hit\nFire Rate " + trainingDefs[currentIndex].prefab.levels[3].damageInterval.ToString("#.#") + "s";
		
		// Segment i shows the damage after step i + 1, so the labels preview every step whatever
		// the current count.
		for( int i = 0; i < damageSegLabels.Length; i++ ) {
			float eliteBonus = 0;
			
			if( PlayerPrefsX.GetBool( trainingDefs[currentIndex].prefab.eliteID, false ) ) {
				eliteBonus = GameDefs.EliteUpgradePercent;
			}
			
			
			
			float damage = trainingDefs[currentIndex].prefab.levels[3].damageAmount + ( trainingDefs[currentIndex].prefab.levels[3].damageAmount * eliteBonus );
			
			damage += damage * ( ( i + 1 ) * 5f / 100f );
			
			damageSegLabels[i].text = damage.ToString("#.#");
		}
		
		currentDamagePrice.text = trainingDefs[currentIndex].damageCost.ToString();
		
		// armor
		
		trainCount = PlayerPrefsX.GetInt( GameDefs.ARMOR_TRAIN +trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		trainArmorButton.gameObject.SetActive( trainCount != GameDefs.MAX_TRAIN );
			
		if( trainCount == 0  ) {
			HOTween.To( armorFill, 0.5f, "fillAmount", 0 );
			
			currentArmorLabel.text = "0";
		}
		else {
			HOTween.To( armorFill, 0.5f, "fillAmount", trainCount / 6f );			
			// Ten armor per step, e.g. count 4 shows "40".
			currentArmorLabel.text = ( trainCount * 10f ).ToString("#.#");
		}
		
		currentArmorPrice.text = trainingDefs[currentIndex].armorCost.ToString();
		
		// rage
		
		trainCount = PlayerPrefsX.GetInt( GameDefs.RAGE_TRAIN +trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		trainRageButton.gameObject.SetActive( trainCount != GameDefs.MAX_TRAIN );
		
		if( trainCount == 0  ) {
			HOTween.To( rageFill, 0.5f, "fillAmount", 0 );
			
			currentRageLabel.text = "6";
		}
		else {
			HOTween.To( rageFill, 0.5f, "fillAmount", trainCount / 6f );
			
			// Rage time starts at 6 and grows by TrainingRageIncSec per step.
			currentRageLabel.text = ( ( trainCount * GameDefs.TrainingRageIncSec ) + 6f ).ToString("#.#");
		}
		
		currentRagePrice.text = trainingDefs[currentIndex].rageCost.ToString();
	}
	
	/// <summary>
	/// A balance below the cost opens a native alert whose "Get More Gems" choice calls
	/// exitToGemStore. Otherwise all three buttons are disabled around the spend, and the sequence
	/// starts only when spendGems returns true.
	/// </summary>
	public void trainDamage() {
		
		if( AppManager.instance.gemBalance < trainingDefs[currentIndex].damageCost ) {
			
			AppManager.instance.alertBoxNative( "Not Enough Gems", "You don't have enough gems to train!", "Get More Gems", "OK", () => exitToGemStore() );
			return;
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = false;

		if( AppManager.instance.spendGems( trainingDefs[currentIndex].damageCost ) ) {
			StartCoroutine( trainDamageSequence() );
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = true;
	}
	
	/// <summary>
	/// Rechecks the saved count against MAX_TRAIN, then plays the tint flash, effect, sounds, cheer
	/// and camera shake. It saves the count plus one, logs an event with the new count such as
	/// "TrainedDamage3" and refreshes the UI. After 0.6 s the flash stops and colours go white,
	/// then 1.4 s more elapse.
	/// </summary>
	private IEnumerator trainDamageSequence() {
		
		int currentTrain = PlayerPrefsX.GetInt( GameDefs.DAMAGE_TRAIN +trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		if( currentTrain < GameDefs.MAX_TRAIN ) {
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				// The "rageflash" name is what setIndex and the end of each sequence stop by; the
				// armor and rage sequences use the same name with other colours.
				iTween.ColorTo( r.gameObject, iTween.Hash( "name", "rageflash", "r", 1.3f, "g", 0f, "b", 2f, "time", 0.3f, "looptype", iTween.LoopType.pingPong, "includechildren", false ) );
			}
			
			PoolManager.Pools["Training"].SpawnEffect( PoolManager.Pools["Training"].prefabs["trainDamageEffect"], trainingDefs[currentIndex].defender.position, Quaternion.identity, true );

			AudioController.Play( "rageStart" );
			AudioController.Play( trainingDefs[currentIndex].prefab.rageSound );
			
			trainingDefs[currentIndex].defender.animation.CrossFade( "Cheer", 0.2f );
			trainingDefs[currentIndex].defender.animation.CrossFadeQueued( "Idle", 0.2f, QueueMode.CompleteOthers );

			iTween.ShakePosition( Camera.main.gameObject, new Vector3( 0.3f, 0, 0.3f ), 1f );
			
			currentTrain += 1;
			
			PlayerPrefsX.SetInt( GameDefs.DAMAGE_TRAIN + trainingDefs[currentIndex].prefab.levels[0].achKillID, currentTrain );
			PlayerPrefsX.Save();
			
			GA.API.Design.NewEvent( "TrainedDamage" + (currentTrain).ToString() );
			
			syncUI();
			
			yield return new WaitForSeconds( 0.6f );
			
			iTween.StopByName( trainingDefs[currentIndex].defender.gameObject, "rageflash", true );
			
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				r.material.color = Color.white;			
			}
			
			yield return new WaitForSeconds( 1.4f );
		}
	}
	
		/// <summary>
		/// Same flow as trainDamage, using armorCost and trainArmorSequence.
		/// </summary>
		public void trainArmor() {
		
		if( AppManager.instance.gemBalance < trainingDefs[currentIndex].armorCost ) {
			
			AppManager.instance.alertBoxNative( "Not Enough Gems", "You don't have enough gems to train!", "Get More Gems", "OK", () => exitToGemStore() );
			return;
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = false;

		if( AppManager.instance.spendGems( trainingDefs[currentIndex].armorCost ) ) {
			StartCoroutine( trainArmorSequence() );
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = true;
	}
	
	/// <summary>
	/// Same steps as trainDamageSequence on the armor count, with a different tint and effect
	/// prefab.
	/// </summary>
	private IEnumerator trainArmorSequence() {
		
		int currentTrain = PlayerPrefsX.GetInt( GameDefs.ARMOR_TRAIN +trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		if( currentTrain < GameDefs.MAX_TRAIN ) {
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				iTween.ColorTo( r.gameObject, iTween.Hash( "name", "rageflash", "r", 1f, "g", 0.8f, "b", 2f, "time", 0.3f, "looptype", iTween.LoopType.pingPong, "includechildren", false ) );
			}
			
			PoolManager.Pools["Training"].SpawnEffect( PoolManager.Pools["Training"].prefabs["trainArmorEffect"], trainingDefs[currentIndex].defender.position, Quaternion.identity, true );

			AudioController.Play( "rageStart" );
			AudioController.Play( trainingDefs[currentIndex].prefab.rageSound );
			
			trainingDefs[currentIndex].defender.animation.CrossFade( "Cheer", 0.2f );
			trainingDefs[currentIndex].defender.animation.CrossFadeQueued( "Idle", 0.2f, QueueMode.CompleteOthers );

			iTween.ShakePosition( Camera.main.gameObject, new Vector3( 0.3f, 0, 0.3f ), 1f );
			
			currentTrain += 1;
			
			PlayerPrefsX.SetInt( GameDefs.ARMOR_TRAIN + trainingDefs[currentIndex].prefab.levels[0].achKillID, currentTrain );
			PlayerPrefsX.Save();
			
			GA.API.Design.NewEvent( "TrainedArmor" + (currentTrain).ToString() );
			
			syncUI();
			
			yield return new WaitForSeconds( 0.6f );
			
			iTween.StopByName( trainingDefs[currentIndex].defender.gameObject, "rageflash", true );
			
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				r.material.color = Color.white;			
			}
			
			yield return new WaitForSeconds( 1.4f );
		}
	}
	
	/// <summary>
	/// Same flow as trainDamage, using rageCost and trainRageSequence.
	/// </summary>
	public void trainRage() {
		
		if( AppManager.instance.gemBalance < trainingDefs[currentIndex].rageCost ) {
			
			AppManager.instance.alertBoxNative( "Not Enough Gems", "You don't have enough gems to train!", "Get More Gems", "OK", () => exitToGemStore() );
			return;
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = false;

		if( AppManager.instance.spendGems( trainingDefs[currentIndex].rageCost ) ) {
			StartCoroutine( trainRageSequence() );
		}
		
		trainDamageButton.isEnabled = trainRageButton.isEnabled = trainArmorButton.isEnabled = true;
	}
	
	/// <summary>
	/// Same steps as trainDamageSequence on the rage count, with a reddish tint and a smaller
	/// camera shake.
	/// </summary>
	private IEnumerator trainRageSequence() {

		int currentTrain = PlayerPrefsX.GetInt( GameDefs.RAGE_TRAIN +trainingDefs[currentIndex].prefab.levels[0].achKillID, 0 );
		
		if( currentTrain < GameDefs.MAX_TRAIN ) {
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				iTween.ColorTo( r.gameObject, iTween.Hash( "name", "rageflash", "r", 1f, "g", 0.3f, "b", 0.3f, "time", 0.3f, "looptype", iTween.LoopType.pingPong, "includechildren", false ) );
			}
			
			PoolManager.Pools["Training"].SpawnEffect( PoolManager.Pools["Training"].prefabs["trainRageEffect"], trainingDefs[currentIndex].defender.position, Quaternion.identity, true );

			AudioController.Play( "rageStart" );
			AudioController.Play( trainingDefs[currentIndex].prefab.rageSound );
			
			trainingDefs[currentIndex].defender.animation.CrossFade( "Cheer", 0.2f );
			trainingDefs[currentIndex].defender.animation.CrossFadeQueued( "Idle", 0.2f, QueueMode.CompleteOthers );

			iTween.ShakePosition( Camera.main.gameObject, new Vector3( 0.2f, 0, 0.2f ), 1f );
			
			currentTrain += 1;
			
			PlayerPrefsX.SetInt( GameDefs.RAGE_TRAIN + trainingDefs[currentIndex].prefab.levels[0].achKillID, currentTrain );
			PlayerPrefsX.Save();
			
			GA.API.Design.NewEvent( "TrainedRage" + (currentTrain).ToString() );
			
			syncUI();
			
			yield return new WaitForSeconds( 0.6f );
			
			iTween.StopByName( trainingDefs[currentIndex].defender.gameObject, "rageflash", true );
			
			foreach( Renderer r in trainingDefs[currentIndex].defender.GetComponentsInChildren<Renderer>() ) {
				r.material.color = Color.white;			
			}
			
			yield return new WaitForSeconds( 1.4f );
		}
	}

	/// <summary>
	/// Each select method maps one button to a fixed trainingDefs index and returns early when that
	/// index is already current, so the colour reset and placed sound are not replayed.
	/// </summary>
	public void selectBatter() {
		
		if( currentIndex == 0 ) {
			return;
		}
		
		setIndex( 0 );
	}
	
	public void selectHandgun() {
		
		if( currentIndex == 1 ) {
			return;
		}
		
		setIndex( 1 );
	}
	
	public void selectCrossbow() {
		
		if( currentIndex == 2 ) {
			return;
		}
		
		setIndex( 2 );
	}
	
	public void selectShotgun() {
		
		if( currentIndex == 3 ) {
			return;
		}
		
		setIndex( 3 );
	}
	
	public void selectFlamethrower() {
		
		if( currentIndex == 4 ) {
			return;
		}
		
		setIndex( 4 );
	}
	
	public void selectRifle() {
		
		if( currentIndex == 5 ) {
			return;
		}
		
		setIndex( 5 );
	}
	
	public void selectShockRifle() {
		
		if( currentIndex == 6 ) {
			return;
		}
		
		setIndex( 6 );
	}
	
	public void selectGrenadeLauncher() {
		
		if( currentIndex == 7 ) {
			return;
		}
		
		setIndex( 7 );
	}
	
	public void selectMachineGun() {
		
		if( currentIndex == 8 ) {
			return;
		}
		
		setIndex( 8 );
	}

	/// <summary>
	/// Handler for AppManager's gem events that shows the new balance with the same "n0" format as
	/// Start.
	/// </summary>
	public void onGemTransaction( int gemChange, int newBalance ) {

		gemCountLabel.text = newBalance.ToString("n0");

	}
}
