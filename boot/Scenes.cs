using System;
using System.Text;
using Castle;
using CyleTia.Book;
using UnityEngine;

namespace Boot
{
	// What each Unity scene held: its GameObjects, their components and the Inspector's field values, added in the
	// order Unity's script execution order would start them (window manager, CastleSetup, then the app root).
	public static class Scenes
	{
		public static readonly string[] Names = { "book", "case", "login", "sim", "tools", "recorder", "player", "units", "music", "metrics", "casetester", "guidetester", "simmodule" };

		// Builds the scene and runs its first frames (the Start messages). Returns the window manager: the book's
		// holds many top windows; the login screen swaps the one top window of the single-window manager.
		public static cuiWindowManager_Unity Build(string scene)
		{
			SimScene.Install();	// the host loads the scenes that Application.LoadLevelAdditive names
			Host.PrefabBuilder = Prefabs.Build;	// and adds what the (blank) prefab files held
			GameObject gui = new GameObject("Castle.Instance");
			cuiWindowManager_Unity mgr = scene == "book" || scene == "case" || scene == "simmodule" || scene == "metrics" ? gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>() : gui.AddComponent<cuiWindowManager_Unity3DOrtho>();
			Host.Step();
			CastleSetup sable = new GameObject("CastleSetup").AddComponent<CastleSetup>();
			sable.connectAPI = cmConfiguration.ServerType.SABLEv2;
			Host.Step();
			if (scene == "book")
			{
				BookController book = new GameObject("Book").AddComponent<BookController>();
				book.mgr = (cuiWindowManagerMulti_Unity3DOrtho)mgr;
				book.sable = sable;
			}
			else if (scene == "case")
				CaseScene.Build((cuiWindowManagerMulti_Unity3DOrtho)mgr, sable);
			else if (scene == "simmodule")
				CaseScene.Build((cuiWindowManagerMulti_Unity3DOrtho)mgr, sable, CyleTia.Module.PlayerType.SimModule);
			else if (scene == "login")
			{
				SableAuthStartup login = new GameObject("Login").AddComponent<SableAuthStartup>();
				login.windowMgr = mgr;
				login.setup = sable;
			}
			else if (scene == "sim")
				SimScene.Build();
			else if (scene == "tools")
				ToolScenes.Tools();
			else if (scene == "recorder")
				mgr = ToolScenes.Recorder(mgr, sable);
			else if (scene == "player")
				mgr = ToolScenes.Player(mgr, sable);
			else if (scene == "units")
				ToolScenes.Units();
			else if (scene == "music")
				MusicScene.Build();
			else if (scene == "metrics")
			{
				CaseScene.Build((cuiWindowManagerMulti_Unity3DOrtho)mgr, sable);
				new GameObject("DebugMetricLogger").AddComponent<DebugMetricLogger>();
			}
			else if (scene == "casetester")
				TesterScenes.Case(mgr);
			else if (scene == "guidetester")
				TesterScenes.Guide(mgr);
			else
				throw new ArgumentException("unknown scene '" + scene + "' (scenes: " + string.Join(", ", Names) + ")");
			Host.RunFrames(3);
			return mgr;
		}

		// The visible window tree from the window manager's top window: type, name, screen position, size, text (the tools
		// scene: its tools' state); then, while a sim scene is loaded (the `sim` scene's rig, or the one a sim widget loads in
		// the case), the sim's state.
		public static string Dump(cuiWindowManager_Unity mgr)
		{
			StringBuilder sb = new StringBuilder();
			if (SimScene.Rig == null)
				Dump(mgr.getTopWindow(), "", sb);
			foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType<AudioSource>())	// each sound source that holds a clip: playing, paused (held) or stopped
				if (s.clip != null)
					sb.Append("AudioSource " + s.clip.name + (s.isPlaying ? " playing" : s.time > 0f ? " paused" : " stopped") + "\n");
			sb.Append(ToolScenes.Dump());
			if (GameObject.Find(SimScene.SceneName) != null)
				sb.Append(SimScene.Dump());
			return sb.ToString();
		}

		static void Dump(cuiWindow w, string indent, StringBuilder sb)
		{
			if (w == null) // the tool scenes have no window tree
				return;
			if (!w.Show)
				return;
			sb.Append(indent + w.GetType().Name + " '" + w.Name + "' " + w.ScreenPos.x + "," + w.ScreenPos.y + " " + w.Size.x + "x" + w.Size.y);
			if (w is cuiColorWindow && !string.IsNullOrEmpty(((cuiColorWindow)w).ResourcePath))
				sb.Append(" colour " + ((cuiColorWindow)w).ResourcePath);
			if (w is cuiAnimatedGameObjectWindow)	// a player's stage: its animation's state and progress
				sb.Append(" " + ((cuiAnimatedGameObjectWindow)w).State + " " + ((cuiAnimatedGameObjectWindow)w).Progress.ToString("0.00"));
			if (w is cuiTextControl && !string.IsNullOrEmpty(((cuiTextControl)w).Value))
				sb.Append(" \"" + ((cuiTextControl)w).Value.Replace("\n", "\\n") + "\"");
			sb.Append("\n");
			foreach (cuiWindow c in w.SubWindows)
				Dump(c, indent + "  ", sb);
		}
	}
}
