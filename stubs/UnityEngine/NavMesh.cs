// Stand-in for UnityEngine's navigation, plain: an agent moves straight toward its destination at `speed` each frame (no paths,
// no obstacles); pathPending is always false; every point counts as the navmesh layer "Default".
using System.Linq;

namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
		public int mask;
	}

	public static class NavMesh
	{
		public static int GetNavMeshLayerFromName(string layerName)
		{
			return layerName == "Default" ? 0 : -1;
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8f;
		public float angularSpeed = 120f;
		public int walkableMask = -1;
		Vector3 target;
		bool hasPath;
		bool stopped;

		public bool pathPending
		{
			get { return false; }
		}

		public float remainingDistance
		{
			get { return hasPath ? Vector3.Distance(Flat(transform.position), Flat(target)) : 0f; }
		}

		static Vector3 Flat(Vector3 v)
		{
			return new Vector3(v.x, 0f, v.z);
		}

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasPath = true;
			stopped = false;
			return true;
		}

		public void Stop()
		{
			stopped = true;
		}

		public void Resume()
		{
			stopped = false;
		}

		public bool SamplePathPosition(int passableMask, float maxDistance, out NavMeshHit hit)
		{
			hit = new NavMeshHit { position = transform.position, mask = 1 };
			return false;
		}

		// Called by Engine once a frame, before Update.
		internal static void MoveAll()
		{
			foreach (NavMeshAgent agent in Engine.Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<NavMeshAgent>()).ToArray())
			{
				if (!agent.enabled || agent.stopped || !agent.hasPath)
				{
					continue;
				}
				Vector3 pos = agent.transform.position;
				Vector3 to = new Vector3(agent.target.x, pos.y, agent.target.z);
				Vector3 next = Vector3.MoveTowards(pos, to, agent.speed * Time.deltaTime);
				if (next != pos)
				{
					agent.transform.rotation = Quaternion.LookRotation(to - pos);
				}
				agent.transform.position = next;
			}
		}
	}
}
