// A plain stand-in for Unity's Random: a fixed seed, so runs repeat (Host.Reset seeds it again).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random(0);

		public static float value
		{
			get { return (float)s_Random.NextDouble(); }
		}

		// min and max inclusive, as Unity's float Range.
		public static float Range(float min, float max)
		{
			return min + (float)s_Random.NextDouble() * (max - min);
		}

		// max exclusive, as Unity's int Range.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_Random.Next(min, max);
		}

		internal static void Reset()
		{
			s_Random = new System.Random(0);
		}
	}
}
