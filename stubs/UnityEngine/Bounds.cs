// Stand-in for UnityEngine.Bounds: an axis-aligned box, with the ray, overlap and distance tests the physics stand-in uses.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		/// <summary>
		/// Read-only here, unlike Unity, whose extents, min and max can also be set.
		/// </summary>
		public Vector3 extents
		{
			get { return size * 0.5f; }
		}

		public Vector3 min
		{
			get { return center - extents; }
		}

		public Vector3 max
		{
			get { return center + extents; }
		}

		public bool Intersects(Bounds other)
		{
			return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y
				&& min.z <= other.max.z && max.z >= other.min.z;
		}

		public float SqrDistance(Vector3 point)
		{
			float dx = Mathf.Max(0f, Mathf.Max(min.x - point.x, point.x - max.x));
			float dy = Mathf.Max(0f, Mathf.Max(min.y - point.y, point.y - max.y));
			float dz = Mathf.Max(0f, Mathf.Max(min.z - point.z, point.z - max.z));
			return dx * dx + dy * dy + dz * dz;
		}

		// Distance along the ray to the box (0 from inside), or null.
		internal float? IntersectRay(Ray ray)
		{
			// Unity's IntersectRay returns a bool, with the distance as an out argument; this
			// gives a nullable distance instead.
			float near = 0f, far = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						return null;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far)
				{
					return null;
				}
			}
			return near;
		}

		// The normal of the face nearest to a point on the box.
		internal Vector3 Normal(Vector3 point)
		{
			Vector3 local = point - center, e = extents;
			float dx = e.x - Mathf.Abs(local.x), dy = e.y - Mathf.Abs(local.y), dz = e.z - Mathf.Abs(local.z);
			if (dy <= dx && dy <= dz)
			{
				return new Vector3(0f, Mathf.Sign(local.y), 0f);
			}
			return dx <= dz ? new Vector3(Mathf.Sign(local.x), 0f, 0f) : new Vector3(0f, 0f, Mathf.Sign(local.z));
		}
	}
}
