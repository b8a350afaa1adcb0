using System.IO;
using System.Runtime.CompilerServices;
using Castle;
using Castle.Units;
using UnityEngine;

namespace Game.Tests
{
	// What the test classes share: the repository's folders, server.conf for the Sable stand-in, the window manager started
	// as the boot starts it with a layout loaded, and a fresh game-object pool.
	public static class TestScene
	{
		// The game-object pool refuses to work after OnApplicationQuit (in Unity the player has ended then): the next
		// scene in this process starts from a fresh pool.
		class FreshPool : cauGameObjectPool
		{
			public static void Open()
			{
				// shutdown is reachable from a subclass, so this class exists only to clear it.
				shutdown = false;
			}
		}

		public static void OpenPool()
		{
			FreshPool.Open();
		}

		// The folder that holds this file: its Resources folder holds the test layouts.
		public static string TestsFolder([CallerFilePath] string file = "")
		{
			// The caller's file path is filled in when compiled. Called from this file it is this
			// source folder, not the build output. A caller in another file gets its own folder.
			return Path.GetDirectoryName(file);
		}

		// The repository: the boot's scripts, and the three parts whose Resources folders hold the data.
		public static string RepositoryFolder()
		{
			// Two levels up from tests/Game.Tests.
			return Path.GetFullPath(Path.Combine(TestsFolder(), "..", ".."));
		}

		// When the tests are built outside the repository the stand-in does not find the parts' Resources folders by itself;
		// they must be known before any test loads a resource (Castle keeps some, e.g. its materials, in statics).
		[ModuleInitializer]
		internal static void FindTheParts()
		{
			foreach (string part in new string[] { "001_Assets", "002_Assets", "003_Castle" })
			{
				// The check keeps the roots free of duplicates if the initializer runs again.
				if (!Host.ResourceRoots.Contains(Path.Combine(RepositoryFolder(), part)))
					Host.ResourceRoots.Add(Path.Combine(RepositoryFolder(), part));
			}
		}

		// server.conf for a connection of that server type to a server on this machine at that port.
		public static string ServerConf(string server, int port)
		{
			string baseURL = "http://127.0.0.1:" + port;
			return "<cmConfiguration><Server>" + server + "</Server><ServerURL>" + baseURL + "</ServerURL>"
				+ "<AuthenticationURL>" + baseURL + "/api/v1/tokens</AuthenticationURL><AssignmentURL>" + baseURL + "/api/v1/assignments</AssignmentURL>"
				+ "<MetricURL>" + baseURL + "/api/v1/metrics</MetricURL><ForgotPasswordURL>" + baseURL + "/users/sign_in</ForgotPasswordURL>"
				+ "<ProxyURL>none</ProxyURL><DataSaveURL>" + baseURL + "/api/v1/metrics</DataSaveURL></cmConfiguration>";
		}

		// A scene as the boot builds it: a GameObject with the window manager, started by the frame loop; the test layouts
		// are found in this folder's Resources.
		public static cuiWindowManagerMulti_Unity3DOrtho StartManager()
		{
			Host.Reset();
			Host.SetScreenSize(1024, 768);
			if (!Host.ResourceRoots.Contains(TestsFolder()))
				Host.ResourceRoots.Add(TestsFolder());
			cuiWindowManagerMulti_Unity3DOrtho mgr = new GameObject("Castle.Instance").AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			// Two frames so the manager has started before any layout is added.
			Host.RunFrames(2);
			return mgr;
		}

		// A layout from its Resources file, added as a top window and started.
		public static cuiWindow Load(cuiWindowManagerMulti_Unity3DOrtho mgr, string layout)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource(layout);
			cuiWindow root = reader.getTopWindow();
			mgr.addTopWindow(root);
			// Three frames so the new layout has started before a test uses it.
			Host.RunFrames(3);
			return root;
		}

		public static Vector2i Centre(cuiWindow w)
		{
			// Top-left plus half the size: at (100, 200) with size (50, 40) it gives (125, 220).
			return w.getScreenPos() + w.Size / 2f;
		}
	}
}
