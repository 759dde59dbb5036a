// Stand-in for UnityEngine.Coroutine, YieldInstruction and WaitForSeconds: a coroutine steps after Update each frame and waits
// one frame on null / 0, scaled seconds on WaitForSeconds, the end of another Coroutine, or runs a nested IEnumerator.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal bool done;
		int waitFrame = -1;
		float waitUntil = float.MinValue;
		Coroutine waitFor;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner, string methodName)
		{
			if (routine != null)
			{
				stack.Push(routine);
			}
			this.owner = owner;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool Ready()
		{
			return !done && Time.frameCount > waitFrame && Time.time >= waitUntil - 0.0001f && (waitFor == null || waitFor.done);
		}

		internal void Step()
		{
			waitFor = null;
			waitUntil = float.MinValue;
			while (!done)
			{
				if (stack.Count == 0)
				{
					Stop();
					return;
				}
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait)
				{
					waitUntil = Time.time + wait.seconds;
				}
				else if (yielded is Coroutine other)
				{
					waitFor = other;
				}
				return;
			}
		}
	}
}
