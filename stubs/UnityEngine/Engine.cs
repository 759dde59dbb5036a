// Part of the engine stand-in, not Unity API: the live objects, the frame loop (Start, Update, coroutines, LateUpdate, triggers,
// Destroy, level loads), scene builders registered by name, and the driver that the host and the tests run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static string pendingLevel;
		static bool loading;

		// Where Debug.Log and the engine's own notices go; the host prints, a test may collect.
		public static Action<string> Log = Console.WriteLine;

		/// <summary>
		/// Frames run at this fixed length, unlike a Unity player's varying frames; RunSeconds(1)
		/// runs RoundToInt(30) = 30 frames and RunSeconds(0.1f) runs 3.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		public static void RegisterScene(string name, Action builder)
		{
			builders[name] = builder;
		}

		// Destroys every object and forgets scenes, time and the loaded PlayerPrefs (they are read again on next use).
		public static void Reset()
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).Reverse().ToArray())
			{
				DestroyNow(go);
			}
			objects.Clear();
			builders.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			loading = false;
			Time.Reset();
			Random.Reset();
			PlayerPrefs.Unload();
			Application.loadedLevelName = "";
		}

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Frame();
			}
		}

		public static void RunSeconds(float seconds)
		{
			RunFrames(Mathf.RoundToInt(seconds / FrameTime));
		}

		// Loads a scene at once (the host's first load); Application.LoadLevel loads at the end of the frame.
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.dontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			Application.loadedLevelName = name;
			Action builder;
			// An unregistered name still destroys the old scene's roots and sets loadedLevelName;
			// Unity refuses a level that is not in the build settings and keeps the current scene.
			if (!builders.TryGetValue(name, out builder))
			{
				Log("Scene " + name + " has no builder yet: nothing is loaded.");
				return;
			}
			Log("Loaded scene " + name);
			int kept = objects.Count;
			loading = true;
			try
			{
				builder();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject go in objects.Skip(kept).Where(o => o.transform.parent == null).ToArray())
			{
				if (go.activeInHierarchy)
				{
					PropagateActivation(go, true);
				}
			}
		}

		internal static void RequestLevel(string name)
		{
			pendingLevel = name;
		}

		internal static IEnumerable<GameObject> Live()
		{
			return objects.Where(o => !o.destroyed).ToArray();
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			// While a scene builder runs, new components get no Awake or OnEnable here, unlike
			// Unity's AddComponent on an active object; LoadScene sends them after the builder
			// returns.
			if (!loading && c.gameObject.activeInHierarchy)
			{
				Awaken(c);
			}
		}

		static void Awaken(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.destroyed)
			{
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Call(b, "Awake", null);
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				Messages.Call(b, "OnEnable", null);
			}
		}

		// Called for the object whose activity in the hierarchy changed; its children follow where they are active themselves.
		internal static void PropagateActivation(GameObject go, bool active, bool root = true)
		{
			if (loading || (!root && !go.activeSelf) || go.destroyed)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				var b = c as Behaviour;
				if (active)
				{
					Awaken(c);
				}
				else if (b != null && b.awoken && b.enabled)
				{
					Messages.Call(b, "OnDisable", null);
				}
				if (!active && c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				PropagateActivation(child.gameObject, active, false);
			}
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			destroyQueue.Add((obj, time));
		}

		static bool Running(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void Frame()
		{
			Time.Advance();
			MonoBehaviour[] behaviours = Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(Running).ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
			{
				if (Running(b))
				{
					b.started = true;
					if (Messages.Invoke(b, "Start", null) is IEnumerator routine)
					{
						b.StartCoroutine(routine);
					}
				}
			}
			NavMeshAgent.MoveAll();
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.started && Running(b))
				{
					Messages.Call(b, "Update", null);
				}
			}
			foreach (MonoBehaviour b in Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray())
			{
				foreach (Coroutine co in b.coroutines.ToArray())
				{
					if (co.Ready())
					{
						co.Step();
					}
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.started && Running(b))
				{
					Messages.Call(b, "LateUpdate", null);
				}
			}
			// Trigger callbacks run here, after LateUpdate; Unity runs them in its physics step,
			// before Update.
			Physics.ProcessTriggers();
			foreach (var due in destroyQueue.Where(d => d.time <= Time.time + 0.0001f).ToArray())
			{
				destroyQueue.Remove(due);
				DestroyNow(due.obj);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			var go = obj as GameObject;
			if (go == null)
			{
				// An asset such as a Mesh is simply gone.
				if (!(obj is Component c))
				{
					obj.destroyed = true;
					return;
				}
				if (c is Transform)
				{
					return;
				}
				if (c is Behaviour b && b.awoken)
				{
					if (b.enabled && c.gameObject.activeInHierarchy)
					{
						Messages.Call(b, "OnDisable", null);
					}
					Messages.Call(b, "OnDestroy", null);
				}
				(c as MonoBehaviour)?.StopAllCoroutines();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (go.activeInHierarchy)
			{
				PropagateActivation(go, false);
			}
			foreach (GameObject part in go.transform.SelfAndDescendants().ToArray())
			{
				foreach (Behaviour b in part.components.OfType<Behaviour>().Where(b => b.awoken))
				{
					Messages.Call(b, "OnDestroy", null);
				}
				part.destroyed = true;
				part.components.ForEach(c => c.destroyed = true);
				objects.Remove(part);
			}
			if (go.transform.parent != null)
			{
				go.transform.parent.children.Remove(go.transform);
			}
		}
	}
}
