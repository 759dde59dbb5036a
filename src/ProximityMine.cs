/*
 * A placeable mine that stays armed until a zombie enters its sphere trigger, then kills or
 * damages nearby zombies after a short warning and removes itself. While it is being placed, a
 * range effect shows, and Update keeps it under the mine. A valid stopPlaceMode registers the mine
 * with AddTrap and replaces the range effect with an armed effect, and OnGameLoaded does the same
 * swap. OnTriggerEnter sets triggered and disables the collider before starting doEffect;
 * triggered also stops show from revealing the mine again. OnDespawned returns any live effect
 * instance to the pool so a reused mine starts clean.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProximityMine : SimpleTrap 
{
    /// <summary>
    /// Per-level settings; this mine also uses damageAmount for splash damage.
    /// </summary>
    [System.Serializable]	// Inner class..
    public class Level {
        public float triggerRange;		
        public float damageRange;
		public float damageAmount; 
        public Transform[] visibleTransforms;
		public int salePrice;
    }

    public Level[] levels;
    
    // Effects
    public Transform armedEffectPrefab;
    /// <summary>
    /// Pooled effect instances; each is set to null once despawned, and the checks below rely on
    /// that to skip ones already gone.
    /// </summary>
    public Transform armedEffectInstance;
    public Transform triggeredEffectPrefab;
    public Transform triggeredEffectInstance;
    public Transform rangeEffectPrefab;
    public Transform rangeEffectInstance;
	public GameObject triggerEffect;
	public string soundName;
	public string triggeredSoundName;
	public string explosionSoundName;
	public Transform lightExplosionEffect;
    
	public int level;
    
    public override void Awake() {
        base.Awake();
    }
    
	public override void showHelp()
	{
		// The bracketed hex codes are NGUI colour tags inside the toast text.
		GameManager.instance.showToastMessage("[ffd000]Walker Mine - [ffffff]Proximity explosive that deals area damage.");
	}	
	
	public override void show(bool visible) {
		
		if (!triggered) {	// Avoid showing mine while it's triggered
			
			// enable trigger?
			collider.enabled = visible;
			
			if (armedEffectInstance)
            {
                armedEffectInstance.renderer.enabled = visible;
			}
			
			// toggle all renderers
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = visible;
            }
		}
	}
	
    private void OnSpawned() {
        // Clears the trigger state of a reused pooled instance so OnTriggerEnter and show work
        // again.
        triggered = false;
       
       	// show all renderes
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }
        
		// enable collider again
		collider.enabled = true;
		
        level = 0;
        // Resets a reused mine to level 0 and matches its renderers and radius.
        syncLevel();
        
        // Show range effect
        rangeEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(rangeEffectPrefab.transform, rangeEffectPrefab.transform.position, rangeEffectPrefab.transform.rotation, false);                
    }
    
    /// <summary>
    /// Removes the placement range effect and spawns the armed effect at the mine's x and z,
    /// keeping the prefab's own height.
    /// </summary>
    public override void OnGameLoaded() {
        // Hide range effect
        if (rangeEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance, false);
            rangeEffectInstance = null;
        }
       
        // show armed effect        
        armedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(armedEffectPrefab.transform, new Vector3(transform.position.x, armedEffectPrefab.transform.position.y, transform.position.z), armedEffectPrefab.transform.rotation, false);        
    }
    
    /// <summary>
    /// Despawns and clears each effect that is still live, so none stays in the scene after the
    /// mine is pooled.
    /// </summary>
    public void OnDespawned() {        
        if (triggeredEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(triggeredEffectInstance, true);
            triggeredEffectInstance = null;
        }
        
        if (armedEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(armedEffectInstance, false);
            armedEffectInstance = null;
        }
        
        if (rangeEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance, false);
            rangeEffectInstance = null;
        }        
    }
    
	protected override void stopPlaceMode(bool validPlacement) {
		
		base.stopPlaceMode(validPlacement);
		
        // The range effect goes away whether or not the placement was valid.
        if (rangeEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance, false);
            rangeEffectInstance = null;
        }        		
		
		if (validPlacement) {
			
			// The mine is registered with the game's trap list only on a valid placement.
			GameManager.instance.AddTrap(this.GetComponent<SimpleTrap>());
			
			// Play sound
			if (!string.IsNullOrEmpty(soundName)) {
				AudioController.Play(soundName, transform);
			}
			
	        // The armed effect sits at the mine's x and z at the prefab's own height.
	        armedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(armedEffectPrefab.transform, new Vector3(transform.position.x, armedEffectPrefab.transform.position.y, transform.position.z), armedEffectPrefab.transform.rotation, false);
		}
	}
	
	/// <summary>
	/// After a trigger: warning sound and effect for 0.9 s, then blast effects and damage, then
	/// renderers off and 1.5 s more before RemoveTrap.
	/// </summary>
	private IEnumerator doEffect() {
		
		if (!string.IsNullOrEmpty(triggeredSoundName)) {
			AudioController.Play(triggeredSoundName, transform);
		}
		
        if (armedEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(armedEffectInstance, false);
            armedEffectInstance = null;
        }
        
        // Takes the armed effect's place for the warning period.
        triggeredEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(triggeredEffectPrefab.transform, new Vector3(transform.position.x, triggeredEffectPrefab.transform.position.y, transform.position.z), triggeredEffectPrefab.transform.rotation, false);                
		
		yield return new WaitForSeconds(0.9f);		
        
        if (triggeredEffectInstance) {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(triggeredEffectInstance, true);
            triggeredEffectInstance = null;
        }
        
		// Do trigger effect
		if (triggerEffect) {
			PoolManager.Pools["Pool_Standard"].SpawnEffect(triggerEffect.transform, new Vector3(transform.position.x, 0.5f, transform.position.z), triggerEffect.transform.rotation, true);
		}
		
		// Spawned with Spawn rather than SpawnEffect, at a fixed height over the mine.
		PoolManager.Pools["Pool_Standard"].Spawn(lightExplosionEffect, new Vector3(transform.position.x, 0.5f, transform.position.z), lightExplosionEffect.rotation);
		        		
        // Play explosion audio
        if (!string.IsNullOrEmpty(explosionSoundName))
        {
            AudioController.Play(explosionSoundName, transform);
        }
        
		foreach (SimpleSeeker ss in GameManager.instance.currentZombies)
        {
            float distance = Vector3.Distance(transform.position, ss.transform.position);
			// With damageRange 5, a zombie at 1.5 is gibbed, one at 4 takes damageAmount as splash
			// damage, and one at 6 is untouched. Zombies closer than 2 are gibbed only if they are
			// also within damageRange.
			if (distance <= levels[level].damageRange) {
				
				if (distance < 2f) {
					// Counted once per gibbed zombie.
					AppManager.instance.achievements.reportWalkerMineUse();
					ss.instantGibDeath();
				} else {					
					ss.takeDamageFromSplash(levels[level].damageAmount);
				}
            }
        }        				
				
		// Disable all renderers
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
		
		// The invisible mine stays for 1.5 s before RemoveTrap.
		yield return new WaitForSeconds(1.5f);
		
		GameManager.instance.RemoveTrap(this);
	}
	
    public override void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);        
        
        if (other.tag == "zombie") {
            // Ignores zombies whose Targetable is disabled, and any entry after the first trigger.
            if (!other.gameObject.GetComponent<Targetable> ().enabled || triggered) {
                return;
            }
			
			// Set before doEffect starts, so a second zombie entering in the same frame returns
			// above.
			triggered = true;

			// Turn off area effect
			collider.enabled = false;	// Prevents a double hit
			
			StartCoroutine(doEffect());
			
        }
    }
	
	public override void Update() {
		
		base.Update();	
		
		if (rangeEffectInstance) {
			// Keeps the range effect 0.1 above the mine for as long as it exists, from spawn until
			// placement ends.
			rangeEffectInstance.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
		}		
	}
    
	public override bool isUpgradeable() {
		return level < (levels.Length - 1);
	}
	
	public override bool canSelect() {
		// Selectable only while the trigger is on, which rules out a triggered mine and one hidden
		// by show.
		return collider.enabled;
	}
	
	public override int getSalePrice() {
		return levels[level].salePrice;
	}
	
	public override void relieve() {
		base.relieve();
		// After the base handling, the mine is removed from the game at once.
		GameManager.instance.RemoveTrap(this);
	}
	public override void upgrade() {
		
		base.upgrade();
		
		if (level < (levels.Length - 1)) {	// Just in case..
			level++;
		}
		
		syncLevel();
		
		// Called after syncLevel, so the new level's sphere radius is already set when the
		// temporary mesh is drawn.
		DrawTempMesh(validRangeMeshColor, true);
		
	}
	
	/// <summary>
	/// Hides the transforms of all levels, shows those of the current level, then sizes the trigger
	/// sphere to its triggerRange.
	/// </summary>
	public override void syncLevel() {
		
		// Remove all visible transforms
		for (int i = 0; i < levels.Length; i++) {
			foreach (Transform vt in levels[i].visibleTransforms) {
                vt.renderer.enabled = false;
			}
		}
		
		// Show visible transforms of this level
		foreach (Transform vt in levels[level].visibleTransforms) {
            vt.renderer.enabled = true;
		}
		
		// Sync trigger sphere collider to this levels range
		collider.GetComponent<SphereCollider>().radius = levels[level].triggerRange;
		
	}
    
    
}
