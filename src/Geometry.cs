using UnityEngine;

namespace Utils
{
	// Plane geometry for the range meshes: whether a polygon is convex, and which way a concave one winds.
	public static class Geometry
	{
		public enum Polygon
		{
			Unknown,
			Convex,
			ConcaveClockwise,
			ConcaveCounterClockwise
		}

		const float Epsilon = 1E-06f;

		// With yUp the points are in maths axes (y grows upward); without it y grows downward, as on a screen, so every winding
		// is the mirror of the maths one. The range meshes pass false: their circles, drawn counter-clockwise in (x, z), come out
		// clockwise here when concave, and are reversed to the clockwise order the comment at SimpleDefender's call wants.
		// Unknown: fewer than three points, or all of them on one line.
		public static Polygon Convexity(Vector2[] points, bool yUp)
		{
			int n = points.Length;
			if (n < 3)
			{
				return Polygon.Unknown;
			}
			int turnsLeft = 0;
			int turnsRight = 0;
			for (int i = 0; i < n; i++)
			{
				Vector2 a = points[i];
				Vector2 b = points[(i + 1) % n];
				Vector2 c = points[(i + 2) % n];
				float cross = (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
				if (cross > Epsilon)
				{
					turnsLeft++;
				}
				else if (cross < -Epsilon)
				{
					turnsRight++;
				}
			}
			if (turnsLeft == 0 && turnsRight == 0)
			{
				return Polygon.Unknown;
			}
			if (turnsLeft == 0 || turnsRight == 0)
			{
				return Polygon.Convex;
			}
			float area = 0f;
			for (int p = n - 1, q = 0; q < n; p = q++)
			{
				area += points[p].x * points[q].y - points[q].x * points[p].y;
			}
			if (Mathf.Abs(area) <= Epsilon)
			{
				return Polygon.Unknown;
			}
			bool counterClockwise = (area > 0f) == yUp;
			return counterClockwise ? Polygon.ConcaveCounterClockwise : Polygon.ConcaveClockwise;
		}
	}
}
