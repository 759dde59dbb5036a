// Stand-in for UnityEngine.MonoBehaviour: coroutines by IEnumerator and by name; Engine makes the per-frame calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object routine = Messages.Invoke(this, methodName, value);
			if (!(routine is IEnumerator))
			{
				Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
				return new Coroutine(null, this, methodName) { done = true };
			}
			return StartCoroutine((IEnumerator)routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			// Nothing checks that the object is active, whereas Unity refuses to start a coroutine
			// on an inactive GameObject and logs an error.
			var co = new Coroutine(routine, this, methodName);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in coroutines.Where(c => c.methodName == methodName).ToArray())
			{
				co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				co.Stop();
			}
		}
	}
}
