using Castle;
using CyleTia.Book;
using UnityEngine;

namespace Boot
{
	// The tool scenes: the MonoBehaviour utilities (tools), the input recorder and its player on the book (recorder,
	// player) and the unit-test behaviours of 003_Castle (units). Each adds what the Unity scene held, with the fields
	// the Inspector would set, after Scenes.Build has added the window manager and CastleSetup.
	public static class ToolScenes
	{
		// AnimatedTexture on a sprite sheet, AnimatorEventRelay on an animated object, TransformCopier following a leader,
		// ColorAnimationChannel on a coloured mesh, the ScreenshotButton (F6 or always shown) and the empty HUD_Tester.
		public static void Tools()
		{
			GameObject sprite = new GameObject("AnimatedSprite");
			sprite.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			sprite.AddComponent<AnimatedTexture>();

			GameObject animated = new GameObject("Animated");
			animated.AddComponent<Animation>();
			animated.AddComponent<AnimatorEventRelay>();

			GameObject leader = new GameObject("Leader");
			GameObject follower = new GameObject("Follower");
			follower.AddComponent<TransformCopier>().copyAfterDelay(leader.transform);

			GameObject coloured = new GameObject("ColouredMesh");
			coloured.AddComponent<MeshFilter>();
			coloured.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			coloured.AddComponent<ColorAnimationChannel>();

			HUD_Tester hud = new GameObject("HUD").AddComponent<HUD_Tester>();
			ScreenshotButton shot = new GameObject("Screenshot").AddComponent<ScreenshotButton>();
			shot.AlwaysShowButton = false;
			shot.DisableBeforeScreenShot = new MonoBehaviour[] { hud };
		}

		// The recorder and the player work on the book's pages: they need the multi-window manager the book uses, which
		// takes the place of the single-window one Scenes.Build added. Returns the book's window manager.
		static cuiWindowManagerMulti_Unity3DOrtho Book(cuiWindowManager_Unity single, CastleSetup sable)
		{
			GameObject gui = single.gameObject;
			Object.DestroyImmediate(single);
			cuiWindowManagerMulti_Unity3DOrtho mgr = gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			Host.Step();
			BookController book = new GameObject("Book").AddComponent<BookController>();
			book.mgr = mgr;
			book.sable = sable;
			return mgr;
		}

		// The book with UnitTestWriter: Record / Pause / End buttons at the left; End writes the input of the session to
		// <dataPath>/../UnitTest/<timestamp>/<name>.xml.
		public static cuiWindowManager_Unity Recorder(cuiWindowManager_Unity single, CastleSetup sable)
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = Book(single, sable);
			new GameObject("UnitTestWriter").AddComponent<UnitTestWriter>().WindowManager = mgr;
			return mgr;
		}

		// The book with UnitTestPlayer: Run: lists the recordings under <dataPath>/../UnitTest/, a click on one replays it.
		public static cuiWindowManager_Unity Player(cuiWindowManager_Unity single, CastleSetup sable)
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = Book(single, sable);
			new GameObject("UnitTestPlayer").AddComponent<UnitTestPlayer>().mgr = mgr;
			return mgr;
		}

		// unit_Simple runs its tests at Start; unit_Discrete runs the next one at each click on its Next Test button.
		public static void Units()
		{
			new GameObject("unit_Simple").AddComponent<unit_Simple>();
			new GameObject("unit_Discrete").AddComponent<unit_Discrete>();
		}
	}
}
