// Stand-in for UnityEngine.Time: game time that the Engine frame loop advances by a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_time;
		static float s_deltaTime;
		static int s_frameCount;
		static float s_levelLoadTime;
		static float s_timeScale = 1f;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}

		internal static void Advance(float step)
		{
			// In this stub, deltaTime is the Engine loop's fixed step multiplied by timeScale, so
			// it never varies with real time. Unity's deltaTime is the measured real time between
			// frames.
			s_deltaTime = step * s_timeScale;
			s_time += s_deltaTime;
			s_frameCount++;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_frameCount = 0;
			s_levelLoadTime = 0f;
			s_timeScale = 1f;
		}
	}
}
