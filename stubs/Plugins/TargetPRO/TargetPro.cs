// Stand-in for PathologicalGames TargetPRO's TargetPro container: Target, HitEffect and HitEffectList.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Target and hit records passed between trackers and targetables.
/// </summary>
public static class TargetPro
{
	public struct Target
	{
		public Transform transform;
		public Targetable targetable;
		public TargetTracker targetTracker;

		public Target(Targetable targetable, TargetTracker targetTracker)
		{
			transform = targetable.transform;
			this.targetable = targetable;
			this.targetTracker = targetTracker;
		}
	}

	public struct HitEffect
	{
		public string name;
		public float value;
	}

	public class HitEffectList : List<HitEffect>
	{
	}
}
