/*
 * A defender unit that the player places on the floor. It shoots targets handed to it by its fire
 * controller, takes damage and heals, can carry one booster, and at its top level can charge and
 * unleash a timed rage mode. The integer level selects an entry in levels, and syncLevel copies
 * that entry into the FireController, TargetTracker, visible parts and animations. A small
 * coroutine state machine runs life-cycle behaviour: NextState starts the coroutine named after
 * the current state, and each one loops until state changes, then calls NextState again. Placement
 * validity, selection and upgrades share one range mesh owned by GameManager, which DrawTempMesh
 * rebuilds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable 0618

[RequireComponent(typeof(FireController))]
[RequireComponent(typeof(SmoothLookAtConstraint))]
[RequireComponent(typeof(TargetTracker))]
[RequireComponent(typeof(NavMeshObstacle))]
public class SimpleDefender : Placeable
{
	/// <summary>
	/// Health is kept in this unit range. The health bar shows currentHealth / MAX_HEALTH, and
	/// getStats reports armor as a percentage of this value.
	/// </summary>
	private const float MAX_HEALTH				= 100f;

	public Texture2D eliteTexture;
	public DefenderLevel[] levels;
	
	public int numZombieKills;
	
	/// <summary>
	/// True from doSpecialAttack until StopRage. While set, rechargeSpecial adds no charge and a
	/// second rage cannot start.
	/// </summary>
	private bool inRage;
	public string eliteID;
	/// <summary>
	/// A fraction added on top of base damage in getStats. syncLevel sets it only when the elite
	/// flag stored under eliteID is true.
	/// </summary>
	public float eliteUpgradePercent;
	/// <summary>
	/// syncLevel recomputes all three training values from stored counts, so they change only when
	/// syncLevel runs.
	/// </summary>
	public float trainDamagePercent;
	public float trainArmorPercent;
	public float trainRageSeconds;
	/// <summary>
	/// Rage charge on a 0 to 1 scale. For example, with rageChargeTime 90 a rageCharge of 45 reads
	/// as 0.5, and assigning 0.5 stores 45.
	/// </summary>
	public float rageChargeAmount
	{
		get
		{
			return rageCharge / rageChargeTime;
		}
		set
		{
			rageCharge = rageChargeTime * value;
		}
	}
	
	#region visible
	public Transform hitParticleEffect;
	#endregion
	
	public GameDefs.BoosterType boosterType;

	public int costBase;
	public int costUpgrade;
		
	public float hitDelay;
	
	/// <summary>
	/// Set on every hit that lands. Update uses it to hide the health bar after a quiet period, and
	/// recharge refuses to heal within 2 seconds of it.
	/// </summary>
	private float lastHitTime;
	
	/// <summary>
	/// Accumulated only by rechargeSpecial at level 3. It is reset to zero on spawn and when rage
	/// starts.
	/// </summary>
	private float rageCharge;
	/// <summary>
	/// Charge needed for a full bar. Rage becomes ready at 90% of it, which is 81 with the default
	/// of 90.
	/// </summary>
	public float rageChargeTime					= 90.0f;	
	/// <summary>
	/// Set once charge reaches the threshold and cleared when rage is used. While set, charging
	/// stops.
	/// </summary>
	private bool rageReady;
	
	/// <summary>
	/// Forces the health bar visible while the defender is selected. It is cleared by deselect,
	/// upgrade and despawn.
	/// </summary>
	private bool showHealth;
	
	private HealthBarManager healthBarManager;
	/// <summary>
	/// Fetched in OnSpawned. values[0] holds the health fraction and color reflects the armor
	/// booster.
	/// </summary>
	private HealthBar healthBar;
	
	public int maxZoneUnlock;
	public string maxUpgradeSpriteName;
	public string soundPlacedName;
	
	#region hide
	/// <summary>
	/// Enabled and disabled together with the tracker and fire controller. Its target is the first
	/// tracked target, or null when idle.
	/// </summary>
	public SmoothLookAtConstraint aimY;
	/// <summary>
	/// An index into levels. It is 0 to 3 in normal play, and 4 only while rage is active, so
	/// levels needs a fifth entry for rage.
	/// </summary>
	public int level;
	
	private FireController fireCtl;
	private TargetTracker ttCtl;
	/// <summary>
	/// One slot holds either the rage-armed effect spawned by rechargeSpecial or the rage-active
	/// effect spawned by StartSpecialAttack. doSpecialAttack despawns the armed one before the
	/// active one replaces it.
	/// </summary>
	private Transform rageEffect;
	/// <summary>
	/// Only the persistent booster visual is kept here so it can be despawned on booster change,
	/// death or despawn.
	/// </summary>
	private Transform boosterEffect;
	
	/// <summary>
	/// The alpha values matter: DrawTempMesh starts a new mesh at alpha 0 and fades it to 0.5.
	/// </summary>
	private Color validRangeMeshColor				= new Color(0.2f, 0.7f, 1f, 0.5f);
	private Color invalidRangeMeshColor				= new Color(1f, 0f, 0f, 0.4f);
	
	/// <summary>
	/// NextState turns this value into a coroutine name such as "ActiveState", so every enum member
	/// needs a private IEnumerator method with that exact name.
	/// </summary>
	public State state								= State.Inactive;
	private float currentHealth						= MAX_HEALTH;	
	/// <summary>
	/// Holds the looping attack sound. Get() is falsy when no sound is playing, which is how
	/// OnFireDel avoids starting a second loop.
	/// </summary>
	private PoolableReference<AudioObject> attackAudio		= new PoolableReference<AudioObject>();
	/// <summary>
	/// Written by onPlacingChanged and shown as a toast by stopPlaceMode when placement fails.
	/// </summary>
	private string reason;
	/// <summary>
	/// Cached once in Awake and reused for the elite texture swap, the rage colour flash and the
	/// death fade.
	/// </summary>
	private Renderer[] renderers;
	public string rageSound;
	
	public delegate void OnRemovedFromPlayDelegate(SimpleDefender defender);
	/// <summary>
	/// Raised on the killing hit in takeDamage, again when DieState starts, and from OnDespawned,
	/// so a handler can receive the same defender more than once.
	/// </summary>
	public event OnRemovedFromPlayDelegate onRemovedFromPlay;
	
	public enum State
	{
		Placing,
		Active,
		Die,
		Inactive
	}
	
	/// <summary>
	/// Seconds since the range mesh was last rebuilt during placement. Rebuilds wait for 0.1
	/// seconds, and in between the existing mesh is only moved.
	/// </summary>
	private float rebuildMeshTimer;
	#endregion
	
	
	/// <summary>
	/// A pooled object is switched off between uses, so effect renderers that were hidden in
	/// OnDisable are turned back on here.
	/// </summary>
	public void OnEnable()
	{
		// make sure renderers are enabled (from pool)
		if(rageEffect)
		{
			Renderer[] r = rageEffect.GetComponentsInChildren<Renderer>();
			foreach(Renderer _r in r)
				_r.enabled = true;
		}
		
		if(boosterEffect)
		{
			Renderer[] r = boosterEffect.GetComponentsInChildren<Renderer>();
			foreach(Renderer _r in r)
				_r.enabled = true;
		}
				
		// Coroutines stop when the GameObject is deactivated, so the state loop is restarted here
		// for whatever state is current.
		NextState();
	}
	
	public void OnDisable()
	{
		// make sure renderers are disabled (pool)
		if(HealthBarManager.Instance)
			HealthBarManager.Instance.Hide(healthBar);

		if(rageEffect)
		{
			Renderer[] r = rageEffect.GetComponentsInChildren<Renderer>();
			foreach(Renderer _r in r)
				_r.enabled = false;
		}
		
		if(boosterEffect)
		{
			Renderer[] r = boosterEffect.GetComponentsInChildren<Renderer>();
			foreach(Renderer _r in r)
				_r.enabled = false;
		}	
		
		// Does nothing unless rage is active. Otherwise it drops the level back to 3 and removes
		// the rage visuals.
		StopRage();
	}
	
	/// <summary>
	/// Speed is shots per second, the reciprocal of damageInterval: an interval of 0.5 shows
	/// "2.0/sec". The sprite name gets "LVL" plus the 1-based level above level 0, and "Default" at
	/// level 0.
	/// </summary>
	public override void showHelp()
	{
		GameManager.instance.showToastMessage("[ffd000]Level "+(level+1)+" [ffffff] [a1a1a1]Range:[ffffff] "+levels[level].damageRange+
			"  [a1a1a1]Damage:[ffffff] "+levels[level].damageAmount.ToString("n0")+
			"  [a1a1a1]Speed:[ffffff] "+(1/levels[level].damageInterval).ToString("n1")+"/sec",
			(level >0) ? maxUpgradeSpriteName+"LVL"+(level+1) : maxUpgradeSpriteName+"Default");			
	}
	
	#region MonoBehaviour
	/// <summary>
	/// Runs once per instance, so the controller callbacks and the wave event are registered only
	/// once even though the object is reused through the pool.
	/// </summary>
	void Awake()
	{		
		this.renderers = this.GetComponentsInChildren<Renderer>();
		
		// catch ctl events
		this.fireCtl = this.GetComponent<FireController>();
		this.fireCtl.AddOnTargetUpdateDelegate(this.OnTargetUpdateDel);
		this.fireCtl.AddOnIdleUpdateDelegate(this.OnTargetIdleUpdateDel);
		this.fireCtl.AddOnFireDelegate(this.OnFireDel);
		
		this.ttCtl = this.GetComponent<TargetTracker>();
		
		GameManager.instance.onWaveWon += 
			new GameManager.OnWaveWonDelegate(onWaveWon);
	}
	
	private void onWaveWon()
	{
		
	}

	/// <summary>
	/// Restores a saved defender straight into Active at the given level, skipping placement and
	/// its validity checks.
	/// </summary>
	public void OnGameLoaded(int l)
	{
		// set the level once spawned
		this.level = l;
		syncLevel();
		
		this.ttCtl.enabled = true;
		this.fireCtl.enabled = true;
		this.aimY.enabled = true;
	
		state = State.Active;		
	}
	
	/// <summary>
	/// Keeps the defender from tracking, aiming or firing while it is being dragged.
	/// </summary>
	protected override void startPlaceMode()
	{
		this.ttCtl.enabled			= false;
		this.fireCtl.enabled		= false;
		this.aimY.enabled			= false;
	}
	
	/// <summary>
	/// Returns whether the current position is allowed and redraws the range mesh in blue or red to
	/// match. All checks are skipped while the tutorial object is active.
	/// </summary>
	protected override bool onPlacingChanged()
	{
		bool valid = true;
		reason = null;
		
		if(!GameManager.instance.tutorial.gameObject.activeSelf)
		{
			// raycast to see if were indoors
			Ray r = new Ray(this.transform.position+new Vector3(0, 1, 0), new Vector3(0, -1, 0));
			// The ray starts 1 unit above the defender and reaches 2 units down, so a floor
			// collider must lie within 1 unit below its position.
			RaycastHit[] hits = Physics.RaycastAll(r, 2.0f, GameManager.instance.currentFloorLayerMask);
			if(hits.Length == 0)
			{
				valid = false;
				reason = "Can't place outdoors or in walls"; 
			}
			
			// Each later failing check overwrites reason, so the last failure wins. A spot too
			// close to both a zombie and a trap reports "Too close to traps".
			for(int x=0; x < GameManager.instance.currentZombies.Count; x++)
			{
				// Dying zombies are ignored, so a spot next to a corpse can still be valid.
				if(GameManager.instance.currentZombies[x].state != SimpleSeeker.State.Die && 
           			Vector3.Distance(this.transform.position, GameManager.instance.currentZombies[x].transform.position) < GameManager.instance.zombieMinCloseness)
				{
					valid = false;
					reason = "Too close to zombies";
					break;
				}

			}
			
			for(int x=0; x < GameManager.instance.currentDefenders.Count; x++)
			{
				if(GameManager.instance.currentDefenders[x].state != SimpleDefender.State.Die && 
           			Vector3.Distance(this.transform.position, GameManager.instance.currentDefenders[x].transform.position) < GameManager.instance.defenderMinCloseness)
				{
					valid = false;
					reason = "Too close to other ReKillers";
					break;
				}			
			}
			
			for(int x=0; x < GameManager.instance.currentTraps.Count; x++)
			{
				// Traps reuse the defender spacing and have no state filter, so every listed trap
				// counts.
				if(Vector3.Distance(this.transform.position, GameManager.instance.currentTraps[x].transform.position) < GameManager.instance.defenderMinCloseness)
				{
					valid = false;
					reason = "Too close to traps";
					break;
				}			
			}
		}	

		// limit # of mesh rebuilds
		if(valid)
		{		
			// Both branches share the 0.1 second throttle. Only the colour passed to DrawTempMesh
			// differs.
			if(this.rebuildMeshTimer >= 0.1F)
			{
				this.rebuildMeshTimer = 0;
				// build temp mesh
				this.DrawTempMesh(validRangeMeshColor, false);
			}
			else
			{
				// Between rebuilds, the old mesh is slid under the defender at ground height
				// instead of recomputing wall clipping.
				GameManager.instance.rangeMesh.transform.localPosition = new Vector3(this.transform.position.x, 0, this.transform.position.z);
			}
		}
		else
		{		
			if(this.rebuildMeshTimer >= 0.1F)
			{
				this.rebuildMeshTimer = 0;
				// build temp mesh
				this.DrawTempMesh(invalidRangeMeshColor, false);
			}
			else
			{
				GameManager.instance.rangeMesh.transform.localPosition = new Vector3(this.transform.position.x, 0, this.transform.position.z);
			}
		}
		
		return valid;
	}
	
	protected override void stopPlaceMode(bool validPlacement)
	{
		// The controllers wake only on a valid drop. After an invalid drop they stay off and state
		// stays Placing.
		this.ttCtl.enabled			= validPlacement;
		this.fireCtl.enabled		= validPlacement;
		this.aimY.enabled			= validPlacement;
	
		GameManager.instance.rangeMesh.SetActive(false);
			
		if(validPlacement)
		{
			if(!string.IsNullOrEmpty(this.soundPlacedName))
				AudioController.Play(this.soundPlacedName, this.transform);
			
			this.animation.CrossFade(this.levels[this.level].animIdleName, .2f);

			// Leaving Placing ends PlacingState's loop, which then starts ActiveState through
			// NextState.
			this.state = State.Active;
		}
		else
		{
			AudioController.Play("placeError");
			
			GameManager.instance.showToastMessage(reason);
			// Cleared after showing, so a stale reason cannot reappear on a later failed drop.
			reason = null;
		}
	}
	
	//
	// pooling
	//
	private void OnSpawned()
	{
		// Resets every per-use field when the pool hands this object out, leaving it in Placing at
		// level 0.
		this.rebuildMeshTimer = 0;
		this.inRage = false;
		this.numZombieKills = 0;
		
		// adjust attack animation speed
		for(int x=0; x < this.levels.Length; x++)
			for(int y=0; y < this.levels[x].animAttackNames.Length; y++)
				this.animation[this.levels[x].animAttackNames[y]].speed = this.levels[x].animAttackSpeed;
			
		// Spawns facing 180 degrees about its own up axis.
		this.transform.rotation = Quaternion.AngleAxis(180, this.transform.up);
	
		this.boosterType = GameDefs.BoosterType.Off;

		// level must be 0 before syncLevel runs, so that the level-0 parts and stats are applied.
		state		= State.Placing;
		level 		= 0;
		rageCharge 	= 0;
		rageReady	= false;
		syncLevel();
		
		this.healthBar = this.GetComponent<HealthBar>();
		this.healthBar.color = Color.green;
		HealthBarManager.Instance.Hide(healthBar);
		
		this.currentHealth = MAX_HEALTH;
		// Full health maps to a health bar value of 1.
		this.healthBar.values[0] = this.currentHealth / MAX_HEALTH;

		// Undoes the alpha fade from DieState and any leftover rage tint on a reused instance.
		Renderer[] r = this.GetComponentsInChildren<Renderer>();
		foreach(Renderer _r in r)
			_r.material.color = new Color(1, 1, 1, 1);

		// Hides the aim beam left over from a previous life.
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Tears down everything tied to this life: listeners, range mesh, sounds, beams, controllers,
	/// effects and tweens.
	/// </summary>
	private void OnDespawned()
	{
		this.showHealth = false;
		
		if(this.onRemovedFromPlay != null)
			this.onRemovedFromPlay(this);

		// The shared range mesh is hidden only when this defender is the selected one, so another
		// selection's mesh is left alone.
		if(GameManager.instance.selectedPlaceable &&
	       GameManager.instance.selectedPlaceable.gameObject == this.gameObject)
		GameManager.instance.rangeMesh.SetActive(false);

		// sometimes gun sounds dont die?
		AudioObject[] audio = this.gameObject.GetComponentsInChildren<AudioObject>();
		foreach(AudioObject a in audio)
			a.DestroyAudioObject();
		
		// Particle streams are shut off on every emitter under the object, not only the current
		// level's stream.
		if(this.levels[this.level].particleStream)
		{	
			ParticleEmitter[] pe = this.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter p in pe)
			{
				if(this.levels[this.level].gunLight) 
					this.levels[this.level].gunLight.gameObject.SetActive(false);
				
				p.emit = false;
			}
		}
	
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);
		
		// kill all controllers
		this.ttCtl.enabled		= false;
		this.fireCtl.enabled	= false;
		this.aimY.enabled		= false; this.aimY.target = null;

		HealthBarManager.Instance.Hide(this.healthBar);
	
		// stop shaking
		iTween.StopByName(this.gameObject, "rageflash");
		
		// destroy effects
		if(rageEffect)
		{
			// Effects go back to the shared pool and the field is nulled, so OnDisable and later
			// code do not touch a recycled effect.
			PoolManager.Pools["Pool_Standard"].DespawnEffect(rageEffect, false);
			rageEffect = null;
		}
		if(boosterEffect)
		{
			PoolManager.Pools["Pool_Standard"].DespawnEffect(boosterEffect, false);
			boosterEffect = null;
		}
		
		// Inactive keeps the restarted state loop idle until the next spawn sets Placing.
		state = State.Inactive;
		
		iTween.Stop(this.gameObject, true);
	}
	
	public override void Update()
	{
		// Must advance before base.Update, which may run placement checks that read this timer.
		this.rebuildMeshTimer += Time.deltaTime;
		
		base.Update();
		
		// show health bar
		if(GameManager.instance.alwaysShowHealth || showHealth)
		{
			// Selection or the global option keeps the bar visible regardless of recent hits.
			HealthBarManager.Instance.Show(healthBar);
		}
		// hide after a down period
		else if(Time.time - lastHitTime > ((GameManager.instance.tutorial.gameObject.activeSelf && 
		           (GameManager.instance.tutorial.state == Tutorial.State.WaitingForFirstWaveCompletion || 
		            GameManager.instance.tutorial.state == Tutorial.State.WaitingForAutoHealMessage)) ? 12 : 2)
		         )
		{
			// Otherwise the bar hides once 2 seconds pass without a hit, or 12 seconds during the
			// two tutorial waits. A hit at t = 10 stays visible until just after t = 12.
			HealthBarManager.Instance.Hide(healthBar);
		}
	}
	#endregion
	
	#region fire controller callback
	/// <summary>
	/// Called by the fire controller on each shot. A random attack clip is picked, and -1 means the
	/// level has no attack clips.
	/// </summary>
	private void OnFireDel(List<TargetPro.Target> targets)
	{
		// play attack animation
		int clip = (this.levels[this.level].animAttackNames.Length > 0)?
			Random.Range(0, this.levels[this.level].animAttackNames.Length) : -1;
		if(clip != -1)	this.animation.Play(this.levels[this.level].animAttackNames[clip]);
	
		// attack sound
		if(!string.IsNullOrEmpty(this.levels[this.level].soundAttackName))
		{
			if(this.levels[this.level].loopAttackSound)
			{
				// A looping attack sound is started only when none is playing.
				// OnTargetIdleUpdateDel or upgrade ends it.
				if(!this.attackAudio.Get())
				{
					// start sound?
					if(!string.IsNullOrEmpty(this.levels[this.level].soundStartAttackName))
					{
						AudioController.Play(this.levels[this.level].soundStartAttackName, this.transform);
				
						// start looping
						this.attackAudio = new PoolableReference<AudioObject>(
							AudioController.Play(this.levels[this.level].soundAttackName, this.transform, 1.0f, 0.5f));
					}
					else
					{
						// start looping
						this.attackAudio = new PoolableReference<AudioObject>(
							AudioController.Play(this.levels[this.level].soundAttackName, this.transform));
					}
				}
			}
			else AudioController.Play(this.levels[this.level].soundAttackName, this.transform);
		}
		
		// spawn muzzle flash
		foreach(Transform t in this.levels[this.level].muzzleFlashTransforms)
		{
			// One muzzle flash is spawned per muzzle transform, so a level with two barrels
			// flashes twice per shot.
			PoolManager.Pools["Pool_Standard"].SpawnEffect(this.levels[this.level].muzzleFlashEffect.transform,
			                                               t.position,
			                                               t.rotation,
			                                               true);
			if(this.levels[this.level].tracer)
			{
				// A tracer is spawned only when the first target is more than 3 units away. This
				// reads targets[0], so the list must not be empty when the level has a tracer.
				if(Vector3.Distance(targets[0].targetable.gameObject.transform.position, this.transform.position) > 3)
				{
					Transform tracer = PoolManager.Pools["Pool_Standard"].Spawn(this.levels[this.level].tracer, t.position, t.rotation);
       		 		tracer.GetComponent<Tracer>().target = targets[0].targetable.gameObject;
				}
			}
		}
		
		// gun light
		if(this.levels[this.level].gunLight)
			this.levels[this.level].gunLight.gameObject.SetActive(true);
		
		// reset anim to idle
		this.animation.CrossFadeQueued(this.levels[this.level].animIdleName, 0.2f,  QueueMode.CompleteOthers);
	}
	
	/// <summary>
	/// Called while targets are tracked. It switches the particle stream and aim beam to match the
	/// lock state and points aimY at the first target.
	/// </summary>
	private void OnTargetUpdateDel(List<TargetPro.Target> targets)
	{			
		// Stops the rotate tween named "initialrotate" on this object once real targeting begins.
		iTween.StopByName(this.gameObject, "initialrotate");
		
		for(int x=0; x < this.levels.Length; x++)
		{
			if(x != this.level)
				if(this.levels[this.level].particleStream)
				{	
					ParticleEmitter[] pe = this.GetComponentsInChildren<ParticleEmitter>();
					foreach(ParticleEmitter p in pe)
					{
						if(this.levels[this.level].gunLight)
							this.levels[this.level].gunLight.gameObject.SetActive(false);
						
						p.emit = false;
					}
				}
		}

		// Stream, gun light and aim beam are shown only while the controller is locked on, not
		// merely when a target exists.
		bool locked = this.fireCtl.isLockedOnTarget;
		if(this.levels[this.level].particleStream && locked)
		{

			ParticleEmitter[] pe = this.levels[this.level].particleStream.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter p in pe)
			{
				if(this.levels[this.level].gunLight)
					this.levels[this.level].gunLight.gameObject.SetActive(true);
				
				p.emit = true;
			}
		}
		
		if(this.levels[this.level].aimEffectTransform && targets.Count > 0 && locked)
		{
        	// The beam is shortened by 2 units and shown only if more than 2 units remain, so only
        	// for targets over 4 units away. A target 7 units away gives d = 5, a beam running 5
        	// units along the aim transform's forward axis.
        	float d = (targets[0].transform.position-this.transform.position).magnitude-2.0f;
			if(d > 2.0f)
			{
				this.levels[this.level].aimEffectTransform.SetPosition(0, this.levels[this.level].aimEffectTransform.transform.position);
				this.levels[this.level].aimEffectTransform.SetPosition(1, this.levels[this.level].aimEffectTransform.transform.position+this.levels[this.level].aimEffectTransform.transform.forward * d);
				this.levels[this.level].aimEffectTransform.gameObject.SetActive(true);
			}
			else
			{
				this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);	
			}
        }
        else if(this.levels[this.level].aimEffectTransform && !locked)
        {
        	this.levels[this.level].aimEffectTransform.gameObject.SetActive(locked);	
        }
		
		// target updated = rotate
		if(targets.Count > 0)
			this.aimY.target = targets[0].transform;
	}
	
	/// <summary>
	/// Called when there is nothing to shoot. It ends the looping sound, particle streams, gun
	/// light and aim beam, and clears the aim target.
	/// </summary>
	private void OnTargetIdleUpdateDel()
	{
		// handle attack sounds
		if(this.levels[this.level].loopAttackSound && this.attackAudio.Get())
		{
			// end sound?
			if(!string.IsNullOrEmpty(this.levels[this.level].soundStopAttackName))
			{
				// With a stop sound, the loop is cut at once and the stop sound covers the
				// transition. Without one, the loop fades over 0.3 seconds.
				this.attackAudio.Get().Stop();
				AudioController.Play(this.levels[this.level].soundStopAttackName, this.transform);
			}
			else
				this.attackAudio.Get().Stop(0.3f);
		}
		
		// kill all loop laser
		if(this.levels[this.level].particleStream)
		{	
			ParticleEmitter[] pe = this.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter p in pe)
			{
				if(this.levels[this.level].gunLight)
					this.levels[this.level].gunLight.gameObject.SetActive(false);
				
				p.emit = false;
			}
		}
		
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);
		
		this.aimY.target = null;
	}
	#endregion
	
	/// <summary>
	/// Applies the current level. Every level's visible parts are hidden first, so exactly the
	/// current level's parts end up shown. The same call also reapplies elite textures, training
	/// values and controller settings.
	/// </summary>
	public void syncLevel()
	{
		for(int i=0; i < this.levels.Length; i++)
			foreach(Transform t in this.levels[i].visibleTransforms)
				t.renderer.enabled = false;
		
		foreach(Transform t in this.levels[this.level].visibleTransforms)
			t.renderer.enabled = true;
		
		// feat elite upgrades
		if(PlayerPrefsX.GetBool(this.eliteID))
		{
			this.eliteUpgradePercent = GameDefs.EliteUpgradePercent;
			// The texture swap skips the object named "ShadowBlob" and any material without a main
			// texture.
			foreach(Renderer r in this.renderers)
				if(r.material != null &&
				   r.material.GetTexture("_MainTex") != null &&
				   r.gameObject.name != "ShadowBlob")
					r.material.SetTexture("_MainTex", this.eliteTexture);
		}
		
		// training upgrades
		this.trainDamagePercent = PlayerPrefsX.GetInt(GameDefs.DAMAGE_TRAIN+this.levels[0].achKillID, 0) * GameDefs.TrainingDamageIncPercent;
		this.trainArmorPercent = PlayerPrefsX.GetInt(GameDefs.ARMOR_TRAIN+this.levels[0].achKillID, 0) * GameDefs.TrainingArmorIncPercent;	
		this.trainRageSeconds = PlayerPrefsX.GetInt(GameDefs.RAGE_TRAIN+this.levels[0].achKillID, 0) * GameDefs.TrainingRageIncSec;	
		
		// setup firecontrol
		this.fireCtl.interval			= this.levels[this.level].damageInterval;
	
		// setup targettracker
        this.ttCtl.numberOfTargets 	= 1;
        // Only the x component of the vector is set, from damageRange.
        this.ttCtl.range			= new Vector3(this.levels[this.level].damageRange, 0, 0);

		// setup hit effect
		TargetPro.HitEffectList el = new TargetPro.HitEffectList();	
		// The hit effect carries only the level's listed damageAmount.
		el.Add(new TargetPro.HitEffect() { name = "Damage", value = this.levels[this.level].damageAmount});	
		
		this.fireCtl.effectsOnTarget =  el;
		
		this.fireCtl.ammoPrefab		= this.levels[this.level].ammoPrefab;
		
		// Layer 1 lets the pain clip blend over idle and attack clips on layer 0.
		if(!string.IsNullOrEmpty(this.levels[this.level].animPainName))
			this.animation[this.levels[this.level].animPainName].layer = 1;
		
		if(this.ttCtl.perimeter)
			this.ttCtl.perimeter.TRIGGER_DELAY_TIME = this.levels[this.level].onStayTriggerDelayOptimization;
		
		// Crossfades to the new level's idle clip.
		this.animation.CrossFade(this.levels[this.level].animIdleName, .2f);
	}
	
	/// <summary>
	/// Selectable only while Active, so defenders being placed, dying or pooled cannot be selected.
	/// </summary>
	public override bool canSelect()
	{
		if(state == State.Active && base.canSelect()) 
			return true;
		else return false;
	}
	
	/// <summary>
	/// Shows the health bar and draws the range mesh in the valid colour.
	/// </summary>
	public override void select()
	{	
		showHealth = true;
		this.DrawTempMesh(this.validRangeMeshColor, false);
	}
	
	public override void deselect()
	{
		showHealth = false;
		GameManager.instance.rangeMesh.SetActive(false);
	}
	
	/// <summary>
	/// Returns interval, damage, range and armor, one per line. Damage 10 with elite 0.1 gives 11;
	/// training 0.2 adds 2.2 for 13.2, and the Damage booster doubles that to 26.4. Armor training
	/// 0.3 gives 30, and the Armor booster averages it with 100 for 65%. The format "#.#" drops a
	/// leading zero, so an interval of 0.5 prints ".5s".
	/// </summary>
	public override string getStats()
	{
		float _damage = this.levels[this.level].damageAmount + 
			this.levels[this.level].damageAmount * this.eliteUpgradePercent;
			
			_damage += (this.trainDamagePercent * _damage);
		
		if(this.boosterType == GameDefs.BoosterType.Damage) _damage *= 2;

		float _armor = (this.trainArmorPercent * MAX_HEALTH);
		if(this.boosterType == GameDefs.BoosterType.Armor) _armor = (_armor + MAX_HEALTH)/2;

		return this.levels[this.level].damageInterval.ToString("#.#")+"s\n"+
			   _damage.ToString("#.#")+"\n"+
			   this.levels[this.level].damageRange+"\n"+
			   _armor+"%";
			
	}
	
	public override int getCost()
	{
		return this.costBase;
	}
	
	/// <summary>
	/// Level 3 is the top normal level, so there is no further upgrade price there. upgrade starts
	/// rage at that level instead.
	/// </summary>
	public override int getUpgradeCost()
	{
		if(this.level == 3)
			return 0;
		else
			return this.costUpgrade;
	}
	
	public override int getSalePrice()
	{
		return this.levels[this.level].salePrice;
	}
	
	/// <summary>
	/// Removal is handed to GameManager.RemoveDefender.
	/// </summary>
	public override void relieve()
	{
		GameManager.instance.RemoveDefender(this);
	}
	
	/// <summary>
	/// Replaces any active booster with the given one. syncLevel runs first, the old booster visual
	/// is despawned, and then the new type's visual, tint and first-time tip are applied.
	/// </summary>
	public void setBoosterType(GameDefs.BoosterType boosterType)
	{
		this.boosterType = boosterType;
		syncLevel();
		
		if(boosterEffect)
		{
			PoolManager.Pools["Pool_Standard"].DespawnEffect(boosterEffect, false);
			boosterEffect = null;
		}
	
		switch(boosterType)
		{
		case GameDefs.BoosterType.Off:
			// Each tip shows once, because its key is stored the first time. The Off case only
			// stores its key and shows no toast.
			if(!PlayerPrefsX.HasKey("TIP_BoosterOff"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterOff", true);
			}
				
			healthBar.color = Color.green;
			break;
		case GameDefs.BoosterType.Armor:
			if(!PlayerPrefsX.HasKey("TIP_BoosterArmorApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterArmorApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Armor Booster[ffffff] applied!  This ReKiller now takes half damage.");
			}
				
			healthBar.color = new Color(0.388f, 1, 1);
			// The persistent aura is stored for later despawn. The activation burst and light
			// pulse are spawned separately and not kept.
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterArmorEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterArmorActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = new Color(0.388f, 1, 1);
			break;
		case GameDefs.BoosterType.Health:
			if(!PlayerPrefsX.HasKey("TIP_BoosterHealthApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterHealthApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Health Booster[ffffff] applied!  This ReKiller now heals twice as fast.");
			}
				
			healthBar.color = Color.green;
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterHealthEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterHealthActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = Color.green;
			break;
		case GameDefs.BoosterType.Rage:
			if(!PlayerPrefsX.HasKey("TIP_BoosterRageApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterRageApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Rage Booster[ffffff] applied!  This ReKiller's rage charges twice as fast.");
			}
				
			healthBar.color = Color.green;
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterRageEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterRageActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = Color.red;
			break;
		case GameDefs.BoosterType.Money:
			if(!PlayerPrefsX.HasKey("TIP_BoosterCoinsApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterCoinsApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Coin Booster[ffffff] applied!  This ReKiller now earns double coins.");
			}
				
			healthBar.color = Color.green;
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterMoneyEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterMoneyActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = new Color(1, 1, 0);
			break;
		case GameDefs.BoosterType.Points:
			if(!PlayerPrefsX.HasKey("TIP_BoosterPointsApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterPointsApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Points Booster[ffffff] applied!  This ReKiller now earns double points.");
			}
				
			healthBar.color = Color.green;
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterPointsEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterPointsActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = new Color(1, 0.6f, 0);
			break;
		case GameDefs.BoosterType.Damage:
			if(!PlayerPrefsX.HasKey("TIP_BoosterDamageApplied"))
			{
				PlayerPrefsX.SetBool("TIP_BoosterDamageApplied", true);
				GameManager.instance.showToastMessage("[ffd000]Damage Booster[ffffff] applied!  This ReKiller now deals double damage.");
			}
				
			healthBar.color = Color.green;
			boosterEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterDamageEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);	
			PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.boosterDamageActivateEffect,
				this.transform.position + new Vector3(0, 2.1f, 0), GameManager.instance.boosterRageActivateEffect.rotation, true);
			PoolManager.Pools["Pool_Standard"].Spawn(GameManager.instance.lightPulseEffect,
				this.transform.position + new Vector3(0, 0.1f, 0), Quaternion.identity).light.color = new Color(.7f, .4f, 1);
			break;		
		}
	}
	
	/// <summary>
	/// At levels 0 to 2 this advances one level. At level 3 it triggers rage instead of upgrading.
	/// </summary>
	public override void upgrade()
	{
		// hide health bars
		this.showHealth = false;
		
		// next state
		if(level < 3)
		{
			// The looping attack sound and gun light belong to the old level, so they are cleared
			// before level changes.
			AudioController.Play("coin3");	

			// destroy any attack audio
			if(this.levels[this.level].loopAttackSound && this.attackAudio.Get())
				this.attackAudio.Get().DestroyAudioObject();
		
			// kill gun flash
			if(this.levels[this.level].gunLight) 
				this.levels[this.level].gunLight.gameObject.SetActive(false);
			
			// increase level
			this.level++;
			
			// audio
			if(!string.IsNullOrEmpty(this.levels[this.level].soundUpgradeName))
				AudioController.Play(this.levels[this.level].soundUpgradeName, this.transform);
			
			if(!string.IsNullOrEmpty(this.levels[this.level].soundAttackIdleName))
				AudioController.Play(this.levels[this.level].soundAttackIdleName, this.transform);

			// The range mesh is rebuilt with fadeOut set, which leaves it at alpha 0.
			syncLevel();
		
			// rebuild range mesh for the new level
			this.DrawTempMesh(this.validRangeMeshColor, true);
		}
		else if(level == 3)
			doSpecialAttack();
	}

	/// <summary>
	/// Heals only if the last hit was more than 2 seconds ago. The Health booster doubles the
	/// amount, and the result is capped at MAX_HEALTH: 90 health plus 8 with the booster is 106,
	/// stored as 100.
	/// </summary>
	public void recharge(float rechargeAmount)
	{
		if(Time.time - this.lastHitTime > 2.0f && currentHealth <= MAX_HEALTH)
		{
			float h = currentHealth;
			if(boosterType == GameDefs.BoosterType.Health) h += rechargeAmount * 2;
			else h += rechargeAmount;

			if(h > MAX_HEALTH) h = MAX_HEALTH;
			currentHealth = h;
			this.healthBar.values[0] = currentHealth / MAX_HEALTH;
		}
	}
	
	/// <summary>
	/// Charges only at level 3, while alive, not raging and not yet ready. The Rage booster doubles
	/// each amount, so at 1 per second with the booster, 81 of 90 is reached in about 41 seconds.
	/// </summary>
	public void rechargeSpecial(float rechargeAmount)
	{
		if(state != State.Die && !inRage && !rageReady && level == 3)
		{
			if(boosterType == GameDefs.BoosterType.Rage) 
				rageCharge += rechargeAmount * 2;
			else 
				rageCharge += rechargeAmount;
			
			if(rageCharge >= rageChargeTime * 0.9f)
			{
				rageReady = true;
				rageEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.rageArmedEffect, 
						this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);
			}
		}
	}
	
	/// <summary>
	/// Starts rage if it is charged. Readiness is checked first, so a "needs more time" toast is
	/// shown even for a dying defender.
	/// </summary>
	public void doSpecialAttack()
	{
		if(!rageReady) 
		{
			GameManager.instance.showToastMessage("[ff0000]RAGE [ffffff]needs more time to charge!", null, false);
			return;
		}
		
		if(state == State.Die || inRage) 
			return;
	
		if(!PlayerPrefsX.HasKey("TIP_RageRange"))
		{
			PlayerPrefsX.SetBool("TIP_RageRange", true);
			GameManager.instance.showToastMessage("[ffd000]TIP: [ffffff]Unleash your [ff0000]RAGE[ffffff] when zombies are within range.", null, false);
		}

		// track achievement
		AppManager.instance.achievements.reportRageUse();
			
		inRage = true;
		
		rageReady = false;
		rageCharge = 0;
		
		// kill ready to charge effect
		if(rageEffect)
		{
			PoolManager.Pools["Pool_Standard"].DespawnEffect(rageEffect, false);
			rageEffect = null;
		}

		// Both coroutines are started by name so that takeDamage can stop them with StopCoroutine
		// using the same strings.
		StartCoroutine("StartSpecialAttack");
		StartCoroutine("ExitSpecialAttackAfterDelay");	
	}
	
	/// <summary>
	/// Plays a 1 second wind-up with firing off, then switches to the rage level.
	/// </summary>
	private IEnumerator StartSpecialAttack()
	{
		// The colour tween is named "rageflash" so that StopRage and OnDespawned can stop it by
		// name.
		foreach(Renderer r in renderers)
			iTween.ColorTo(r.gameObject, iTween.Hash("name", "rageflash", "r", 1.0f, "g", 0.3f, "b", 0.3f, "time", 0.3f, "looptype", iTween.LoopType.pingPong, "includechildren", false));
		
		rageEffect = PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.rageActiveEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, false);		
		PoolManager.Pools["Pool_Standard"].SpawnEffect(GameManager.instance.rageEngageEffect,
				this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity, true);
			
		AudioController.Play(rageSound, this.transform);
		AudioController.Play("rageStart");

		this.animation.CrossFade(this.levels[this.level].animCheerName, .2f);
		this.fireCtl.enabled		= false;
		
		// kill aim indicator
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);
	
		// yield some time for anim to play
		yield return new WaitForSeconds(1);

		// switch to rage level
		this.fireCtl.enabled = true;
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(true);
		
		// Index 4 is the rage entry of levels, and syncLevel pushes its stats into the
		// controllers.
		this.level = 4;
		this.syncLevel();
		this.fireCtl.fireIntervalCounter = 0;
	}
	
	private IEnumerator ExitSpecialAttackAfterDelay()
	{
		// Counted from doSpecialAttack, so the 1 second wind-up is included. With trainRageSeconds
		// 2, rage lasts 8 seconds, 7 of them at level 4.
		yield return new WaitForSeconds(6 + this.trainRageSeconds);
		StopRage();
	}
	
	/// <summary>
	/// Guarded by inRage, so calls from the timer, from OnDisable and from takeDamage act at most
	/// once per rage.
	/// </summary>
	private void StopRage()
	{
		if(inRage)
		{
			inRage = false;
			
			level = 3;
			this.syncLevel();
			
			// kill rage effect
			if(rageEffect)
			{
				PoolManager.Pools["Pool_Standard"].DespawnEffect(rageEffect, false);
				rageEffect = null;
			}
			
			// stop shaking			
			iTween.StopByName(this.gameObject, "rageflash", true);
		
			// Tweens every cached renderer back to opaque white over 1 second after the flash
			// stops.
			foreach(Renderer r in renderers)
				iTween.ColorTo(r.gameObject, iTween.Hash("color", new Color(1, 1, 1, 1), "time", 1f, "includechildren", false));					
		}
	}
	
	/// <summary>
	/// Armor training removes its fraction first, then the Armor booster halves the rest: 20 damage
	/// at 0.25 armor is 15, or 7.5 with the booster. Returns true only on the hit that kills.
	/// </summary>
	public bool takeDamage(float damageAmount)
	{	
		if(state != State.Die)
		{			
			if(!string.IsNullOrEmpty(this.levels[this.level].animPainName))
				this.animation.Blend(this.levels[this.level].animPainName, .3f, .3f);
				
			damageAmount -= (damageAmount * trainArmorPercent);
			if(boosterType == GameDefs.BoosterType.Armor) currentHealth -= damageAmount/2;
			else currentHealth -= damageAmount;

			this.healthBar.values[0] = currentHealth / MAX_HEALTH;
			HealthBarManager.Instance.Show(healthBar);
			
			// particle effect
			PoolManager.Pools["Pool_Standard"].SpawnEffect(hitParticleEffect,
				this.transform.position+new Vector3(0, 2.0f, 0),
				this.transform.rotation,
				true);

			// Health is clamped to exactly 0 on death, which the return check below depends on.
			if(currentHealth <= 0)
			{
				// stop rage
				if(inRage)
				{
					// The rage coroutines are stopped first, so the timer cannot call StopRage
					// again after death.
					StopCoroutine("StartSpecialAttack");
					StopCoroutine("ExitSpecialAttackAfterDelay");
					StopRage();
				}
				
				// kill rage effect
				if(this.rageEffect)
				{
					PoolManager.Pools["Pool_Standard"].DespawnEffect(rageEffect, false);
					rageEffect = null;
				}

				// kill booster effect
				if(this.boosterEffect)
				{
					PoolManager.Pools["Pool_Standard"].DespawnEffect(boosterEffect, false);
					boosterEffect = null;
				}
				
				currentHealth = 0;
				HealthBarManager.Instance.Hide(healthBar);

				// Switching to Die ends ActiveState's loop, which then starts DieState.
				state = State.Die;
				
				if(this.onRemovedFromPlay != null)
					this.onRemovedFromPlay(this);
				
				if(!PlayerPrefsX.HasKey("TIP_ZombiesAttack"))
				{
					PlayerPrefsX.SetBool("TIP_ZombiesAttack", true);
					GameManager.instance.showToastMessage("[ffd000]TIP: [ffffff]Place ReKillers out of zombie paths to survive longer", null, false);
				}
			}
			
			lastHitTime = Time.time;
			if(currentHealth == 0) 
				return true;
			else 
				return false;
		}
		else return false;
	}
	
	#region StateMachine
	/// <summary>
	/// Waits one frame per loop until state changes, then hands over to the coroutine for the new
	/// state.
	/// </summary>
	private IEnumerator ActiveState()
	{
		this.animation.CrossFade(this.levels[this.level].animIdleName, 0.25f);
		
		while(state == State.Active)
			yield return 0;
		
		this.NextState();
	}
		
	/// <summary>
	/// Plays the placing clip once, if the level has one, and waits until stopPlaceMode or
	/// OnGameLoaded moves on.
	/// </summary>
	private IEnumerator PlacingState()
	{
		if(!string.IsNullOrEmpty(this.levels[this.level].animPlacingName))
			this.animation.Play(this.levels[this.level].animPlacingName);

		while(state == State.Placing)
			yield return 0;
		
		this.NextState();		
	}
	
	/// <summary>
	/// An idle loop for pooled objects. OnSpawned's switch to Placing releases it.
	/// </summary>
	private IEnumerator InactiveState()
	{
		while(state == State.Inactive)
			yield return 0;
		
		this.NextState();		
	}
	
	/// <summary>
	/// Shuts down sound, beams, boosters, selection and controllers, then plays the death clip.
	/// </summary>
	private IEnumerator DieState()
	{
		// notify 
		if(this.onRemovedFromPlay != null)
			this.onRemovedFromPlay(this);
		
		// kill any attack audio
		if(this.levels[this.level].loopAttackSound && 
			this.attackAudio.Get())
			this.attackAudio.Get().DestroyAudioObject();
		
		if(this.levels[this.level].particleStream)
		{	
			ParticleEmitter[] pe = this.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter p in pe)
			{
				if(this.levels[this.level].gunLight)
					this.levels[this.level].gunLight.gameObject.SetActive(false);
				
				p.emit = false;
			}
		}
	
		if(this.levels[this.level].aimEffectTransform)
			this.levels[this.level].aimEffectTransform.gameObject.SetActive(false);
		
		// kill booster effect
		if(boosterEffect)
		{
			PoolManager.Pools["Pool_Standard"].DespawnEffect(boosterEffect, false);
			boosterEffect = null;
		}
		
		// audio fx
		if(!string.IsNullOrEmpty(this.levels[this.level].soundDieName))
			AudioController.Play(this.levels[this.level].soundDieName, this.transform);
		
		// Clears the GameManager selection if this defender was selected.
		if(GameManager.instance.selectedPlaceable == this)
			GameManager.instance.DeselectCurrentSelection();

		// kill all controllers
		this.aimY.enabled		= false; this.aimY.target = null;
		this.fireCtl.enabled	= false;

		// play death anim
		this.animation.CrossFade(this.levels[this.level].animDeathName, 0.20f);
		
		HealthBarManager.Instance.Hide(this.healthBar);
		
		// wait a sec before fade
		yield return new WaitForSeconds(1);
		
		// fade out
		foreach(Renderer r in renderers)
			if(r.enabled)	Holoville.HOTween.HOTween.To(r.material, 6, "color", new Color(1, 1, 1, 0));
		
		// wait for it so we can recall
		yield return new WaitForSeconds(6);	
		
		// Runs only after the full 7 seconds of waiting, so the loss counts and the defender is
		// removed once the fade is done.
		GameManager.instance.defendersLostThisZone++;
		GameManager.instance.RemoveDefender(this);
	}
    #endregion
    
	#region Utility methods
	/// <summary>
	/// Looks up a non-public instance method named after the state, for example "DieState", and
	/// starts it as a coroutine. A state without a matching method makes GetMethod return null and
	/// the Invoke call throw.
	/// </summary>
	private void NextState()
	{
		// start the new active coroutine
		string methodName = this.state.ToString()+"State";
		System.Reflection.MethodInfo info = this.GetType().GetMethod(methodName, 
			BindingFlags.NonPublic|BindingFlags.Instance);
		
		StartCoroutine( (IEnumerator)info.Invoke(this, null));
	}

	/// <summary>
	/// Builds a floor polygon for the current level's range. Points sampled round a circle are
	/// clipped by a line cast against the Walls layer, then triangulated into the shared range mesh
	/// and tinted with the given colour.
	/// </summary>
	private void DrawTempMesh(Color color, bool fadeOut = false)
	{		
		iTween.StopByName(GameManager.instance.rangeMesh, "fadeOutRangeMesh");
		
		List<Vector2> circlePolygon 	= new List<Vector2>();
		circlePolygon.Clear ();

		// With a 0.1 radian step, angle runs from 0 to 6.2, giving 63 points around the circle.
		float theta 					= 0.1f;
		float r 						= this.levels[this.level].damageRange;

		float angle						= 0;

		Vector3 pos						= this.transform.position;
		// Casts run just above the floor at y = 0.1 toward endpoints at 0.05.
		pos.y = 0.1f;
		
		while (angle < (Mathf.PI * 2.0f)) 
		{
			// do the cast
			RaycastHit info;
			Vector3 p = new Vector3( r * Mathf.Cos (angle) + pos.x, 
                            0.05f,
                            r * Mathf.Sin (angle) + pos.z);
			
			// If a wall lies between the centre and the sample point, the point is pulled in to
			// the hit point, so the range shape stops at walls.
			if(Physics.Linecast(pos, p, out info, 1<<LayerMask.NameToLayer("Walls")))
			{
				p.x = info.point.x;
				p.z = info.point.z;
			}
			
			// Vertices are stored relative to the defender, and the mesh object is moved to the
			// defender's x and z.
			circlePolygon.Add(new Vector2( p.x-pos.x, 
			                              	p.z-pos.z));
			angle += theta;
		}
		
		Vector2[] v2_verts 				= circlePolygon.ToArray();
		if(v2_verts.Length < 2)
			return;

		// convert to clockwise, since that's what ndgon needs
		Utils.Geometry.Polygon pc = Utils.Geometry.Convexity(v2_verts, false);
		// Convexity is tested and the point order is reversed for convex or
		// counter-clockwise-reported cases, so the triangulator receives the winding it needs.
		if(pc == Utils.Geometry.Polygon.ConcaveClockwise || pc == Utils.Geometry.Polygon.Convex)
			System.Array.Reverse(v2_verts);
		
		Triangulator tr 				= new Triangulator(v2_verts);
		int[] indices 					= tr.Triangulate();
	
		Vector3[] verts					= new Vector3[v2_verts.Length];
		for(int x=0; x < verts.Length; x++)
			verts[x] = new Vector3(v2_verts[x].x, 0.02f, v2_verts[x].y);
		
		// The previous mesh is destroyed before replacement. The mesh is rebuilt often during
		// placement, and old meshes would otherwise pile up.
		Destroy(GameManager.instance.rangeMesh.GetComponent<MeshFilter>().sharedMesh);
		Mesh m 							= new Mesh();
		GameManager.instance.rangeMesh.GetComponent<MeshFilter>().sharedMesh = m;
		m.vertices 						= verts;
		m.triangles 					= indices;
		m.RecalculateBounds();
	
		GameManager.instance.rangeMesh.transform.localPosition = new Vector3(pos.x, 0, pos.z);

		// On first show, the mesh starts transparent and fades to alpha 0.5. If it is already
		// visible, only the colour is tweened.
		if(!GameManager.instance.rangeMesh.activeSelf)
		{
			GameManager.instance.rangeMesh.SetActive(true);	
			
			MeshRenderer _mr 				= GameManager.instance.rangeMesh.GetComponent<MeshRenderer>();
			_mr.sharedMaterial.color 		= new Color(color.r, color.g, color.b, 0);
			if(!fadeOut)
				iTween.FadeTo(GameManager.instance.rangeMesh, iTween.Hash("amount", .5f, "time", .15f));
		}
		else
		{
			if(!fadeOut)
				iTween.ColorTo(GameManager.instance.rangeMesh, iTween.Hash("color", color, "time", .150f));
		}
		
		// With fadeOut set, the material alpha ends at 0.
		if(fadeOut)
		{
			MeshRenderer _mr 				= GameManager.instance.rangeMesh.GetComponent<MeshRenderer>();
			_mr.sharedMaterial.color 		= new Color(color.r, color.g, color.b, 0);
		}
	}
	#endregion
	
	/// <summary>
	/// Settings for one level. Entries 0 to 3 are the normal levels and entry 4 is used during
	/// rage.
	/// </summary>
	[System.Serializable]
	public class DefenderLevel
	{
		public string levelName;		
		
		public float damageAmount;
		/// <summary>
		/// Seconds between shots. It feeds the fire controller, and showHelp prints its reciprocal.
		/// </summary>
		public float damageInterval;
		/// <summary>
		/// Radius used for both target tracking and the range mesh.
		/// </summary>
		public float damageRange;
		
		#region animation stuff
		public string animPlacingName		= string.Empty;
		public string animIdleName			= string.Empty;
		public string animDeathName			= string.Empty;
		public string animPainName			= string.Empty;
		public string animCheerName			= string.Empty;
		public string[] animAttackNames;
		/// <summary>
		/// OnSpawned applies this speed to every attack clip of the level.
		/// </summary>
		public float animAttackSpeed		= 1.0f;
		#endregion
		
		#region audio names
		/// <summary>
		/// When set, the attack sound loops while firing instead of playing once per shot.
		/// </summary>
		public bool loopAttackSound;
		public string soundAttackName;
		public string soundAttackIdleName;
		public string soundStartAttackName;
		public string soundStopAttackName;
		public string soundImpactName;
		public string soundDieName;
		public string soundPlacedName;
		public string soundUpgradeName;
		#endregion

		/// <summary>
		/// Emitters under this object are turned on while locked on a target and off when idle.
		/// </summary>
		public GameObject particleStream;
		
		public GameObject muzzleFlashEffect;
		public Transform[] muzzleFlashTransforms;
		public Transform tracer;
		
		/// <summary>
		/// Parts whose renderers are shown only while this level is current.
		/// </summary>
		public Transform[] visibleTransforms;
		
		public float gibForce				= 300f;
		public float gibChance				= -1;
		public int salePrice;
		
		public Transform ammoPrefab;
		public Transform burnEffect;
		
		public bool  gibOnKill;
		public bool gibDirectional;
		
		public Light gunLight;
		
		public float splashDamageRadius;
		public float splashDamagePercentage;
		
		#region hidden
		/// <summary>
		/// A LineRenderer used as the aim beam. Both ends are set each target update.
		/// </summary>
		public LineRenderer aimEffectTransform;
		/// <summary>
		/// Only levels[0]'s value is read, as the key suffix for training counts.
		/// </summary>
		public string achKillID;
		
		/// <summary>
		/// Copied into the tracker's perimeter trigger delay by syncLevel.
		/// </summary>
		public float onStayTriggerDelayOptimization = 0.5f;
		#endregion
	}
}
