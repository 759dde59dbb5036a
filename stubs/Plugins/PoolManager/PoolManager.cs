// Stand-in for PathologicalGames PoolManager's static PoolManager and SpawnPoolsDict: the live SpawnPools by name.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict
{
	readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	// A pool whose GameObject was destroyed (with its scene) is forgotten.
	public SpawnPool this[string key]
	{
		get
		{
			SpawnPool pool;
			if (!pools.TryGetValue(key, out pool) || pool == null)
			{
				pools.Remove(key);
				throw new KeyNotFoundException("A SpawnPool named '" + key + "' was not found.");
			}
			return pool;
		}
	}

	// Makes a GameObject named poolName with a SpawnPool on it, as the real Create does; the scene builders call it.
	public SpawnPool Create(string poolName)
	{
		SpawnPool pool = new GameObject(poolName).AddComponent<SpawnPool>();
		pool.poolName = poolName;
		Add(pool);
		return pool;
	}

	internal void Add(SpawnPool pool)
	{
		pools[pool.poolName] = pool;
	}

	internal void Remove(SpawnPool pool)
	{
		SpawnPool known;
		if (pools.TryGetValue(pool.poolName, out known) && ReferenceEquals(known, pool))
		{
			pools.Remove(pool.poolName);
		}
	}
}
