/*
 * A one-shot trap: once placed, it throws a model along a stored path, explodes and flashes the
 * screen. It then calls applyFlashBang on every zombie within the current level's damageRange that
 * is not dying, and removes itself. OnSpawned resets the trap to level 0, pins the shared
 * mobStopperLabel to it and starts Countdown. If no placement is confirmed within about six
 * seconds, Countdown cancels and removes the trap. stopPlaceMode with a valid placement stops
 * Countdown and starts doEffect, and it hides the label either way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlashBang : SimpleTrap 
{
    /// <summary>
    /// Per-level settings; levels[level] supplies the trigger radius, the damage radius, the
    /// transforms to show and the sale price.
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
    public GameObject blastEffect;
	public GameObject zombieEffect;
	public GameObject triggerEffect;
    public Transform modelPrefab;
    private Transform modelInstance;
	public string soundName;
    
	public int level;
	/// <summary>
	/// Whole seconds left before auto-cancel; OnSpawned sets it to 6 and Countdown decrements it.
	/// </summary>
	private int cancelTimer;
    
    public override void Awake() {
        base.Awake();
    }
    
    /// <summary>
    /// The label stays empty for the first second. It then reads 5, 4, 3, 2 and 1 at one-second
    /// steps, and at the sixth second the timer hits 0 and the trap is cancelled.
    /// </summary>
    private IEnumerator Countdown() {
        yield return new WaitForSeconds(1f);
        
        while(true) {
            cancelTimer -= 1;
            
            if (cancelTimer <= 0) {
                // Flagged as cancelled before RemoveTrap, so the removal sees the cancelled state.
                canceled = true;
                GameManager.instance.mobStopperLabel.gameObject.SetActive(false);
                GameManager.instance.RemoveTrap(this);
                break;
            }
            
            GameManager.instance.mobStopperLabel.text = "[ff0000]Auto-cancel in " + cancelTimer + "...";                     
            yield return new WaitForSeconds(1f);
        }
    }
    
    private void OnSpawned() {
        canceled = false;
                
        // Each spawn starts at the base level, whatever level a reused pooled instance reached
        // before.
        level = 0;
        syncLevel();
        
        GameManager.instance.mobStopperLabel.text = string.Empty;
        // Makes the countdown label follow this trap on screen.
        GameManager.instance.mobStopperLabel.GetComponent<UIFollowTarget>().target = transform;
        GameManager.instance.mobStopperLabel.gameObject.SetActive(true);
        
        cancelTimer = 6;
        // Started by name because stopPlaceMode stops it with StopCoroutine("Countdown"), which
        // only matches coroutines started by string.
        StartCoroutine("Countdown");
    }

	private IEnumerator doEffect() {	
				
		AudioController.Play("grenadePin");

		// Disable collider
		collider.enabled = false;
				
		// Stored points are treated as offsets from the trap, which turns them into world
		// positions for this throw.
		Vector3[] path = iTweenPath.GetPath("flashBangPath");
		for (int i = 0; i < path.Length; i++) {
		    path[i] = path[i] + transform.position;
		}
		
        if (modelPrefab)
        {
			// Spawned far off-screen; "movetopath" false below keeps iTween from adding a curve
			// from this spot to the start of the path.
			modelInstance = PoolManager.Pools["Pool_Standard"].Spawn(modelPrefab, new Vector3(-100, -100, -100), modelPrefab.transform.rotation);		
		}
		
		iTween.ScaleTo(modelInstance.gameObject, new Vector3(2f, 2f, 2f), 1f);
		iTween.MoveTo(modelInstance.gameObject, iTween.Hash("path", path, "time", 1f, "movetopath", false, "easetype", iTween.EaseType.linear));		
				
		// After 0.9 s the model is despawned, 0.1 s before its 1 s flight would end.
		yield return new WaitForSeconds(0.9f);
		
		modelInstance.transform.localScale = new Vector3(3f, 3f, 3f);        
		
        // Play explosion audio
        if (!string.IsNullOrEmpty(soundName))
        {
            AudioController.Play(soundName, transform);
        }
        
        // Play explosion particle effect        
        PoolManager.Pools["Pool_Standard"].Despawn(modelInstance);
        
        // The blast is placed at the trap's x and z at a fixed height, not at the model's last
        // position.
        PoolManager.Pools["Pool_Standard"].SpawnEffect(blastEffect.transform, new Vector3(transform.position.x, 0.2f, transform.position.z), blastEffect.transform.rotation, true);        
        
        yield return new WaitForSeconds(0.1f);    
        
        modelInstance = null;
        
        // Do Air horn sound
		AudioController.Play("flashbang");
		
		// flash
		GameManager.instance.doFlash(1f, 1f, 1f, 1f, 3f);

		// Do trigger effect
		if (triggerEffect) {
			PoolManager.Pools["Pool_Standard"].SpawnEffect(triggerEffect.transform, new Vector3(transform.position.x, 0.5f, transform.position.z), triggerEffect.transform.rotation, true);
		}
						
		// Distance is measured in 3D from the trap, and zombies already in the Die state are
		// skipped.
		foreach (SimpleSeeker ss in GameManager.instance.currentZombies)
        {
			if (Vector3.Distance(transform.position, ss.transform.position) <= levels[level].damageRange && ss.state != SimpleSeeker.State.Die) {
				ss.applyFlashBang();
            }
        }
				
		GameManager.instance.RemoveTrap(this);
        
	}
	
	protected override bool onPlacingChanged() 
	{		
        return true;
	}        
	
	protected override void stopPlaceMode(bool validPlacement) {
			
		// Does nothing on an inactive object, so neither base.stopPlaceMode nor doEffect runs
		// then.
		if (gameObject.activeSelf) {
			
			base.stopPlaceMode(validPlacement);
			
			// Do The job
			if (validPlacement) {
				
				// Stopping the countdown first keeps it from cancelling and removing the trap
				// while doEffect is still running.
				StopCoroutine("Countdown");
				StartCoroutine(doEffect());
				
					
			}
						
			GameManager.instance.mobStopperLabel.gameObject.SetActive(false);
			
		}
	}
	
    public override void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);        
    }
	
	public override bool isUpgradeable() {
		// With three levels, levels 0 and 1 can be upgraded and level 2 cannot.
		return level < (levels.Length - 1);
	}
	
	public override bool canSelect() {
		return true;
	}
	
	public override int getSalePrice() {
		return levels[level].salePrice;
	}
	
	public override void upgrade() {
		
		base.upgrade();
		
		// Keeps level a valid index even if upgrade is called at the last level; syncLevel runs
		// either way.
		if (level < (levels.Length - 1)) {	// Just in case..
			level++;
		}
		
		syncLevel();
		
	}
	
	/// <summary>
	/// Every level's transforms are hidden before the current level's are shown. A transform listed
	/// under several levels therefore ends up visible if the current level lists it.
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
