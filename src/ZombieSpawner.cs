using UnityEngine;
using System.Collections;

// A wave's spawner (a pooled prefab): after its delay, and after the spawners it waits for, it sends its zombies to an entrance.
public class ZombieSpawner : MonoBehaviour
{
	public string entranceName;
	public GameDefs.ZombieType type;
	public float spawnInterval;
	public int spawnAmount;
	public float spawnDelay;
	public bool randomize;
	public string waitForSpawnerTag;
	public string spawnerTag;

	// How much a randomized interval may be longer or shorter.
	private const float RANDOM_JITTER = 0.25f;

	private bool spawning;

	/// <summary>
	/// Despawning stops a running wave, so a reused instance starts with no coroutine and spawning
	/// false.
	/// </summary>
	void OnDespawned()
	{
		StopAllCoroutines();
		spawning = false;
	}

	public void startSpawning()
	{
		spawning = true;
		StartCoroutine(spawn());
	}

	IEnumerator spawn()
	{
		yield return new WaitForSeconds(spawnDelay);
		// The wait starts only after spawnDelay. It polls once a frame until no other spawner
		// tagged waitForSpawnerTag is spawning. An empty tag skips the wait.
		while (!string.IsNullOrEmpty(waitForSpawnerTag) && otherSpawnerStillSpawning(waitForSpawnerTag))
		{
			yield return null;
		}
		SpawnPool pool = PoolManager.Pools["Pool_Standard"];
		// The zombie prefab is found in the pool by its name: "Zombie_" + the type (Zombie_MaleGeneric, Zombie_FemaleGeneric, ...).
		Transform prefab = pool.prefabs["Zombie_" + type.ToString()];
		// Looked up once per wave from the prefab, then given to every zombie spawned.
		int level = levelOfType(prefab.GetComponent<SimpleSeeker>());
		GameObject entrance = GameObject.Find("Nav_Entrances/Entrance_" + entranceName);
		for (int i = 0; i < spawnAmount; i++)
		{
			Transform spawned = pool.Spawn(prefab, transform.position, transform.rotation);
			SimpleSeeker zombie = spawned.GetComponent<SimpleSeeker>();
			zombie.level = level;
			zombie.spawnerTag = spawnerTag;
			GameManager.instance.AddZombie(zombie);
			zombie.StartSeeking(entrance);
			// There is no wait after the last zombie. With spawnAmount 0 or less, nothing spawns
			// and the spawner removes itself at once.
			if (i < spawnAmount - 1)
			{
				float interval = spawnInterval;
				if (randomize)
				{
					// With spawnInterval 2, each wait falls between 1.5 and 2.5 seconds.
					interval *= Random.Range(1 - RANDOM_JITTER, 1 + RANDOM_JITTER);
				}
				yield return new WaitForSeconds(interval);
			}
		}
		// spawning is cleared here, so spawners waiting on this tag go ahead on their next poll.
		spawning = false;
		GameManager.instance.RemoveSpawner(this);
	}

	// The index of the zombie's level of this spawner's type (its first level if it has none of that type).
	int levelOfType(SimpleSeeker zombie)
	{
		for (int i = 0; i < zombie.levels.Length; i++)
		{
			if (zombie.levels[i].type == type)
			{
				return i;
			}
		}
		return 0;
	}

	bool otherSpawnerStillSpawning(string tag)
	{
		foreach (ZombieSpawner other in FindObjectsOfType(typeof(ZombieSpawner)))
		{
			// A spawner never waits on itself, even when its own spawnerTag matches.
			if (other != this && other.spawning && other.spawnerTag == tag)
			{
				return true;
			}
		}
		return false;
	}
}
