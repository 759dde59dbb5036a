/*
 * Oil trap that fires once. After a valid placement it registers with GameManager and shows an
 * armed effect. The first zombie with an enabled Targetable to enter its trigger starts
 * pauseEffect, which swaps the armed effect for a triggered effect. After 0.9 seconds the
 * coroutine marks the trap exploded, hides its renderers and spawns the oil effect, and 30 seconds
 * later it passes the trap to RemoveTrap. While exploded, OnTriggerStay calls applyTar on zombies
 * inside the collider. Every effect instance comes from the Pool_Standard pool and is kept in a
 * field so the place-mode and despawn methods can return it.
 */
using UnityEngine;
using System.Collections;

public class Tarball : SimpleTrap {

    /// <summary>
    /// Per-level settings indexed by level; syncLevel copies triggerRange into the collider radius,
    /// which also sets the size of the range mesh drawn by the base class.
    /// </summary>
    public Tarball.Level[] levels;
    public Transform armedEffectPrefab;
    public Transform armedEffectInstance;
    public Transform triggeredEffectPrefab;
    public Transform triggeredEffectInstance;
    public Transform rangeEffectPrefab;
    public Transform rangeEffectInstance;
    /// <summary>
    /// Set by pauseEffect after its 0.9 second delay; it switches show from the trap's own
    /// renderers to the oil effect and enables slowing in OnTriggerStay.
    /// </summary>
    public bool exploded;
    public GameObject triggerEffect;
    public Transform triggerEffectInstance;
    public string armedSoundName;
    public string triggeredSoundName;
    public string soundName;

    public int level;
    [System.Serializable]
    public class Level
    {
        public float triggerRange;
        public float damageRange;
        public float damageAmount;
        public Transform[] visibleTransforms;
        public int salePrice;
    }

    public SphereCollider sphereCollider;

    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
        sphereCollider = GetComponent<SphereCollider>();
    }

    public override void showHelp()
    {
        GameManager.instance.showToastMessage("[ffd000]Sticky Oil - [ffffff]Slow down multiple zombies by 50%.", null, true, null);
    }

    public override void show(bool visible)
    {
        // Before exploding, visibility covers the collider, the armed effect and every child
        // renderer; once exploded, the collider is left as it is and only the oil effect is
        // toggled.
        if (!exploded)
        {
            this.collider.enabled = visible;
            if (armedEffectInstance)
            {
                armedEffectInstance.renderer.enabled = visible;
            }
            foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
            {
                r.enabled = visible;
            }
        }

        if (exploded && triggerEffectInstance)
        {
            triggerEffectInstance.renderer.enabled = visible;
        }
    }

    /// <summary>
    /// Resets a pooled instance for reuse: flags cleared, collider and renderers back on, and a
    /// range effect spawned that Update keeps 0.1 above the trap until placement ends.
    /// </summary>
    public void OnSpawned()
    {
        this.collider.enabled = true;
        exploded = false;
        triggered = false;
        foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }

        rangeEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(rangeEffectPrefab, rangeEffectPrefab.transform.position, rangeEffectPrefab.transform.rotation, false);
    }

    /// <summary>
    /// For a loaded trap the range effect is returned and the armed effect spawned, the same state
    /// stopPlaceMode leaves after a valid placement.
    /// </summary>
    public override void OnGameLoaded()
    {
        if (rangeEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance);
            rangeEffectInstance = null;
        }

        armedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(armedEffectPrefab.transform, new Vector3(transform.position.x, armedEffectPrefab.transform.position.y + 0.6f, transform.position.z), armedEffectPrefab.transform.rotation, false);
    }

    /// <summary>
    /// Returns every effect instance still held to the pool and clears its field, so a reused
    /// instance never touches effects spawned for an earlier one.
    /// </summary>
    public void OnDespawned()
    {
        if (triggeredEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(triggeredEffectInstance, true);
            triggeredEffectInstance = null;
        }

        if (triggerEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(triggerEffectInstance, true);
            triggerEffectInstance = null;
        }

        if (armedEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(armedEffectInstance);
            armedEffectInstance = null;
        }

        if (rangeEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance);
            rangeEffectInstance = null;
        }

    }

    public override void Update()
    {
        base.Update();
        if (rangeEffectInstance)
        {
            rangeEffectInstance.transform.position = new Vector3(transform.position.x, (transform.position.y + 0.1f), transform.position.z);
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        if (other.tag == "zombie")
        {
            // Zombies whose Targetable is disabled are ignored; the triggered flag lets only the
            // first qualifying zombie start the coroutine.
            if (!other.gameObject.GetComponent<Targetable>().enabled)
            {
                return;
            }

            if (!triggered)
            {
                triggered = true;
                StartCoroutine(pauseEffect());
            }
        }
    }

    /// <summary>
    /// Runs each physics step for every collider inside the trigger, so a zombie is tarred again
    /// and again while it stays in the oil, and not at all before exploded is set.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "zombie" && exploded)
        {
            SimpleSeeker seeker = other.GetComponent<SimpleSeeker>();
            if (seeker != null)
            {
                seeker.applyTar();
            }
        }
    }

    private IEnumerator pauseEffect()
    {
        if (armedEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(armedEffectInstance);
            armedEffectInstance = null;
        }

        triggeredEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(triggeredEffectPrefab.transform, new Vector3(transform.position.x, triggeredEffectPrefab.transform.position.y + 0.6f, transform.position.z), triggeredEffectPrefab.transform.rotation, false);
        if (!string.IsNullOrEmpty(triggeredSoundName))
        {
            AudioController.Play(triggeredSoundName, transform);
        }

        // During this 0.9 second pause exploded is still false, so zombies passing through are not
        // slowed yet.
        yield return new WaitForSeconds(0.9f);

        exploded = true;

        // despawn the triggeredEffectInstance
        if (triggeredEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(triggeredEffectInstance, true);
            triggeredEffectInstance = null;
        }

        // hide all renderers of the trap
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }

        triggerEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(triggerEffect.transform, new Vector3(transform.position.x, triggerEffect.transform.position.y, transform.position.z), triggerEffect.transform.rotation, false);
        if (!string.IsNullOrEmpty(soundName))
        {
            AudioController.Play(soundName, transform);
        }

        // The oil lasts 30 seconds before the trap is handed to GameManager.RemoveTrap.
        yield return new WaitForSeconds(30.0f);

        GameManager.instance.RemoveTrap(this);
    }

    protected override void stopPlaceMode(bool validPlacement)
    {
        base.stopPlaceMode(validPlacement);

        if (rangeEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(rangeEffectInstance);
            rangeEffectInstance = null;
        }

        // Only a valid spot registers the trap, so later traps' onPlacingChanged measures distance
        // to it; a rejected one also gets no armed effect.
        if (validPlacement)
        {
            GameManager.instance.AddTrap(this.GetComponent<SimpleTrap>());
            if (!string.IsNullOrEmpty(armedSoundName))
            {
                AudioController.Play(armedSoundName, transform);
            }

            armedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(armedEffectPrefab.transform, new Vector3(transform.position.x, armedEffectPrefab.transform.position.y + 0.6f, transform.position.z), armedEffectPrefab.transform.rotation, false);
        }
    }

    #region implemented abstract members of Placeable

    /// <summary>
    /// Once triggered, the trap can no longer be selected.
    /// </summary>
    public override bool canSelect()
    {
        return !triggered;
    }

    public override int getCost()
    {
        return costBase;
    }

    public override int getUpgradeCost()
    {
        return costUpgrade;
    }

    public override int getSalePrice()
    {
        return levels[level].salePrice;
    }

    public override void relieve()
    {
        base.relieve();
        GameManager.instance.RemoveTrap(this);
    }

    public override void upgrade()
    {
        base.upgrade();
        // level stops at 3; syncLevel and getSalePrice index levels with it, so levels needs an
        // entry for every level reached.
        if (level < 3)
        {
            level++;
        }

        syncLevel();
    }

    #endregion

    /// <summary>
    /// Hides the parts of every level, then shows only the current level's parts, so one level's
    /// model is visible; the collider radius follows that level's triggerRange.
    /// </summary>
    public override void syncLevel()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            foreach (Transform t in levels[i].visibleTransforms)
            {
                t.renderer.enabled = false;
            }
        }

        foreach (Transform t in levels[level].visibleTransforms)
        {
            t.renderer.enabled = true;
        }

        base.collider.GetComponent<SphereCollider>().radius = levels[level].triggerRange;
    }
}
