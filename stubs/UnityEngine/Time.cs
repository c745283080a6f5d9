// Stand-in for UnityEngine.Time: virtual time; each Engine.Step is one frame of 1/30 s.
// unscaledTime is virtual too, so tweens and timers are deterministic.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_Unscaled;
		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			s_Time += deltaTime;
			s_Unscaled += Engine.FrameTime;
		}
		internal static void Reset() { s_Time = s_Unscaled = 0; frameCount = 0; }
	}
}
