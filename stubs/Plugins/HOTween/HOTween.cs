// Stand-in for HOTween (Holoville): HOTween.To tweens a named property or field by reflection to its end value over scaled time,
// ending exactly on it; like the real one, HOTween itself is the driver, on a hidden object made on first use. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		static HOTween driver;
		readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			var tweener = new Tweener(p_target, p_duration, p_propName, p_endVal);
			if (!tweener.valid)
			{
				Debug.LogWarning("HOTween : \"" + p_propName + "\" is missing, static, or not public. The tween for this property will not be created.");
				return tweener;
			}
			if (!driver)
			{
				var holder = new GameObject("HOTween");
				DontDestroyOnLoad(holder);
				driver = holder.AddComponent<HOTween>();
			}
			driver.tweens.Add(tweener);
			return tweener;
		}

		// In creation order, so a later tween of the same property has the last word each frame.
		void Update()
		{
			foreach (Tweener tweener in tweens.ToArray())
			{
				if (tweener.Step(Time.deltaTime))
				{
					tweens.Remove(tweener);
				}
			}
		}
	}
}
