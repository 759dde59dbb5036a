// Stand-in for UnityEngine's physics, plain: sphere, box and capsule colliders in world space (boxes and capsules as axis-aligned
// boxes, scaled by the transform); Raycast, RaycastAll, Linecast and OverlapSphere against enabled colliders of active objects
// whose layer is in the mask, nearest first; trigger enter / stay / exit between a trigger and another collider when one has a Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Live
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}

		// World-space box for boxes and capsules; spheres override Overlap and Raycast.
		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		internal virtual float? Raycast(Ray ray)
		{
			return WorldBounds().IntersectRay(ray);
		}

		internal virtual bool Overlaps(Collider other)
		{
			if (other is SphereCollider s)
			{
				return s.Overlaps(this);
			}
			return WorldBounds().Intersects(other.WorldBounds());
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Bounds WorldBounds()
		{
			return new Bounds(transform.TransformPoint(center), Vector3.Scale(new Vector3(radius * 2f, height, radius * 2f), transform.lossyScale));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		Vector3 WorldCenter
		{
			get { return transform.TransformPoint(center); }
		}

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override Bounds WorldBounds()
		{
			return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f);
		}

		internal override float? Raycast(Ray ray)
		{
			Vector3 oc = ray.origin - WorldCenter;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - WorldRadius * WorldRadius;
			float disc = b * b - c;
			if (disc < 0f)
			{
				return null;
			}
			float t = -b - Mathf.Sqrt(disc);
			// A ray that starts inside the sphere hits it at distance 0, whereas Unity's raycasts
			// do not detect a collider containing the ray's origin.
			return t >= 0f ? t : (c <= 0f ? 0f : (float?)null);
		}

		internal override bool Overlaps(Collider other)
		{
			if (other is SphereCollider s)
			{
				return Vector3.Distance(WorldCenter, s.WorldCenter) <= WorldRadius + s.WorldRadius;
			}
			return other.WorldBounds().SqrDistance(WorldCenter) <= WorldRadius * WorldRadius;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			// Adds the whole force to velocity along the line from the explosion at any distance,
			// ignoring explosionRadius and upwardsModifier, whereas Unity weakens the force with
			// distance within the radius and lifts the push by upwardsModifier.
			velocity += (transform.position - explosionPosition).normalized * explosionForce;
		}

		/// <summary>
		/// Empty body: the torque is dropped, whereas Unity applies it to the body's spin in local
		/// space.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque)
		{
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return Engine.Live().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
				.SelectMany(go => go.components.OfType<Collider>()).Where(c => c.Live);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float? t = c.Raycast(ray);
				if (t.HasValue && t.Value <= distance)
				{
					Vector3 point = ray.GetPoint(t.Value);
					Vector3 normal = c is SphereCollider ? (point - c.WorldBounds().center).normalized : c.WorldBounds().Normal(point);
					hits.Add(new RaycastHit { point = point, distance = t.Value, collider = c, normal = normal });
				}
			}
			// Sorted nearest first, whereas Unity returns RaycastAll hits in no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				if (t.gameObject.rigidbody != null)
				{
					return true;
				}
			}
			return false;
		}

		// Called by Engine once a frame: OnTriggerEnter / OnTriggerStay / OnTriggerExit, sent to both objects of a pair.
		internal static void ProcessTriggers()
		{
			Collider[] all = Colliders(-1).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider trigger in all.Where(c => c.isTrigger))
			{
				foreach (Collider other in all)
				{
					if (other != trigger && other.gameObject != trigger.gameObject && (!other.isTrigger || other.GetInstanceID() > trigger.GetInstanceID())
						&& (HasBody(trigger) || HasBody(other)) && trigger.Overlaps(other))
					{
						now.Add((trigger, other));
					}
				}
			}
			var previous = touching;
			touching = now;
			foreach (var pair in now)
			{
				Send(pair, previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			}
			foreach (var pair in previous.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed))
			{
				Send(pair, "OnTriggerExit");
			}
		}

		static void Send((Collider a, Collider b) pair, string message)
		{
			pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
			pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
		}
	}
}
