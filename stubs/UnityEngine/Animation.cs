// Stand-in for UnityEngine.Animation (legacy): every clip asked for by name exists; Play and the fades record what plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists)
		{
			return !ReferenceEquals(exists, null);
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		public string name;
		public float speed = 1f;
		public float time;
		public int layer;
		public float weight;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing = "";

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState { name = name };
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			playing = animation;
			this[animation].time = 0f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			// fadeLength is ignored and the switch is instant, where Unity fades over fadeLength
			// seconds.
			Play(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			playing = animation;
			return this[animation];
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			// The weight is set at once and fadeLength is ignored, where Unity moves the weight
			// over fadeLength seconds.
			this[animation].weight = targetWeight;
		}

		public void Stop()
		{
			playing = "";
		}
	}
}
