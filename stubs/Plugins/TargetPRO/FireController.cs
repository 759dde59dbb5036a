// Stand-in for PathologicalGames TargetPRO's FireController: while its TargetTracker has targets it calls the target-update
// delegates each frame and, every `interval` seconds, the fire delegates and the targets' OnHit with effectsOnTarget; with no
// targets it calls the idle delegates. Hits are delivered at once (ammoPrefab is held; no projectile flies).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FireController : MonoBehaviour
{
	public delegate void OnFireDelegate(List<TargetPro.Target> targets);
	public delegate void OnTargetUpdateDelegate(List<TargetPro.Target> targets);
	public delegate void OnIdleUpdateDelegate();

	// How far (degrees, about the vertical axis) the transform may point off the first target and still count as locked on.
	const float LockOnAngleTolerance = 5f;

	public float interval = 1f;
	public float fireIntervalCounter;
	public TargetPro.HitEffectList effectsOnTarget = new TargetPro.HitEffectList();
	public Transform ammoPrefab;

	OnFireDelegate onFire;
	OnTargetUpdateDelegate onTargetUpdate;
	OnIdleUpdateDelegate onIdleUpdate;
	TargetTracker tracker;

	public void AddOnFireDelegate(OnFireDelegate del)
	{
		onFire += del;
	}

	public void AddOnTargetUpdateDelegate(OnTargetUpdateDelegate del)
	{
		onTargetUpdate += del;
	}

	public void AddOnIdleUpdateDelegate(OnIdleUpdateDelegate del)
	{
		onIdleUpdate += del;
	}

	public bool isLockedOnTarget
	{
		get
		{
			List<TargetPro.Target> targets = Targets();
			if (!enabled || targets.Count == 0)
			{
				return false;
			}
			Vector3 to = targets[0].transform.position - transform.position;
			Vector3 forward = transform.forward;
			to.y = forward.y = 0f;
			return to.sqrMagnitude < 1E-06f ||
				Vector3.Dot(forward.normalized, to.normalized) >= Mathf.Cos(LockOnAngleTolerance * Mathf.Deg2Rad);
		}
	}

	List<TargetPro.Target> Targets()
	{
		if (tracker == null)
		{
			tracker = GetComponent<TargetTracker>();
		}
		return tracker == null ? new List<TargetPro.Target>() : tracker.targets;
	}

	void OnEnable()
	{
		fireIntervalCounter = interval;
	}

	void Update()
	{
		fireIntervalCounter -= Time.deltaTime;
		List<TargetPro.Target> targets = Targets();
		if (targets.Count == 0)
		{
			if (onIdleUpdate != null)
			{
				onIdleUpdate();
			}
			return;
		}
		if (onTargetUpdate != null)
		{
			onTargetUpdate(targets);
		}
		if (fireIntervalCounter <= 0f && enabled)
		{
			fireIntervalCounter = interval;
			Fire(targets.Where(t => t.targetable.isTargetable).ToList());
		}
	}

	void Fire(List<TargetPro.Target> targets)
	{
		if (targets.Count == 0)
		{
			return;
		}
		if (onFire != null)
		{
			onFire(targets);
		}
		foreach (TargetPro.Target target in targets)
		{
			target.targetable.OnHit(effectsOnTarget, target);
		}
	}
}
