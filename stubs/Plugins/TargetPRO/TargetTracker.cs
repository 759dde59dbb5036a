// Stand-in for PathologicalGames TargetPRO's TargetTracker and its perimeter: each frame it finds the enabled Targetables within
// range.x of it, nearest first, up to numberOfTargets (no trigger colliders: a plain distance check).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetTracker : MonoBehaviour
{
	public int numberOfTargets = 1;
	public Vector3 range = new Vector3(1f, 1f, 1f);

	readonly List<TargetPro.Target> found = new List<TargetPro.Target>();
	int foundFrame = -1;
	TargetTrackerPerimeter perimeterComponent;

	public TargetTrackerPerimeter perimeter
	{
		get
		{
			if (perimeterComponent == null)
			{
				perimeterComponent = GetComponent<TargetTrackerPerimeter>();
			}
			if (perimeterComponent == null)
			{
				perimeterComponent = gameObject.AddComponent<TargetTrackerPerimeter>();
			}
			return perimeterComponent;
		}
	}

	// Found once a frame, on first use.
	internal List<TargetPro.Target> targets
	{
		get
		{
			if (foundFrame != Time.frameCount)
			{
				foundFrame = Time.frameCount;
				found.Clear();
				Targetable.live.RemoveAll(t => t == null);
				if (enabled && gameObject.activeInHierarchy)
				{
					Vector3 pos = transform.position;
					float r2 = range.x * range.x;
					IEnumerable<Targetable> near = Targetable.live
						.Where(t => t.isTargetable && t.gameObject != gameObject && (t.transform.position - pos).sqrMagnitude <= r2)
						.OrderBy(t => (t.transform.position - pos).sqrMagnitude);
					if (numberOfTargets >= 0)
					{
						near = near.Take(numberOfTargets);
					}
					found.AddRange(near.Select(t => new TargetPro.Target(t, this)));
				}
			}
			return found;
		}
	}
}

public class TargetTrackerPerimeter : MonoBehaviour
{
	public float TRIGGER_DELAY_TIME = 0.1f;
}
