/*
 * A thrown one-shot trap: after placement it flies a model along the "flashBangPath" path,
 * explodes and tints the screen. It then gives burnEffect to every zombie within damageRange that
 * is not dying, and removes itself. OnSpawned resets to level 0, pins the shared mobStopperLabel
 * to the trap and starts Countdown. Countdown removes the trap about six seconds later unless
 * stopPlaceMode receives a valid placement first. A valid placement stops Countdown by name and
 * runs doEffect, and the label is hidden whenever placement ends on an active object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Molotov : SimpleTrap 
{
    /// <summary>
    /// Settings per upgrade level, indexed by level; this trap reads triggerRange, damageRange,
    /// visibleTransforms and salePrice.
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
    public Transform burnEffect;
	public GameObject triggerEffect;
	public string soundName;
	public int level;
    public Transform modelPrefab;
    private Transform modelInstance;
    public GameObject blastEffect;
    
	/// <summary>
	/// Whole seconds until auto-cancel; reset to 6 on each spawn.
	/// </summary>
	private int cancelTimer;
    
    /// <summary>
    /// Starting from 6, the label shows 5 after two seconds and the timer reaches 0 at six seconds.
    /// At that point the coroutine sets canceled, hides the label and removes the trap.
    /// </summary>
    private IEnumerator Countdown() {
        yield return new WaitForSeconds(1f);
        
        while(true) {
            cancelTimer -= 1;
            
            if (cancelTimer <= 0) {
                canceled = true;
                GameManager.instance.mobStopperLabel.gameObject.SetActive(false);
                GameManager.instance.RemoveTrap(this);
                break;
            }
            
            GameManager.instance.mobStopperLabel.text = "[ff0000]Auto-cancel in " + cancelTimer + "...";                     
            yield return new WaitForSeconds(1f);
        }
    }
    
    public override void Awake() {
        base.Awake();
    }
    
    private void OnSpawned() {
        canceled = false;
                
        // Pooled instances come back at level 0 every time they spawn.
        level = 0;
        syncLevel();
        
        GameManager.instance.mobStopperLabel.text = string.Empty;
        GameManager.instance.mobStopperLabel.GetComponent<UIFollowTarget>().target = transform;
        GameManager.instance.mobStopperLabel.gameObject.SetActive(true);
        
        cancelTimer = 6;
        // Started with a string so StopCoroutine("Countdown") in stopPlaceMode can end it.
        StartCoroutine("Countdown");
    }
		    
    protected override bool onPlacingChanged() 
	{		
        return true;
	}        
	
	private IEnumerator doEffect() {
        
        AudioController.Play("bottleIgnite");
		
		// Disable collider
		collider.enabled = false;
        
		// Uses the same flight path name as FlashBang; each point is shifted by the trap's
		// position.
		Vector3[] path = iTweenPath.GetPath("flashBangPath");
		for (int i = 0; i < path.Length; i++) {
		    path[i] = path[i] + transform.position;
		}
		
        if (modelPrefab)
        {
			// Spawned off-screen; "movetopath" false keeps iTween from adding a lead-in curve from
			// here.
			modelInstance = PoolManager.Pools["Pool_Standard"].Spawn(modelPrefab, new Vector3(-100, -100, -100), modelPrefab.transform.rotation);		
		}
		
		iTween.ScaleTo(modelInstance.gameObject, new Vector3(2f, 2f, 2f), 1f);
		iTween.MoveTo(modelInstance.gameObject, iTween.Hash("path", path, "time", 1f, "movetopath", false, "easetype", iTween.EaseType.linear));		
				
		// The bottle is despawned 0.1 s before its 1 s tween would finish.
		yield return new WaitForSeconds(0.9f);
		
		modelInstance.transform.localScale = new Vector3(3f, 3f, 3f);        
		
		AudioController.Play("bottleExplode");

        PoolManager.Pools["Pool_Standard"].Despawn(modelInstance);        
        
        PoolManager.Pools["Pool_Standard"].SpawnEffect(blastEffect.transform, new Vector3(transform.position.x, 0.2f, transform.position.z), blastEffect.transform.rotation, true);        
                
        // A short pause after the blast before the model reference is cleared and the burn
        // applied.
        yield return new WaitForSeconds(0.1f);   
        
        modelInstance = null;     
        
		// triggerBlast
		GameManager.instance.doFlash(1f, 0.686f, 0f, 0.25f, 1f);
		
		// Do trigger effect
		if (triggerEffect) {
			PoolManager.Pools["Pool_Standard"].SpawnEffect(triggerEffect.transform, new Vector3(transform.position.x, 0.5f, transform.position.z), triggerEffect.transform.rotation, true);
		}
				
		foreach (SimpleSeeker ss in GameManager.instance.currentZombies)
        {
			// Distance is 3D from the trap; zombies in the Die state are left out.
			if (Vector3.Distance(transform.position, ss.transform.position) <= levels[level].damageRange && ss.state != SimpleSeeker.State.Die) {
				// Reported once per zombie affected, so a bottle that hits a crowd reports several
				// times.
				AppManager.instance.achievements.reportCorpseCocktailUse();
				ss.setBurnEffect(burnEffect);
            }
        }
				
		GameManager.instance.RemoveTrap(this);
        
	}
	
	protected override void stopPlaceMode(bool validPlacement) {
			
		if (gameObject.activeSelf) {
			
			base.stopPlaceMode(validPlacement);
			
			// Do move
			if (validPlacement) {
				
				// Stopping Countdown first keeps it from removing the trap in the middle of the
				// throw.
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
		// True while a higher level exists and false at the last index.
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
		
		// Keeps level within the array; syncLevel runs whether or not the level changed.
		if (level < (levels.Length - 1)) {	// Just in case..
			level++;
		}
		
		syncLevel();
		
	}
	
	/// <summary>
	/// Renderers of every level's transforms are turned off before the current level's are turned
	/// on, and the sphere radius follows the current triggerRange.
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
