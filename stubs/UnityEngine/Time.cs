// Stand-in for the Unity engine (headless): Time, advanced in fixed steps by EngineLoop.
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ut, ft;
		public static float time => (float)t;
		public static float unscaledTime => (float)ut;
		/// <summary>
		/// Unlike Unity, where this is wall-clock time since startup, here it returns the summed
		/// unscaled step lengths passed to Advance.
		/// </summary>
		public static float realtimeSinceStartup => (float)ut;
		public static float timeSinceLevelLoad => (float)t;
		public static float fixedTime => (float)ft;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Unlike Unity, which smooths deltaTime over recent frames, this stub returns the last
		/// deltaTime unchanged.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static int renderedFrameCount => frameCount;
		public static int captureFramerate { get; set; }
		public static bool inFixedTimeStep { get; internal set; }

		internal static void Reset() { t = ut = ft = 0; deltaTime = unscaledDeltaTime = 0f; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0; }
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			ut += dt;
			t += deltaTime;
		}
	}
}
