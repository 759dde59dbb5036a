// Stand-in for PathologicalGames TargetPRO's Targetable: while enabled on an active object it can be found by TargetTrackers;
// hits delivered to it go to its OnHit delegates.
using System.Collections.Generic;
using UnityEngine;

public class Targetable : MonoBehaviour
{
	public delegate void OnHitDelegate(TargetPro.HitEffectList effects, TargetPro.Target target);

	internal static readonly List<Targetable> live = new List<Targetable>();

	OnHitDelegate onHit;

	void OnEnable()
	{
		if (!live.Contains(this))
		{
			live.Add(this);
		}
	}

	void OnDisable()
	{
		live.Remove(this);
	}

	public void AddOnHitDelegate(OnHitDelegate del)
	{
		onHit += del;
	}

	internal void OnHit(TargetPro.HitEffectList effects, TargetPro.Target target)
	{
		if (onHit != null)
		{
			onHit(effects, target);
		}
	}

	internal bool isTargetable
	{
		get { return this != null && enabled && gameObject.activeInHierarchy; }
	}
}
