using System.Reflection;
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
		// The sprite plays its sheet at start (4 x 4 cells, 16 frames at 20 a second: the Inspector's defaults); Clips plays
		// the leader's keys and the two animation clips of the scene.
		public static void Tools()
		{
			GameObject sprite = new GameObject("AnimatedSprite");
			sprite.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			sprite.AddComponent<AnimatedTexture>().autoPlay = true;

			GameObject animated = new GameObject("Animated");
			animated.AddComponent<Animation>();
			AnimatorEventRelay relay = animated.AddComponent<AnimatorEventRelay>();

			GameObject leader = new GameObject("Leader");
			GameObject follower = new GameObject("Follower");
			follower.AddComponent<TransformCopier>().copyAfterDelay(leader.transform);

			GameObject coloured = new GameObject("ColouredMesh");
			coloured.AddComponent<MeshFilter>();
			coloured.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			ColorAnimationChannel channel = coloured.AddComponent<ColorAnimationChannel>();

			Clips clips = new GameObject("Clips").AddComponent<Clips>();
			clips.leader = leader.transform;
			clips.channel = channel;
			clips.relay = relay;

			HUD_Tester hud = new GameObject("HUD").AddComponent<HUD_Tester>();
			ScreenshotButton shot = new GameObject("Screenshot").AddComponent<ScreenshotButton>();
			shot.AlwaysShowButton = false;
			shot.DisableBeforeScreenShot = new MonoBehaviour[] { hud };
		}

		// What the tools show: the sprite's texture offset (and frame), the leader and its follower, the mesh's colour, the
		// animation events the relay passed on. Empty in the other scenes.
		public static string Dump()
		{
			GameObject sprite = GameObject.Find("AnimatedSprite");
			if (sprite == null)
				return "";
			Vector2 offset = sprite.GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex");
			return "AnimatedSprite offset " + offset.x + "," + offset.y + " (frame " + sprite.GetComponent<AnimatedTexture>().myIndex + ")\n"
				+ "Leader " + GameObject.Find("Leader").transform.position + ", Follower " + GameObject.Find("Follower").transform.position + "\n"
				+ "ColouredMesh " + GameObject.Find("ColouredMesh").GetComponent<Renderer>().material.color + "\n"
				+ "Animated: its AnimatorEventRelay passed on " + GameObject.Find("Clips").GetComponent<Clips>().passedOn + " animation events\n";
		}

		// The host's part and what the stand-in's Animation cannot play (it has no curves nor events): the arrow keys move the
		// leader a unit; the coloured mesh's 2 s clip animates its colour channel from red to blue and back; the animated
		// object's 1 s clip calls RelayAnimationEvent at its end, and the relay passes it on to the count the dump shows.
		class Clips : MonoBehaviour
		{
			public Transform leader;
			public ColorAnimationChannel channel;
			public AnimatorEventRelay relay;
			public int passedOn;
			int loops;

			void Start()
			{
				relay.OnAnimationEvent += delegate { passedOn++; };
			}

			void Update()
			{
				leader.position += new Vector3((Input.GetKeyDown(KeyCode.RightArrow) ? 1 : 0) - (Input.GetKeyDown(KeyCode.LeftArrow) ? 1 : 0),
					(Input.GetKeyDown(KeyCode.UpArrow) ? 1 : 0) - (Input.GetKeyDown(KeyCode.DownArrow) ? 1 : 0), 0);
				Color colour = Color.Lerp(new Color(1, 0, 0, 1), new Color(0, 0, 1, 1), 1 - Mathf.Abs(Time.time % 2 - 1));
				channel.mainColorVector = new Vector4(colour.r, colour.g, colour.b, colour.a);
				if ((int)Time.time > loops)
				{
					loops = (int)Time.time;
					typeof(AnimatorEventRelay).GetMethod("RelayAnimationEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(relay, null);
				}
			}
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
