/*
 * Single-use trap that kills one zombie. After a valid placement it registers with GameManager.
 * The first zombie with an enabled Targetable to enter its trigger is killed by the doEffect
 * coroutine, after which the trap fades out and is removed. The collider doubles as the armed
 * flag: it is switched off when the trap fires, which blocks further triggers and, through
 * canSelect, selection. Upgrading steps through levels, resizing the collider to each level's
 * triggerRange and briefly showing the new range.
 */
using UnityEngine;
using System.Collections;

public class ZombieTrap : SimpleTrap
{
    public ZombieTrap.Level[] levels;
    public GameObject triggerEffect;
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

    public override void showHelp()
    {
        GameManager.instance.showToastMessage("[ffd000]Jaws of UnDeath - [ffffff]Takes out one zombie with it's gnarly teeth.", null, true, null);
    }

    public override void Awake()
    {
        base.Awake();
        // Plays the Attack clip at 1.5 times its normal speed.
        animation["Attack"].speed = 1.5f;
    }

    public override void show(bool visible)
    {
        this.collider.enabled = visible;
        foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
        {
            r.enabled = visible;
        }
    }

    /// <summary>
    /// Resets a pooled instance: fully opaque at once, collider armed, and back to the first level.
    /// </summary>
    void OnSpawned()
    {
        triggered = false;
        iTween.FadeTo(gameObject, 1, 0.0f);
        collider.enabled = true;

        level = 0;
        syncLevel();
    }

    /// <summary>
    /// Timeline after a catch: bite at 0, achievement report and kill at 0.1 s, Reset clip at 2.1
    /// s, a one-second fade from 3.1 s, and removal at 4.3 s, after the fade has ended.
    /// </summary>
    private IEnumerator doEffect(SimpleSeeker seeker)
    {
        AudioController.Play("zombieTrap", transform);
        animation.Play("Attack");

        yield return new WaitForSeconds(.1f);

        AppManager.instance.achievements.reportJawsOfUnDeathKill();

        // some kind of "death" effect
        seeker.instantGibDeath();
        yield return new WaitForSeconds(2.0f);

        animation.Play("Reset");
        yield return new WaitForSeconds(1.0f);

        iTween.FadeTo(gameObject, 0, 1.0f);

        yield return new WaitForSeconds(1.2f);

        GameManager.instance.RemoveTrap(this);
    }

    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (other.tag == "zombie")
        {
            if (!other.gameObject.GetComponent<Targetable>().enabled || triggered)
            {
                return;
            }

            // Disabling the collider stops further trigger events, so the trap catches only one
            // zombie.
            triggered = true;
            collider.enabled = false;
            SimpleSeeker seeker = other.GetComponent<SimpleSeeker>();

            if (!string.IsNullOrEmpty(soundName))
            {
                AudioController.Play(soundName, transform);
            }

            if (triggerEffect)
            {
                PoolManager.Pools["Pool_Standard"].SpawnEffect(triggerEffect.transform, new Vector3(transform.position.x, 0.5f, transform.position.z), triggerEffect.transform.rotation, true);
            }

            StartCoroutine(doEffect(seeker));
        }
    }

    protected override void stopPlaceMode(bool validPlacement)
    {
        base.stopPlaceMode(validPlacement);

        if (validPlacement)
        {
            AudioController.Play("bearTrap", transform);
            GameManager.instance.AddTrap(this.GetComponent<SimpleTrap>());
        }
    }

    #region implemented abstract members of Placeable

    public override bool isUpgradeable()
    {
        // With three levels, levels 0 and 1 can be upgraded and level 2 is the last.
        return (level < (levels.Length - 1));
    }

    public override bool canSelect()
    {
        return collider.enabled;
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
        if (level < (levels.Length - 1))
        {
            level++;
        }

        syncLevel();

        // Draws the new range in the valid colour, then fades it to transparent after half a
        // second.
        DrawTempMesh(validRangeMeshColor, true);
    }

    #endregion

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
