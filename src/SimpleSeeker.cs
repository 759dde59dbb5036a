/*
 * Drives one pooled enemy through a coroutine state machine, from waiting at spawn, to walking to
 * an entrance, the interior, the stairs and the closet target, with detours to fight nearby
 * defenders. Each state method loops while `state` is unchanged, and NextState then starts the
 * method named after the new state. Damage comes in through the Targetable hit delegate, splash,
 * burning and bonus-wave calls. Each damage path lowers currentHealth, updates the health bar and
 * can switch the state to Die. OnSpawned and OnDespawned reset the shared fields between uses from
 * the "Pool_Standard" pool, and OnSpawned restarts the machine in Idle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using System.Collections.Generic;
using Holoville.HOTween;
using Vectrosity;
using Utils;

/// <summary>
/// The required components are fetched in Awake and OnSpawned, so the behaviour assumes all four
/// are present on the same GameObject.
/// </summary>
[RequireComponent(typeof(Targetable))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(NavMeshAgent))]
public class SimpleSeeker : MonoBehaviour
{
	/// <summary>
	/// Arrival threshold in NavMeshAgent.remainingDistance units, shared by every moving state to
	/// decide that a destination has been reached.
	/// </summary>
	private const float CUT_OFF_DISTANCE = 1.5f;
	
	/// <summary>
	/// Each value needs a matching non-public instance method named value plus "State" (for example
	/// HeadingForStairs maps to HeadingForStairsState), because NextState looks the coroutine up by
	/// that name.
	/// </summary>
	public enum State
	{
		Idle,
		SearchingForEntrance,
		HeadingForInterior,
		HeadingForStairs,
		HeadingForAttacker,
		EatBrains,
		Attack,
		Die,
		Stun,
		IntroBeatDoor,
		Inactive,
		HeadingForCloset
	}

	/// <summary>
	/// Per-level tuning, chosen by indexing `levels` with `level`; syncLevel applies most of it
	/// whenever the level or spawn changes.
	/// </summary>
	[Serializable]
	public class SeekerLevel
	{
		public GameDefs.ZombieType type;
		
		public float healthAmount;
		public float damageAmount;
		public float damageInterval;
		public string[] animAttackNames;
		public string[] animDeathNames;
		public string[] animMoveNames;
		public string soundAttackName;
		/// <summary>
		/// Indexed with the same random index as animAttackNames in playAttackSound, so it needs at
		/// least as many entries as animAttackNames.
		/// </summary>
		public string[] soundAttackNames;
		public string soundDieName;
		public string soundWalkName;
		/// <summary>
		/// Objects shown only while this level is active; syncLevel hides the entries of every
		/// level and then re-enables those of the current one.
		/// </summary>
		public Transform[] visibleTransforms;
		
		/// <summary>
		/// Applied to "_MainTex" on every child renderer except the scooter, trail and shadow
		/// objects listed in syncLevel.
		/// </summary>
		public Vector2 textureOffset = new Vector2(0,0);
		public string animIdleName = "Idle";
		public string animPainName = "Pain";
		public float agentSpeed = 1.0f;
		public float animMoveSpeed = 1.0f;
		/// <summary>
		/// When false, a successful attack kill keeps the seeker in Attack instead of switching to
		/// EatBrains.
		/// </summary>
		public bool eatsBrains = true;
	}

	public State state;
	/// <summary>
	/// Holds the state the seeker was in when it died, which DieState reads to choose the eating
	/// death animation over gibbing or the normal death.
	/// </summary>
	public State stateDeath;
	public SeekerLevel[] levels;
	public string soundPainName;
	
	private float burnTimer = 0.0f;
	private VectorLine path;
	private AudioObject walkAudioObject;
	private float attackIntervalCounter = 0f;
	/// <summary>
	/// Counts entries into HeadingForStairsState since spawn; the first entry picks a stair of the
	/// entrance, later ones pick the nearest global stair.
	/// </summary>
	private int numRetargets;
	/// <summary>
	/// Set per swing in AttackState and also used as the index into soundAttackNames; -1 means the
	/// level has no attack animations.
	/// </summary>
	private int animAttackIndex = -1;
	private int animDeathIndex = -1;
	private int animMoveIndex = -1;
	
	[HideInInspector]
	public string spawnerTag;
	
	private Targetable targetable;
	
	/// <summary>
	/// Kept equal to currentHealth at spawn and level change, so currentHealth / startingHealth
	/// gives the health-bar fraction in the range 0 to 1.
	/// </summary>
	private float startingHealth = 100f;
	private float currentHealth = 100f;
	
	private HealthBarManager healthBarManager;
	private HealthBar healthBar;
	
	/// <summary>
	/// Extra speed multiplier added in bonus waves; HeadingForInteriorState sets it to 3, and
	/// OnSpawned clears it.
	/// </summary>
	private int baseBonusSpeed;

	private Transform burnEffect;
	public Transform hitParticleEffect;
	public GameObject seekTarget;
	public GameObject entranceTarget;
	
	private float lastHitTime;
	public NavMeshAgent agent;
	
	private GUIText objectLabel;
	
	public bool attacksWhenAttacked = true;
	public float maxChaseDistance = 10f;
	/// <summary>
	/// Negative means a retaliating seeker always locks on to its shooter in OnHit; otherwise it is
	/// the chance per hit, compared with Random.value.
	/// </summary>
	public float attackProbability = -1.0f;
	public bool attacksUnprovoked = true;
	
	private TargetTracker attacker;
	private GameObject closetTarget;
	
	/// <summary>
	/// -1 marks tar as inactive; any value of 0 or more is the seconds since applyTar, counted up
	/// in Update.
	/// </summary>
	private float tarTimer = -1.0f;
	private float stunTimer;
	private float baseAngularSpeed;
	
	private Vector3 lastExplosionPos;
	private Renderer[] renderers;
	
	public int killScore;
	public int killPrice;
	
	// gibbing
	private bool gibOnDeath;
	public float minGibScale = 0.5f;
	public float maxGibScale = 1.25f;
	private float gibForce = 300f;
	/// <summary>
	/// Compared in DieState with Random.Range(0,1) &lt;= gibChance, so the default -1 never gibs
	/// unless instantGib is set or a defender overrides the chance.
	/// </summary>
	private float gibChance = -1.0f;
	private bool instantGib;
	private float painSoundTimer;
	private float attackSoundTimer;
	public float painSoundMinGap = 1.0f;
	public float attackSoundMinGap = 1.0f;
	
	/// <summary>
	/// -1 means no zone; MinimapZoneCheck refreshes it once a second, and OnEnterAlarmZone pins it
	/// to GameDefs.onGreatRoomZone.
	/// </summary>
	public int onZone = -1;
	
	private int m_level;
	/// <summary>
	/// Setting the level runs syncLevel at once, which also resets health to that level's
	/// healthAmount.
	/// </summary>
	public int level{
		get
		{
			return m_level;
		}
		set
		{
			m_level = value;
			syncLevel();
		}
	}

	/// <summary>
	/// Writes both the starting and current values, so the health-bar fraction restarts at 1; zero
	/// or negative values throw.
	/// </summary>
	public float health{
		get{
			return currentHealth;
		}
		set{
			
			if( value <= 0f ){
				throw new System.Exception("Cannot set health to 0");
			}
			
			startingHealth = currentHealth = value;
		}
	}
	
	/// <summary>
	/// Bonus-wave damage: each hit shows the trail, pays bonus money and makes the seeker faster
	/// the more it is hurt. At zero health it awards a fixed kill and goes straight to Inactive,
	/// skipping DieState.
	/// </summary>
	public void takeDamageInBonusWave( float damage )
	{
		if( state != State.Die && state != State.Inactive && PoolManager.Pools["Pool_Standard"].IsSpawned(transform) ) 
		{
			foreach( Transform visible in levels[level].visibleTransforms )
			{
				if( visible.name == "ClownTrail" )
				{
					visible.gameObject.SetActive(true);
				}
			}
			
			currentHealth -= damage;
			AudioController.Play("coinPop", transform);
			healthBar.values[0] = currentHealth/startingHealth;
			HealthBarManager.Instance.Show( healthBar );
			
			if( animation["Pain"] != null ){
				animation.Blend("Pain",0.3f,0.1f);
			}
			
			lastHitTime = Time.time;
			
			if( currentHealth <= 0f )
			{
				PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.coinBonusLargeEffect, transform.position+new Vector3(0f,1f,0f), transform.rotation, true);
				PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.confettiEffect, transform.position+new Vector3(0f,1f,0f), transform.rotation, true);
				
				currentHealth = 0f;
				HealthBarManager.Instance.Hide( healthBar );
				AudioController.Play("clownHorn");
				state = State.Inactive;
				GameManager.instance.AwardKill(10,0,null);
			}
			else
			{
				PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.coinBonusSmallEffect, transform.position+new Vector3(0f,1f,0f), transform.rotation, true);
				AudioController.Play("clownLaugh", transform);
				// Speed grows with damage taken; with baseBonusSpeed 3 and half health the
				// multiplier is 3 + 1 + 0.5 * 5 = 6.5 times agentSpeed.
				setSpeedModifier( baseBonusSpeed + 1 + (1f-currentHealth/startingHealth)*5f );
				// The walk cycle speeds up alongside; at half health it plays at 1 + 0.5 * 3 =
				// 2.5.
				animation[levels[m_level].animMoveNames[animMoveIndex]].speed = 1 + (1f-currentHealth/startingHealth)*3f;
				agent.acceleration = 1000f;
				GameManager.instance.AwardBonusMoney( 5 );
			}
		}
	}

	/// <summary>
	/// Applies one defender hit after the defender's hitDelay, then updates health, pain feedback,
	/// splash and kill rewards.
	/// </summary>
	IEnumerator OnHitAfterDelay( SimpleDefender defender, TargetPro.HitEffectList effects, TargetPro.Target target )
	{
		if( defender.hitDelay > 0f )
		{
			yield return new WaitForSeconds( defender.hitDelay );
		}
		
		// Rechecked after the wait because the seeker may have died, gone inactive or been
		// despawned during the delay.
		if( state != State.Die && state != State.Inactive && PoolManager.Pools["Pool_Standard"].IsSpawned(transform) ) 
		{
			if( !string.IsNullOrEmpty( defender.levels[defender.level].soundImpactName ) )
			{
				AudioController.Play( defender.levels[defender.level].soundImpactName, transform );
			}
			
			if( defender.levels[defender.level].burnEffect )
			{
				setBurnEffect( defender.levels[defender.level].burnEffect );
			}
			
			GameManager.instance.playGlobalBloodSplat( transform.position + new Vector3(0f,1f,0f) );
			
			foreach( TargetPro.HitEffect effect in effects )
			{
				if( effect.name == "Damage" )
				{
					// Example: effect value 10 with eliteUpgradePercent 0.5 gives 15,
					// trainDamagePercent 0.2 raises it to 18, and a Damage booster doubles it to
					// 36.
					float totalDamage = effect.value + (effect.value * defender.eliteUpgradePercent);
					totalDamage += defender.trainDamagePercent * totalDamage;

					if ( defender.boosterType == GameDefs.BoosterType.Damage )
					{
						totalDamage *= 2.0f;
					}
					
					currentHealth -= totalDamage;

					// Splash uses the defender level's base damageAmount times
					// splashDamagePercentage, not the boosted total; with 20 and 0.5 every other
					// zombie in the radius takes 10.
					if( defender.levels[defender.level].splashDamageRadius > 0 )
					{
						foreach( SimpleSeeker ss in GameManager.instance.currentZombies )
						{
							if( ss.gameObject == this.gameObject )
							{
								//do nothing, we already damaged this guy
							}
							else
							{
								float distance = Vector3.Distance( transform.position, ss.transform.position );
								
								if( distance <= defender.levels[defender.level].splashDamageRadius )
								{
									ss.takeDamageFromSplash( defender.levels[defender.level].splashDamagePercentage * defender.levels[defender.level].damageAmount );
								}
							}
						}
					}
				}
			}

			
			healthBar.values[0] = currentHealth/startingHealth;
			HealthBarManager.Instance.Show( healthBar );
			
			playPainSound();
			
			if( animation["Pain"] != null ){
				animation.Blend("Pain",0.3f,0.1f);
			}
			
			lastHitTime = Time.time;
			
			if( currentHealth <= 0f ){
			
				currentHealth = 0f;
				
				HealthBarManager.Instance.Hide( healthBar );
				
				// Setting Die makes the running state coroutine's loop exit, and its NextState
				// call then starts DieState.
				stateDeath = state;
				state = State.Die;

				int moneyScale = 1;
				int pointsScale = 1;
				if (defender.boosterType == GameDefs.BoosterType.Money) 
				{
					AppManager.instance.achievements.reportCoinBoosterUse();
					moneyScale = 2;
				}
				if (defender.boosterType == GameDefs.BoosterType.Points) {
					AppManager.instance.achievements.reportPointsBoosterUse();
					pointsScale = 2;
				}
				// Money and points are doubled independently by the matching booster before the
				// kill is reported.
				GameManager.instance.AwardKill( killPrice * moneyScale, killScore * pointsScale, defender );
				if (defender.boosterType == GameDefs.BoosterType.Damage) 
				{
					AppManager.instance.achievements.reportDamageBoosterUse();
				}

				
				// Gib settings are copied from the killing defender so that DieState can use them
				// later.
				if( defender.levels[defender.level].gibOnKill )
				{
					gibOnDeath = true;
					gibForce = defender.levels[defender.level].gibForce;
					gibChance = defender.levels[defender.level].gibChance;
					// Points from the seeker toward the defender, lifted one unit; a directional
					// explosion centred one unit that way pushes the gibs away from the defender.
					Vector3 offsetDir = (defender.transform.position - transform.position + new Vector3(0f,1f,0f)).normalized;
					
					if( defender.levels[defender.level].gibDirectional ) {
						lastExplosionPos = transform.position + ( offsetDir * 1f );
					} else {
						lastExplosionPos = transform.position;
					}
				}

				if (moneyScale == 1)
				{
					PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.coinBonusSmallEffect, transform.position+new Vector3(0f,1f,0f), transform.rotation, true);
					AudioController.Play( "sellMerc", transform );
				}
				else
				{
					PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.coinBonus2x, transform.position+new Vector3(0f,1f,0f), transform.rotation, true);
					AudioController.Play( "coinPop", transform );
				}
			}
		}
	}
	
	/// <summary>
	/// Hit delegate registered in Awake; it may lock on to the shooter as attacker and then
	/// schedules the damage through OnHitAfterDelay.
	/// </summary>
	void OnHit(TargetPro.HitEffectList effects, TargetPro.Target target)
	{
		if( state != State.Die && state != State.Inactive )
		{
			// Retaliation only happens while walking toward the stairs, or toward the interior
			// with no attacker yet. The seeker must also be farther than attackGoalIgnoreDistance
			// from the closet target and within maxChaseDistance of the shooter.
			if( (state == State.HeadingForStairs || (state == State.HeadingForInterior && attacker == null)) 
				&& attacksWhenAttacked 
				&& Vector3.Distance( transform.position, closetTarget.transform.position) > GameManager.instance.attackGoalIgnoreDistance
				&& Vector3.Distance( transform.position, target.targetTracker.transform.position ) <= maxChaseDistance )
			{
				// The subscription lets AttackerRemoved clear the attacker when that defender
				// leaves play; OnDespawned and StunState unsubscribe again.
				if( attackProbability < 0f || UnityEngine.Random.value < attackProbability ) {
					attacker = target.targetTracker;
					attacker.gameObject.GetComponent<SimpleDefender>().onRemovedFromPlay += AttackerRemoved;
				}
			}
			
			// The defender is read from the shooter's TargetTracker, so every shooter needs a
			// SimpleDefender component.
			StartCoroutine( OnHitAfterDelay( target.targetTracker.GetComponent<SimpleDefender>(), effects, target ) );
		}
	}
	
	/// <summary>
	/// Kills at once with a forced gib; DieState ignores gibChance when instantGib is set, and the
	/// explosion is centred on the seeker.
	/// </summary>
	public void instantGibDeath()
	{
		currentHealth = 0;
		gibOnDeath = true;
		instantGib = true;
		
		HealthBarManager.Instance.Hide( healthBar );
		
		stateDeath = state;
		state = State.Die;
		
		GameManager.instance.AwardKill( killPrice, killScore, null );

		lastExplosionPos = transform.position;
	}

	/// <summary>
	/// Damage that does not come from a direct hit, used for splash and for burning; no defender is
	/// passed to AwardKill, so no booster scaling applies.
	/// </summary>
	public void takeDamageFromSplash( float damageAmount, bool playPainSound = true, bool playHitEffect = true ){
		
		if( state != State.Die && state != State.Inactive && PoolManager.Pools["Pool_Standard"].IsSpawned(transform)) 
		{
			if( playHitEffect ) {
				GameManager.instance.playGlobalBloodSplat( transform.position + new Vector3(0f,1f,0f) );
			}
			
			currentHealth -= damageAmount;
			healthBar.values[0] = currentHealth/startingHealth;
			HealthBarManager.Instance.Show( healthBar );
			
			if( animation["Pain"] != null ){
				animation.Blend("Pain",0.3f,0.1f);
			}
			
			lastHitTime = Time.time;
			
			if( currentHealth <= 0f ){
			
				currentHealth = 0f;
				HealthBarManager.Instance.Hide( healthBar );
				
				stateDeath = state;
				state = State.Die;
				
				GameManager.instance.AwardKill( killPrice, killScore, null );
				
				lastExplosionPos = transform.position;
			}
		}
	}
	
	public bool isBurning(){
		if( burnEffect != null ){
			return true;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Starts burning only if not already burning, then spreads to zombies within fireSpreadRadius.
	/// It spreads through setBurnEffectSingle, so fire reaches only one hop; this seeker is already
	/// burning, so the call on itself changes nothing.
	/// </summary>
	public void setBurnEffect( Transform burnEffect )
	{
		if( !isBurning() )
		{
			burnTimer = 0.0f;
			this.burnEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(burnEffect,transform.position+new Vector3(0,0,0),burnEffect.transform.rotation,false);
			
			foreach( SimpleSeeker seeker in GameManager.instance.currentZombies ){
				if( Vector3.Distance( seeker.transform.position, transform.position ) < GameManager.instance.fireSpreadRadius &&
					seeker.state != SimpleSeeker.State.Die ){
					seeker.setBurnEffectSingle( burnEffect );
				}
			}
		}
	}
	
	/// <summary>
	/// Same as setBurnEffect but without spreading further.
	/// </summary>
	void setBurnEffectSingle( Transform burnEffect )
	{
		if( !isBurning() )
		{
			burnTimer = 0.0f;
			this.burnEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(burnEffect,transform.position+new Vector3(0,0,0),burnEffect.transform.rotation,false);
		}
	}
	
	/// <summary>
	/// Scales the level's agentSpeed alone, without the zombieSpeedScale factor that syncLevel
	/// applies.
	/// </summary>
	public void setSpeedModifier( float speedPercentage )
	{
		agent.speed = levels[m_level].agentSpeed * speedPercentage;
	}
	
	public void playAttackSound() {
	
		if( attackSoundTimer >= attackSoundMinGap )
		{
			// Sound is limited by attackSoundMinGap; the timer resets only when a sound actually
			// plays.
			if( levels[m_level].soundAttackNames[animAttackIndex] != null )
			{
				AudioController.Play( levels[m_level].soundAttackNames[animAttackIndex], transform );
				attackSoundTimer = 0f;
			}
		}
	}
	
	public void playPainSound() {
		
		if( painSoundTimer >= painSoundMinGap )
		{
			if ( soundPainName != null ) {
				AudioController.Play( soundPainName, transform );
				painSoundTimer = 0f;
			}
		}
	}
	
	/// <summary>
	/// A second flash bang during a stun resets stunTimer and so restarts the 10-second stun.
	/// Otherwise the new state ends the current state loop, which then starts StunState.
	/// </summary>
	public void applyFlashBang()
	{
		if( state == State.Stun ) {
			stunTimer = 0f;
		} else if( state != State.Die && state != State.Inactive ) {
			state = State.Stun;
		}
	}
	
	/// <summary>
	/// Halves speed; Update restores a multiplier of 1.0 about one second later.
	/// </summary>
	public void applyTar()
	{
		setSpeedModifier( 0.5f );
		tarTimer = 0f;
	}
	
	void AttackerRemoved( SimpleDefender defender )
	{
		defender.onRemovedFromPlay -= AttackerRemoved;
		attacker = null;
	}
	
	/// <summary>
	/// Caches components and the scene's "ClosetTarget" object once per instance; per-spawn values
	/// are reset in OnSpawned instead.
	/// </summary>
	void Awake()
	{
		renderers = GetComponentsInChildren<Renderer>();
		closetTarget = GameObject.Find("ClosetTarget");

		agent = GetComponent<NavMeshAgent>();
		baseAngularSpeed = agent.angularSpeed;
		
		// Moving Pain to layer 1 lets the Blend calls on hits mix it over the walk or attack
		// animation without replacing it.
		if( animation["Pain"] != null ) {
			animation["Pain"].layer = 1;
		}
		
		targetable = GetComponent<Targetable>();
		
		targetable.AddOnHitDelegate( OnHit );
	}
	
	void OnEnterAlarmZone()
	{
		// Stopping by name works because OnSpawned started the coroutine with the same string.
		StopCoroutine( "MinimapZoneCheck" );
		onZone = GameDefs.onGreatRoomZone;
	}
	
	/// <summary>
	/// Each second, casts two units down from one unit above the seeker against the floor layers.
	/// The zone is the first hit's layer minus 15 (layer 17 gives 2), and lower layers give -1.
	/// </summary>
	IEnumerator MinimapZoneCheck()
	{		
		while( true ) {
			
			Ray newRay = new Ray( transform.position + new Vector3( 0f, 1f, 0f ), new Vector3( 0f, -1, 0f ) );
			RaycastHit[] hits = Physics.RaycastAll( newRay, 2.0f, GameManager.instance.currentFloorLayerMask );
			
			if( hits.Length > 0 ) {
				
				onZone = hits[0].collider.gameObject.layer - 15;
				
				if( onZone < 0 ) {
					onZone = -1;
				}
				
			} else {
				onZone = -1;
			}
			
			yield return new WaitForSeconds( 1f );
		}
	}
	
	/// <summary>
	/// Pool callback run on each reuse; it resets every per-spawn field before NextState starts
	/// IdleState.
	/// </summary>
	void OnSpawned()
	{
		spawnerTag = null;
		numRetargets = 0;

		foreach( Renderer renderer in renderers )
		{
			renderer.enabled = true;
		}
		
		instantGib = false;
		gibOnDeath = false;
		
		targetable.enabled = true;
		agent.enabled = true;
		
		healthBar = GetComponent<HealthBar>();
		healthBar.color = Color.red;
		HealthBarManager.Instance.Hide( healthBar );
		
		// The health setter sets both current and starting health, which the bar fraction on the
		// next line needs.
		health = levels[m_level].healthAmount;
		healthBar.values[0] = currentHealth/startingHealth;
		
		attackIntervalCounter = 0f;
		
		// Runs again after the setter, which also reapplies health and picks fresh random move and
		// death animations.
		syncLevel();
		
		foreach( Renderer r in renderers ) {
			r.material.color = new Color( 1f, 1f, 1f, 1f );
		}
		
		state = State.Idle;
		baseBonusSpeed = 0;
		tarTimer = -1.0f;
		onZone = -1;
		
		// Started by name so that OnEnterAlarmZone and DieState can stop it by name.
		StartCoroutine("MinimapZoneCheck");
		NextState();
	}
	
	/// <summary>
	/// Undoes per-spawn links: it unsubscribes from the attacker, resets the walkable mask to the
	/// "Default" nav layer only, and returns the burn effect to the pool.
	/// </summary>
	void OnDespawned()
	{	
		if ( attacker ) {
			attacker.gameObject.GetComponent<SimpleDefender>().onRemovedFromPlay -= AttackerRemoved;
		}
		attacker = null;
		
		seekTarget = null;
		entranceTarget = null;
		
		HealthBarManager.Instance.Hide( healthBar );
		
		agent.walkableMask = 1 << NavMesh.GetNavMeshLayerFromName( "Default" );
		
		if( burnEffect ){
			PoolManager.Pools["Pool_Standard"].DespawnEffect(burnEffect, false);
			burnEffect = null;
		}

		AudioObject[] audioObjects = gameObject.GetComponentsInChildren<AudioObject>();
		foreach (AudioObject audio in audioObjects) {
			audio.DestroyAudioObject();
		}

		iTween.Stop (gameObject, true);
	}
	
	void OnEnterSafeZone()
	{
		targetable.enabled = false;
	}
	
	/// <summary>
	/// Per-frame timers: health-bar visibility, burn damage, tar expiry and the pain and attack
	/// sound gaps.
	/// </summary>
	void Update(){
		if( GameManager.instance.alwaysShowHealth ) {
			HealthBarManager.Instance.Show( healthBar );
		} else {
			// The bar disappears two seconds after the last hit unless alwaysShowHealth is set.
			if( Time.time - lastHitTime > 2.0f ) {
				HealthBarManager.Instance.Hide( healthBar );
			}
		}
		
		if( burnEffect ){
			burnEffect.transform.position = transform.position;
			burnTimer += Time.deltaTime;
			
			// Burning deals 5 damage each full second, through the splash path without the blood
			// splat.
			if( burnTimer >= 1f ){
				takeDamageFromSplash( 5f, false, false );
				burnTimer = 0f;
			}
		}
		
		if( tarTimer >= 0f )
		{
			tarTimer += Time.deltaTime;
			
			// Also reports the tar use once the effect ends.
			if( tarTimer >= 1f ) {
				AppManager.instance.achievements.reportStickOilUse();
				tarTimer = -1.0f;
				setSpeedModifier( 1.0f );
			}
		}
		
		painSoundTimer += Time.deltaTime;
		attackSoundTimer += Time.deltaTime;
	}
	
	/// <summary>
	/// Setting the state makes IdleState's loop end and start SearchingForEntranceState.
	/// </summary>
	public void StartSeeking( GameObject entrance )
	{
		seekTarget = entrance;
		entranceTarget = entrance;
		
		state = State.SearchingForEntrance;
		
	}
	
	/// <summary>
	/// Applies the current level's visuals, animation picks, health, speeds and texture offset; the
	/// texture offset skips the named prop objects.
	/// </summary>
	public void syncLevel() {

		for( int i = 0; i < levels.Length; i++ ) {
			foreach( Transform visible in levels[i].visibleTransforms ) {
				visible.renderer.enabled = false;
			}
		}
		
		foreach( Transform visible in levels[level].visibleTransforms ) {
			visible.renderer.enabled = true;
		}
		
		// -1 marks a level with no death or move animations; the move states and DieState check
		// for it before playing.
		animDeathIndex = levels[m_level].animDeathNames.Length > 0 ? UnityEngine.Random.Range(0, levels[m_level].animDeathNames.Length) : -1;
		animMoveIndex = levels[m_level].animMoveNames.Length > 0 ? UnityEngine.Random.Range(0, levels[m_level].animMoveNames.Length) : -1;
		
		if( animMoveIndex != -1 ) {
			animation[levels[m_level].animMoveNames[animMoveIndex]].speed = levels[level].animMoveSpeed;
		}
		
		health = levels[m_level].healthAmount;
		agent.speed = levels[m_level].agentSpeed;
		agent.speed *= GameManager.instance.zombieSpeedScale;
		agent.angularSpeed = baseAngularSpeed * GameManager.instance.zombieSpeedScale;
		
		foreach( Renderer renderer in renderers )
		{
			if( renderer.gameObject.name != "ShadowBlob" &&
				renderer.gameObject.name != "ClownTrail" && 
				renderer.gameObject.name != "Scooter" && 
				renderer.gameObject.name != "Scooter_Wheel01" && 
				renderer.gameObject.name != "Scooter_Wheel02"){
				renderer.material.SetTextureOffset( "_MainTex", levels[level].textureOffset );
			}
		}
		
		// Unicycle levels start with their trail hidden; takeDamageInBonusWave turns it on when
		// hit.
		if( levels[level].type == GameDefs.ZombieType.Unicycle ||
			levels[level].type == GameDefs.ZombieType.Unicycle2 ||
			levels[level].type == GameDefs.ZombieType.Unicycle3 ) {
			foreach( Transform visible in levels[level].visibleTransforms ) {
				if( visible.name == "ClownTrail" ) {
					visible.gameObject.SetActive( false );
				}
			}
		}
	}

	public void setZombieVision( Camera camera )
	{
	}
	
	/// <summary>
	/// Waits frame by frame for a seek target, which StartSeeking sets.
	/// </summary>
	IEnumerator IdleState()
	{
		animation.CrossFade( levels[m_level].animIdleName, 0.2f );
		
		while( state == State.Idle ) {
			if( seekTarget != null ) {
				state = State.SearchingForEntrance;
				break;
			}
			yield return 0;
		}
		
		NextState();
	}
	
	IEnumerator SearchingForEntranceState()
	{
		if( animMoveIndex != -1 ) {
			animation.CrossFade( levels[m_level].animMoveNames[animMoveIndex], 0.2f);
			if (!string.IsNullOrEmpty(levels[m_level].soundWalkName))
			{
				walkAudioObject = AudioController.Play(levels[m_level].soundWalkName, transform);
			}
		}
		
		if( animMoveIndex != -1 ) {
			// Starts the walk cycle at a random point between 0 and 0.5 seconds.
			animation[levels[m_level].animMoveNames[animMoveIndex]].time = UnityEngine.Random.Range( 0f, 0.5f );
		}
		
		agent.SetDestination( seekTarget.transform.position );
		
		while( agent.pathPending ) {
			yield return 0;
		}
		
		while( state == State.SearchingForEntrance ) {
			if( agent.remainingDistance < CUT_OFF_DISTANCE ) {
				// An active front-door blocker sends the seeker into the door-beating state
				// instead of inside.
				state = GameManager.instance.frontDoorBlocker.activeSelf ? State.IntroBeatDoor : State.HeadingForInterior;
				agent.Stop();
				break;
			}
			yield return 0;
		}
		
		NextState();
	}
	
	IEnumerator HeadingForInteriorState()
	{
		// Only a seeker at exactly 100 health gets the bonus-wave speed-up and laugh.
		if( GameManager.instance.inBonusWave && currentHealth == 100 ) {
			AudioController.Play( "clownLaugh", transform );
			baseBonusSpeed = 3;
			setSpeedModifier( 2 );
		}
		
		if( animMoveIndex != -1 ) {
			animation.CrossFade( levels[m_level].animMoveNames[animMoveIndex], 1f);
		}
				
		// Widens navigation to the current nav layers so the agent can path past the entrance into
		// the interior.
		agent.walkableMask = GameManager.instance.currentNavMeshLayerMask;

		seekTarget = entranceTarget.GetComponent<EntranceInfo>().interior;
		agent.SetDestination( seekTarget.transform.position );
		
		while( agent.pathPending ) {
			yield return 0;
		}
		
		while( state == State.HeadingForInterior ) {
			
			// An attacker set by OnHit takes priority; otherwise, if attacksUnprovoked, the first
			// active defender within 2 units becomes the attacker.
			if( attacker != null ) {
				state = State.HeadingForAttacker;
				break;
			} else if( attacker == null && attacksUnprovoked )
			{
				// A matching defender must have a TargetTracker, and the subscription clears the
				// attacker when that defender leaves play.
				foreach( SimpleDefender defender in GameManager.instance.currentDefenders )
				{
					if( defender.gameObject.activeSelf &&
						Vector3.Distance( transform.position, defender.transform.position ) < 2f  && 
						defender.state == SimpleDefender.State.Active )
					{
						attacker = defender.GetComponent<TargetTracker>();
						
						if( attacker == null ) {
							throw new System.Exception("no targettracker component");
						}
						
						defender.onRemovedFromPlay += AttackerRemoved;
						state = State.HeadingForAttacker;
						break;
					}
				}
				
				if( state == State.HeadingForAttacker ) {
					break;
				}
			}
			
			if( agent.remainingDistance < CUT_OFF_DISTANCE )
			{
				state = State.HeadingForStairs;
				agent.Stop();
				break;
			}
			yield return 0;
		}
		
		NextState();
	}
	
	IEnumerator HeadingForStairsState()
	{
		// Counts each entry, including returns after fights, stuns or eating.
		numRetargets++;
		
		if( animMoveIndex != -1 ) {
			animation.CrossFade( levels[m_level].animMoveNames[animMoveIndex], 1f );
		}
		
		// Clears bit 0 of the walkable mask, so from here the agent no longer paths over nav layer
		// 0.
		agent.walkableMask = agent.walkableMask & ~1;

		// The first trip picks a random stair of the entrance and throws if it has none; later
		// trips go to the nearest stair in GameManager.stairTargets.
		if( numRetargets <= 1 )
		{
			EntranceInfo info = entranceTarget.GetComponent<EntranceInfo>();
			
			if( info.stairTargets.Length == 0 )
			{
				throw new System.Exception( "You didn't set any stair targets for this entrance! -> " + entranceTarget.name );
			}else if( info.stairTargets.Length == 1 )
			{
				seekTarget = info.stairTargets[0];
			}
			else
			{
				seekTarget = info.stairTargets[UnityEngine.Random.Range(0,info.stairTargets.Length)];
			}
		}
		else
		{		
			// With an empty global stair list, seekTarget keeps its previous value.
			float closestDist = float.MaxValue;
			foreach( GameObject go in GameManager.instance.stairTargets )
			{
				float dist = Vector3.Distance(transform.position, go.transform.position);
				if( dist < closestDist )
				{
					closestDist = dist;
					seekTarget = go;
				}
			}
		}
		
		agent.SetDestination( seekTarget.transform.position );
		
		while( agent.pathPending ) {
			yield return 0;
		}
		
		while( state == State.HeadingForStairs ) {
			
			if( attacker != null ) {
				
				state = State.HeadingForAttacker;
				break;
				
			} else if( attacker == null && attacksUnprovoked )
			{
				foreach( SimpleDefender defender in GameManager.instance.currentDefenders )
				{
					if( defender.gameObject.activeSelf && Vector3.Distance( transform.position, defender.transform.position ) < 2f  && 
						defender.state == SimpleDefender.State.Active) {

						attacker = defender.GetComponent<TargetTracker>();
						
						if( attacker == null ) {
							throw new System.Exception("no targettracker component");
						}
						
						defender.onRemovedFromPlay += AttackerRemoved;
						state = State.HeadingForAttacker;
						break;
					}
				}
			}
			
			// Reaching the stairs moves on to the closet without retargeting; agent.Stop runs
			// after the loop on every exit.
			if( agent.remainingDistance < CUT_OFF_DISTANCE ) {
				state = State.HeadingForCloset;
				break;
			}
			yield return 0;
		}
		
		agent.Stop();
		
		NextState();
	}

	IEnumerator HeadingForClosetState()
	{
		if( animMoveIndex != -1 )
		{
			animation.CrossFade( levels[m_level].animMoveNames[animMoveIndex], 1f);
		}
		
		seekTarget = closetTarget;
		agent.SetDestination( seekTarget.transform.position );
		
		while( agent.pathPending ) {
			yield return 0;
		}
		
		while( state == State.HeadingForCloset ) {
			
			if( agent.remainingDistance < CUT_OFF_DISTANCE ) {
				
				// Arrival at the closet counts as a breach, and the seeker goes inactive without
				// dying.
				GameManager.instance.ZombieBreach();
				state = State.Inactive;
				if (walkAudioObject!=null)
				{ 
					walkAudioObject.Stop();
					walkAudioObject = null;
				}
				break;
			}
			
			
			yield return 0;
		}
		
		agent.Stop();
		
		NextState();		
	}

	IEnumerator HeadingForAttackerState()
	{
		// Without an attacker the seeker falls back to the stairs.
		if( attacker != null ) {
			seekTarget = attacker.gameObject;
			Vector3 offsetDir = (transform.position - attacker.transform.position).normalized;
			
			// Aims 0.3 units short of the defender, on the seeker's side.
			agent.SetDestination( seekTarget.transform.position + offsetDir * .3f );
			
			while( agent.pathPending ) {
				yield return 0;
			}
			
			if( animMoveIndex != -1 ) {
				animation.CrossFade( levels[m_level].animMoveNames[animMoveIndex], 0.2f);
			}

			while( state == State.HeadingForAttacker ) {
				if( attacker == null ) {
				
					NavMeshHit hit;
					// When the attacker is gone, the nav layer under the agent decides the next
					// state: the "Default" layer means the seeker is still outside and heads for
					// the interior, any other layer means the stairs.
					agent.SamplePathPosition( -1, 0f, out hit );
					if( (hit.mask & ( 1 << NavMesh.GetNavMeshLayerFromName( "Default" ) )) != 0 ) {
						state = State.HeadingForInterior;
					} else {
						state = State.HeadingForStairs;
					}
					break;
				} else if( agent.remainingDistance < CUT_OFF_DISTANCE ) {
					state = State.Attack;
					break;
				}
				yield return 0;
			}
			
		}else{
			state = State.HeadingForStairs;
		}
		
		agent.Stop();
		
		NextState();
	}
	
	IEnumerator AttackState()
	{	
		// Turns to face the attacker over 0.5 seconds; each later swing turns again over 0.25
		// seconds.
		HOTween.To( gameObject.transform, 0.5f, "rotation",  Quaternion.LookRotation( attacker.transform.position - transform.position ) );
		
		while( state == State.Attack ) {
			if( attacker == null ) { //got removed from list
				NavMeshHit hit;
				agent.SamplePathPosition( -1, 0f, out hit );
				if( (hit.mask & ( 1 << NavMesh.GetNavMeshLayerFromName( "Default" ) )) != 0 ) {
					state = State.HeadingForInterior;
				} else {
					state = State.HeadingForStairs;
				}
				break;
			}
			
			// The counter starts at 0, so the first swing happens on the first frame, then once
			// every damageInterval seconds.
			attackIntervalCounter -= Time.deltaTime;
			if( attackIntervalCounter <= 0f )
			{
				animAttackIndex = levels[m_level].animAttackNames.Length > 0 ? UnityEngine.Random.Range(0, levels[m_level].animAttackNames.Length) : -1;

				playAttackSound();
				
				HOTween.To( gameObject.transform, 0.25f, "rotation",  Quaternion.LookRotation( attacker.transform.position - transform.position ) );
	
				if( animAttackIndex != -1 )
				{
					// Attack speed follows the damage interval: 0.5 s gives 1 / 0.5 + 0.25 = 2.25,
					// and 2 s gives 0.75, which is raised to the minimum of 1.
					animation[levels[m_level].animAttackNames[animAttackIndex]].speed = Mathf.Clamp(1f/levels[m_level].damageInterval + .25f, 1f, 5f);
					animation.CrossFade( levels[m_level].animAttackNames[animAttackIndex], 0.2f );
				}
				
				// A true result from takeDamage switches to EatBrains when the level eats brains.
				if( attacker.gameObject.GetComponent<SimpleDefender>().takeDamage( levels[m_level].damageAmount ) && levels[m_level].eatsBrains )
				{
					state = State.EatBrains;
					break;
				}
				
				attackIntervalCounter = levels[m_level].damageInterval;
			}
			
			
			yield return 0;
		}
		
		// Reset so the next attack sequence strikes immediately.
		attackIntervalCounter = 0f;
		
		NextState();
	}

	/// <summary>
	/// Plays the eating animation, spawns the defender death effect at the head after one second,
	/// then returns to the route after about three more seconds.
	/// </summary>
	IEnumerator EatBrainsState()
	{
		if(animation["DropAndEatBrains"])
		{
			animation.CrossFade("DropAndEatBrains");
			animation.CrossFadeQueued("EatBrains");
			animation.CrossFadeQueued("EatBrains");
			animation.CrossFadeQueued("EatBrains");
			animation.CrossFadeQueued("EatBrains");
		}

		// The effect is placed at the head's x and z with a fixed height of 0.05.
		yield return new WaitForSeconds(1.0f);

		Transform headTransform = Misc.SearchHierarchyForTransform( transform, "Bip001 Head" );
		
		if( headTransform ){
			Vector3 pos = new Vector3( headTransform.position.x, 0.05f, headTransform.position.z );
			PoolManager.Pools["Pool_Standard"].SpawnEffect( GameManager.instance.defenderDeathEffect.transform, pos, Quaternion.identity, true );
		}
		
		float eatTimer = 0f;
		while( state == State.EatBrains )
		{
			yield return 0;
			eatTimer += Time.deltaTime;
			if( eatTimer > 3.0f )
			{
				NavMeshHit hit;
				agent.SamplePathPosition( -1, 0f, out hit );
				if( (hit.mask & ( 1 << NavMesh.GetNavMeshLayerFromName( "Default" ) )) != 0 ) {
					state = State.HeadingForInterior;
				} else {
					state = State.HeadingForStairs;
				}
				break;
			}
		}
		
		NextState();
	}
    
	IEnumerator StunState()
	{
		agent.Stop();
		animation.Play("Idle");
		
		// The stun lasts 10 seconds unless applyFlashBang resets this timer. Afterwards the
		// attacker is dropped, and the nav layer chooses between interior and stairs as in the
		// other states.
		stunTimer = 0f;
		while( state == State.Stun )
		{
			stunTimer += Time.deltaTime;
			if( stunTimer >= 10f ) {
				if( attacker ) {
					attacker.gameObject.GetComponent<SimpleDefender>().onRemovedFromPlay -= AttackerRemoved;
				}
				attacker = null;
				NavMeshHit hit;
				agent.SamplePathPosition( -1, 0f, out hit );
				if( (hit.mask & ( 1 << NavMesh.GetNavMeshLayerFromName( "Default" ) )) != 0 ) {
					state = State.HeadingForInterior;
				} else {
					state = State.HeadingForStairs;
				}
			}
			
			yield return 0;
		}
		
		AppManager.instance.achievements.reportStunGrenadeUse();
		
		NextState();
	}
	
	/// <summary>
	/// Only stops and plays a random breach animation; this coroutine does not call NextState, so
	/// changing the state away from IntroBeatDoor does not by itself start another state coroutine.
	/// </summary>
	IEnumerator IntroBeatDoorState()
	{
		agent.Stop();
		
		float r = UnityEngine.Random.value;
		
		if( r > 0.7f ) {
			animation.CrossFade("Breach_BackRight",0.2f);
		}
		else if( r > 0.4f ) {
			animation.CrossFade("Breach_BackLeft",0.2f);
		}else{
			animation.CrossFade("Breach_BackMid",0.2f);
		}
		
		while( state == State.IntroBeatDoor ) {
			yield return 0;
		}
	}

	/// <summary>
	/// Shuts down targeting, audio, animation and navigation, then plays one of three deaths before
	/// going Inactive.
	/// </summary>
	IEnumerator DieState()
	{	
		StopCoroutine( "MinimapZoneCheck" );
		onZone = -1;
		
		if( burnEffect ){
			PoolManager.Pools["Pool_Standard"].DespawnEffect(burnEffect, false);
			burnEffect = null;
		}
		
		gameObject.GetComponent<Targetable>().enabled = false;
		
		if (walkAudioObject!=null)
		{ 
			walkAudioObject.Stop();
			walkAudioObject = null;
		}

		animation.Stop();
		HealthBarManager.Instance.Hide( healthBar );
		agent.enabled = false;
		
		if ( soundPainName != null ) {
			AudioController.Play( soundPainName, transform );
		}
		
		// A seeker killed while eating plays EatingDeath and fades out instead of gibbing.
		if( stateDeath == State.EatBrains ) {
			
			animation.Play("EatingDeath");
			yield return new WaitForSeconds(2.0f);
			
			foreach( Renderer r in renderers )
			{
				if( r.enabled ) {
					HOTween.To( r.material, 1.0f, "color",  new Color( 1f, 1f, 1f, 0f ) );
				}
			}
			
			yield return new WaitForSeconds(1.0f);
		}
		else
		{
			// Gibs on death need a gibbing kill (or instant gib) plus a roll within gibChance.
			if( gibOnDeath && (UnityEngine.Random.Range( 0f, 1f ) <= gibChance || instantGib) )
			{
				foreach( Renderer r in renderers ) {
					r.enabled = false;
				}
				Transform bipRoot = transform.Find("Bip001");
				if( bipRoot ) {
					PoolManager.Pools["Pool_Standard"].SpawnEffect( GameManager.instance.gibBlood, transform.position + new Vector3(0f,1f,0f), GameManager.instance.gibBlood.transform.rotation, true );
					// The bone list includes the Bip001 root itself; a gib is spawned at each
					// bone's position.
					Transform[] bones = bipRoot.GetComponentsInChildren<Transform>();
					int gibCtr = 0;
					foreach( Transform t in bones ){
						Transform gib = PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.gib, t.position, Quaternion.identity);
						if( gib ) {

							gib.gameObject.rigidbody.AddExplosionForce( gibForce, lastExplosionPos, 3.0f, 1.5f );
							gib.gameObject.rigidbody.AddRelativeTorque( Vector3.up * UnityEngine.Random.Range( 0, 50 ) );
							gib.gameObject.rigidbody.AddRelativeTorque( Vector3.right * UnityEngine.Random.Range( 0, 50 ) );
							gib.gameObject.rigidbody.AddRelativeTorque( Vector3.forward * UnityEngine.Random.Range( 0, 5 ) );
							
							float randomScale = UnityEngine.Random.Range( minGibScale, maxGibScale );
							gib.transform.localScale = new Vector3(randomScale, randomScale, randomScale);
							
							// Post-increment stops after the eighth gib (counter 0 through 7), and
							// a failed spawn also ends the loop.
							if( gibCtr++ >= 7 ) {
								break;
							}
						} else {
							break;
						}
					}
				}
				
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				// Normal death: a blood puddle, the death animation picked in syncLevel, then a
				// one-second fade after two seconds.
				PoolManager.Pools["Pool_Standard"].SpawnEffect( GameManager.instance.bloodPuddles, transform.position+new Vector3(0,0.8f,0), GameManager.instance.bloodPuddles.transform.rotation, true);
				if( animDeathIndex != -1 ) {
					animation.Play( levels[m_level].animDeathNames[animDeathIndex] );
				}
				
				yield return new WaitForSeconds(2.0f);
				
				foreach( Renderer r in renderers )
				{
					if( r.enabled ) {
						HOTween.To( r.material, 1.0f, "color",  new Color( 1f, 1f, 1f, 0f ) );
					}
				}
				
				yield return new WaitForSeconds(1.0f);
			}
		}
		
		// Both DieState and HeadingForClosetState end here, and Inactive is where the seeker
		// leaves the zombie list.
		state = State.Inactive;
		
		NextState();
	}
	
	/// <summary>
	/// Removes the seeker from GameManager and waits; it does not call NextState, so it only ends
	/// when the state is changed.
	/// </summary>
	IEnumerator InactiveState()
	{
		HealthBarManager.Instance.Hide( healthBar );
		
		if ( walkAudioObject != null )
		{ 
			walkAudioObject.Stop();
			walkAudioObject = null;
		}
		
		GameManager.instance.RemoveZombie( this );
		while( state == State.Inactive ) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Starts the coroutine for the current state; each state coroutine calls this once its loop
	/// ends, which chains the state machine.
	/// </summary>
	void NextState()
	{
		string methodName = state.ToString() + "State";
		// Lookup is by name among non-public instance methods, so a renamed or public state method
		// would not be found.
		MethodInfo mi = GetType().GetMethod( methodName, BindingFlags.NonPublic | BindingFlags.Instance );
		StartCoroutine( (IEnumerator)mi.Invoke( this, null ) );	
	}	
}
