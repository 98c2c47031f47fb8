// Stand-in for UnityEngine.Random: random numbers from one shared System.Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rand = new System.Random();

		// Float range includes both ends; int range excludes max, as Unity's.
		public static float Range(float min, float max)
		{
			return min + (float)s_rand.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (max <= min) {
				return min;
			}
			return s_rand.Next(min, max);
		}

		public static float value { get { return (float)s_rand.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true) {
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) {
						return v;
					}
				}
			}
		}
	}
}
