// Stand-in for PathologicalGames PoolManager's SpawnPool and PrefabsDict, with the game's local SpawnEffect / DespawnEffect:
// Spawn clones a prefab (or reuses a despawned clone), activates it and sends OnSpawned; Despawn sends OnDespawned and deactivates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class SpawnPool : MonoBehaviour
{
	// How long a one-shot effect plays before it goes back to the pool.
	const float EffectLifetime = 2f;

	public string poolName = "";
	public readonly PrefabsDict prefabs = new PrefabsDict();

	readonly Dictionary<Transform, List<Transform>> instances = new Dictionary<Transform, List<Transform>>();
	readonly HashSet<Transform> spawned = new HashSet<Transform>();
	readonly Dictionary<Transform, float> despawnTimes = new Dictionary<Transform, float>();

	void Awake()
	{
		if (string.IsNullOrEmpty(poolName))
		{
			poolName = name;
		}
		PoolManager.Pools.Add(this);
	}

	void OnDestroy()
	{
		PoolManager.Pools.Remove(this);
	}

	// Registers a prefab under its name (scene builders); the prefab is kept inactive so that it never runs.
	public void Add(Transform prefab)
	{
		prefab.gameObject.SetActive(false);
		prefabs[prefab.name] = prefab;
	}

	public Transform Spawn(Transform prefab)
	{
		return Spawn(prefab, Vector3.zero, Quaternion.identity);
	}

	// A prefab that was never registered gets its own list on first use, as the real pool does.
	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		List<Transform> made;
		if (!instances.TryGetValue(prefab, out made))
		{
			made = instances[prefab] = new List<Transform>();
			if (!prefabs.Contains(prefab.name))
			{
				prefabs[prefab.name] = prefab;
			}
		}
		made.RemoveAll(t => t == null);
		spawned.RemoveWhere(t => t == null);
		Transform inst = made.FirstOrDefault(t => !spawned.Contains(t));
		if (inst == null)
		{
			inst = (Transform)Instantiate(prefab, pos, rot);
			made.Add(inst);
			inst.name = prefab.name + "(Clone)" + made.Count.ToString("000");
		}
		inst.parent = transform;
		inst.position = pos;
		inst.rotation = rot;
		spawned.Add(inst);
		inst.gameObject.SetActive(true);
		inst.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return inst;
	}

	public void Despawn(Transform xform)
	{
		if (xform == null || !spawned.Remove(xform))
		{
			Debug.LogWarning(poolName + ": " + (xform == null ? "null" : xform.name) + " is not spawned from this pool.");
			return;
		}
		despawnTimes.Remove(xform);
		xform.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		xform.parent = transform;
		xform.gameObject.SetActive(false);
	}

	public bool IsSpawned(Transform instance)
	{
		return instance != null && spawned.Contains(instance);
	}

	// The game's extension: with autoDespawn the effect goes back to the pool once it has played.
	public Transform SpawnEffect(Transform prefab, Vector3 pos, Quaternion rot, bool autoDespawn = true)
	{
		Transform inst = Spawn(prefab, pos, rot);
		if (autoDespawn)
		{
			despawnTimes[inst] = Time.time + EffectLifetime;
		}
		return inst;
	}

	// The game's extension: with wait the effect plays out before it goes back; an effect already back in the pool is left alone.
	public void DespawnEffect(Transform instance, bool wait = false)
	{
		if (!IsSpawned(instance))
		{
			return;
		}
		float due;
		if (!wait)
		{
			Despawn(instance);
		}
		else if (!despawnTimes.TryGetValue(instance, out due) || due > Time.time + EffectLifetime)
		{
			despawnTimes[instance] = Time.time + EffectLifetime;
		}
	}

	void Update()
	{
		foreach (var due in despawnTimes.Where(d => d.Value <= Time.time).ToArray())
		{
			despawnTimes.Remove(due.Key);
			if (IsSpawned(due.Key))
			{
				Despawn(due.Key);
			}
		}
	}
}

public class PrefabsDict
{
	readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

	public Transform this[string key]
	{
		get
		{
			Transform prefab;
			if (!prefabs.TryGetValue(key, out prefab))
			{
				throw new KeyNotFoundException("No prefab named '" + key + "' in this pool.");
			}
			return prefab;
		}
		internal set
		{
			prefabs[key] = value;
		}
	}

	internal bool Contains(string key)
	{
		return prefabs.ContainsKey(key);
	}
}
