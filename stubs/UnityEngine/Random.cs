// Stand-in for UnityEngine.Random: one System.Random with the fixed seed 12345, so every run draws the same numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random(12345);

		internal static void Reset()
		{
			rng = new System.Random(12345);
		}

		public static float value
		{
			get { return rng.Next(0x1000001) / (float)0x1000000; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return min + rng.Next(max - min);
			}
			if (min > max)
			{
				return min - rng.Next(min - max);
			}
			return min;
		}
	}
}
