// Stand-in for Unity (UnityEngine): Random, a seeded global random source (default seed 1234).
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		/// <summary>
		/// Unlike Unity, which seeds its generator differently on each run, every run here repeats
		/// the same sequence until seed is assigned.
		/// </summary>
		static int s_Seed = 1234;
		static System.Random s_Rng = new System.Random(1234);

		Random() { }

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// Uniform in [0, 1], both ends included.
		public static float value { get { return s_Rng.Next(0, 0x1000001) / (float)0x1000000; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Rng.Next(min, max);
		}

		static float Signed() { return (float)(s_Rng.NextDouble() * 2.0 - 1.0); }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Signed(), Signed(), Signed());
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Signed(), Signed(), Signed());
					float s = v.sqrMagnitude;
					if (s <= 1f && s > 1e-6f) return v / (float)Math.Sqrt(s);
				}
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Signed(), Signed());
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
