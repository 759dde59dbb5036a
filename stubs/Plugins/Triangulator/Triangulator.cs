// Stand-in for the Unify community wiki's Triangulator, written anew: ear clipping of a simple polygon, either winding;
// the triangles come out clockwise, as the original's do.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	const float Epsilon = 1E-07f;

	readonly Vector2[] points;

	public Triangulator(Vector2[] points)
	{
		this.points = points;
	}

	public int[] Triangulate()
	{
		var triangles = new List<int>();
		int n = points.Length;
		if (n < 3)
		{
			return triangles.ToArray();
		}
		// The remaining vertices, counter-clockwise.
		var v = new List<int>(n);
		bool ccw = Area() > 0f;
		for (int i = 0; i < n; i++)
		{
			v.Add(ccw ? i : n - 1 - i);
		}
		int k = 0, misses = 0;
		while (v.Count > 2)
		{
			if (misses >= v.Count)
			{
				// A full round without an ear (collinear or self-crossing input): drop the flattest vertex so that it always ends.
				k = 0;
				for (int i = 1; i < v.Count; i++)
				{
					if (Mathf.Abs(Cross(v, i)) < Mathf.Abs(Cross(v, k)))
					{
						k = i;
					}
				}
				Clip(v, k, Cross(v, k) > Epsilon, triangles);
				misses = 0;
				continue;
			}
			k %= v.Count;
			if (IsEar(v, k))
			{
				Clip(v, k, true, triangles);
				misses = 0;
			}
			else
			{
				k++;
				misses++;
			}
		}
		return triangles.ToArray();
	}

	float Area()
	{
		float area = 0f;
		for (int p = points.Length - 1, q = 0; q < points.Length; p = q++)
		{
			area += points[p].x * points[q].y - points[q].x * points[p].y;
		}
		return area * 0.5f;
	}

	float Cross(List<int> v, int k)
	{
		Vector2 a = points[v[(k + v.Count - 1) % v.Count]], b = points[v[k]], c = points[v[(k + 1) % v.Count]];
		return Cross(a, b, c);
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	static void Clip(List<int> v, int k, bool keep, List<int> triangles)
	{
		if (keep)
		{
			triangles.Add(v[(k + 1) % v.Count]);
			triangles.Add(v[k]);
			triangles.Add(v[(k + v.Count - 1) % v.Count]);
		}
		v.RemoveAt(k);
	}

	// Convex at k, and no other remaining vertex inside or on the triangle.
	bool IsEar(List<int> v, int k)
	{
		if (Cross(v, k) <= Epsilon)
		{
			return false;
		}
		Vector2 a = points[v[(k + v.Count - 1) % v.Count]], b = points[v[k]], c = points[v[(k + 1) % v.Count]];
		for (int i = 0; i < v.Count; i++)
		{
			int d = (i - k + v.Count) % v.Count;
			Vector2 p = points[v[i]];
			if (d > 1 && d < v.Count - 1 && Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
			{
				return false;
			}
		}
		return true;
	}
}
