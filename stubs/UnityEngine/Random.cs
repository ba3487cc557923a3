// Stand-in for the Unity engine (headless): UnityEngine.Random on one seeded System.Random, so runs are repeatable.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int _seed;
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) { _seed = seed; rng = new System.Random(seed); }
		public static int seed { get => _seed; set => InitState(value); }

		/// <summary>
		/// Never reaches 1 here, since NextDouble stays below 1; Unity's Random.value can return 1.
		/// </summary>
		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => min < max ? min + (int)(rng.NextInt64((long)max - min)) : min > max ? min - (int)(rng.NextInt64((long)min - max)) : min;
		public static Vector2 insideUnitCircle { get { double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a))); } }
		public static Vector3 onUnitSphere
		{
			get
			{
				double z = rng.NextDouble() * 2 - 1, a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(1 - z * z);
				return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(rng.NextDouble());
	}
}
