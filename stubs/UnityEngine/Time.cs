// A plain stand-in for Unity's Time: the host advances it by a fixed frame step, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_FixedTime;
		internal static float s_DeltaTime;
		internal static bool s_InFixedStep;
		internal static int s_FrameCount;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			// Any value is kept here, whereas Unity refuses a timeScale outside 0 to 100 with an
			// error.
			set { s_TimeScale = value; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_FixedTime = 0;
			s_DeltaTime = 0f;
			s_InFixedStep = false;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
