// Stand-in for UnityEngine.Time (Unity engine): a fixed frame step; deltaTime and time follow timeScale, the
// unscaled values and realtimeSinceStartup do not.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Engine.FrameStep;
			deltaTime = Engine.FrameStep * scale;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
		}
	}
}
