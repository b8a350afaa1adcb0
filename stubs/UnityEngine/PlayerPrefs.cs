// A plain stand-in for Unity's PlayerPrefs: kept in memory for the run (Host.Reset clears them).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();

		public static bool HasKey(string key)
		{
			return s_Floats.ContainsKey(key);
		}

		public static float GetFloat(string key)
		{
			float value;
			return s_Floats.TryGetValue(key, out value) ? value : 0f;
		}

		public static void SetFloat(string key, float value)
		{
			s_Floats[key] = value;
		}

		internal static void Reset()
		{
			s_Floats.Clear();
		}
	}
}
