using UnityEngine;
using static ReKillers.Host.SceneBuilder;

namespace ReKillers.Host
{
	// navMeshScene's traps and powers: one prefab of each in Pool_Standard ("Trap_<class>"), its count key and one level in plain
	// values (trigger range, the radius of its trigger collider; damage range; damage), blank effects and the thrown model, the
	// flight paths the powers are thrown along, and its HUD button, renamed after the class (`drag ProximityMine X Z`), with the
	// charge time of the button's ChargeIcon in plain seconds. Powers are not traps in play: MAX_TRAPS_IN_PLAY does not limit them.
	public static class Traps
	{
		public static void Build(GameManager gm, SpawnPool pool)
		{
			Transform root = gm.transform;
			Transform armed = Effect("TrapArmed", root, pool);
			Transform triggered = Effect("TrapTriggered", root, pool);
			Transform range = Effect("TrapRange", root, pool);
			Transform blast = Effect("TrapBlast", root, pool);
			Transform thrown = Effect("PowerThrown", root, pool);

			ProximityMine mine = Trap<ProximityMine>("NumProximityMines", gm.trapButtons[0], gm.trapChargeButtons[0], 10, gm, pool);
			mine.levels = new[] { new ProximityMine.Level { triggerRange = 1.5f, damageRange = 3f, damageAmount = 50f, visibleTransforms = new Transform[0] } };
			mine.armedEffectPrefab = armed;
			mine.triggeredEffectPrefab = triggered;
			mine.rangeEffectPrefab = range;
			mine.triggerEffect = blast.gameObject;
			mine.lightExplosionEffect = gm.lightPulseEffect;

			Tarball tar = Trap<Tarball>("NumTarPuddles", gm.trapButtons[1], gm.trapChargeButtons[1], 10, gm, pool);
			tar.levels = new[] { new Tarball.Level { triggerRange = 2f, visibleTransforms = new Transform[0] } };
			tar.armedEffectPrefab = armed;
			tar.triggeredEffectPrefab = triggered;
			tar.rangeEffectPrefab = range;
			tar.triggerEffect = blast.gameObject;
			// Tarball never syncs its level when spawned: its trigger gets the level's range here.
			tar.syncLevel();

			ZombieTrap jaws = Trap<ZombieTrap>("NumZombieTraps", gm.trapButtons[2], gm.trapChargeButtons[2], 10, gm, pool);
			jaws.levels = new[] { new ZombieTrap.Level { triggerRange = 1f, visibleTransforms = new Transform[0] } };

			FlashBang flash = Trap<FlashBang>("NumFlashBangs", gm.powerButtons[0], gm.powerChargeButtons[0], 20, gm, pool);
			flash.levels = new[] { new FlashBang.Level { triggerRange = 5f, damageRange = 5f, visibleTransforms = new Transform[0] } };
			flash.modelPrefab = thrown;
			flash.blastEffect = blast.gameObject;

			Molotov molotov = Trap<Molotov>("NumFireRains", gm.powerButtons[1], gm.powerChargeButtons[1], 20, gm, pool);
			molotov.levels = new[] { new Molotov.Level { triggerRange = 4f, damageRange = 4f, visibleTransforms = new Transform[0] } };
			molotov.modelPrefab = thrown;
			molotov.blastEffect = blast.gameObject;
			molotov.burnEffect = Effect("BurnEffect", root, pool);

			Nuke nuke = Trap<Nuke>("NumNukes", gm.powerButtons[2], gm.powerChargeButtons[2], 30, gm, pool);
			nuke.levels = new[] { new Nuke.Level { triggerRange = 6f, damageRange = 6f, visibleTransforms = new Transform[0] } };
			nuke.modelPrefab = thrown;
			nuke.blastEffect = blast.gameObject;

			// Where a thrown power flies from, as offsets from the spot it lands on.
			Path("flashBangPath", root, new Vector3(0f, 6f, -8f), new Vector3(0f, 4f, -3f), Vector3.zero);
			Path("nukePath", root, new Vector3(0f, 20f, 0f), Vector3.zero);
		}

		static T Trap<T>(string countKey, PlaceableButton button, ChargeIcon charge, int chargeTime, GameManager gm, SpawnPool pool) where T : SimpleTrap
		{
			GameObject go = Blank("Trap_" + typeof(T).Name, gm.transform);
			if (typeof(T) == typeof(ZombieTrap))
			{
				go.AddComponent<Animation>();
			}
			T trap = go.AddComponent<T>();
			go.GetComponent<SphereCollider>().isTrigger = true;
			trap.ES2ID = countKey;
			trap.limited = trap is ProximityMine || trap is Tarball || trap is ZombieTrap;
			pool.Add(go.transform);
			button.placeablePrefab = trap;
			button.name = typeof(T).Name;
			charge.initialChargeTime = chargeTime;
			return trap;
		}

		static Transform Effect(string name, Transform parent, SpawnPool pool)
		{
			GameObject go = Blank(name, parent);
			go.AddComponent<MeshRenderer>();
			pool.Add(go.transform);
			return go.transform;
		}

		static void Path(string name, Transform parent, params Vector3[] nodes)
		{
			iTweenPath path = Add<iTweenPath>(name, parent);
			path.pathName = name;
			path.nodes.AddRange(nodes);
		}
	}
}
