// A plain stand-in for Unity's PlayerPrefs: kept on disk as Unity keeps them, in <persistentDataPath>/PlayerPrefs.txt
// (a "key<TAB>value" line each), read when first used and written at quit (Application.Quit); Host.Reset forgets them.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, float> s_Floats;

		static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		}

		static Dictionary<string, float> Floats()
		{
			if (s_Floats != null)
				return s_Floats;
			s_Floats = new Dictionary<string, float>();
			if (File.Exists(FilePath()))
			{
				foreach (string line in File.ReadAllLines(FilePath()))
				{
					int tab = line.LastIndexOf('\t');
					s_Floats[line.Substring(0, tab)] = float.Parse(line.Substring(tab + 1), CultureInfo.InvariantCulture);
				}
			}
			return s_Floats;
		}

		public static bool HasKey(string key)
		{
			return Floats().ContainsKey(key);
		}

		public static float GetFloat(string key)
		{
			float value;
			return Floats().TryGetValue(key, out value) ? value : 0f;
		}

		public static void SetFloat(string key, float value)
		{
			Floats()[key] = value;
		}

		// Unity's PlayerPrefs.Save, which Unity also runs at quit (nothing in the program calls it: Application.Quit does).
		internal static void Save()
		{
			if (s_Floats == null)	// never read nor set in this run
				return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, float> pair in s_Floats)
				lines.Add(pair.Key + "\t" + pair.Value.ToString("R", CultureInfo.InvariantCulture));
			File.WriteAllLines(FilePath(), lines.ToArray());
		}

		internal static void Reset()
		{
			s_Floats = null;
		}
	}
}
