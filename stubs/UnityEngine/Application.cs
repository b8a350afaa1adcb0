// A plain stand-in for Unity's Application: paths set by the host, Quit/CancelQuit with OnApplicationQuit at the end of
// the frame, OpenURL logs, LoadLevel only logs. LoadLevelAdditive hands the scene name to the host's part,
// Host.LevelLoader (the scenes are not files here: the host builds their content in code), at the start of the next
// frame, as Unity loads a level.
namespace UnityEngine
{
	public static class Application
	{
		static bool s_QuitCancelled;
		static int s_LoadedLevel;

		public static string dataPath
		{
			get { return Host.DataPath; }
		}

		public static string persistentDataPath
		{
			get { return Host.PersistentDataPath; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int loadedLevel
		{
			get { return s_LoadedLevel; }
		}

		public static void LoadLevel(int index)
		{
			Debug.Log("LoadLevel: " + index);
			s_LoadedLevel = index;
		}

		// Scenes are built by the host (Host.LevelLoader); without a loader this only logs the request.
		public static void LoadLevelAdditive(string name)
		{
			Debug.Log("LoadLevelAdditive: " + name);
			Host.s_LevelsToLoad.Add(name);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
			Debug.Log("CaptureScreenshot: " + filename);
			// nothing is drawn: a blank 1x1 PNG stands for the picture
			System.IO.File.WriteAllBytes(filename, System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
		}

		// Unity quits when the current frame ends (Host.Step calls Quitting then).
		public static void Quit()
		{
			Host.s_QuitPending = true;
		}

		// Unity sends OnApplicationQuit to every script; one of them may call CancelQuit to stay. Quitting saves PlayerPrefs.
		internal static void Quitting()
		{
			s_QuitCancelled = false;
			Host.SendToAll("OnApplicationQuit");
			if (!s_QuitCancelled)
			{
				PlayerPrefs.Save();
				Host.s_QuitRequested = true;
			}
		}

		public static void CancelQuit()
		{
			s_QuitCancelled = true;
		}

		internal static void Reset()
		{
			s_QuitCancelled = false;
			s_LoadedLevel = 0;
		}
	}
}
