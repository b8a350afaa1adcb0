using System;
using System.IO;
using System.Threading;
using Boot;
using Castle;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// The tool scenes of the boot (and unit_Simple/unit_Discrete): the input recorder and its player on
	// the book, the MonoBehaviour utilities and the unit-test behaviours, each scene built as the boot builds it.
	[Collection("Host")]
	public class ToolsTests : IDisposable
	{
		string data;
		string dir;

		public ToolsTests()
		{
			Host.Reset();
			Host.SetScreenSize(1024, 768);
			// Kept so Dispose can put the shared Host's data path back.
			data = Host.DataPath;
			dir = Path.Combine(Path.GetTempPath(), "ToolsTests_" + Guid.NewGuid().ToString("N"));
			Host.DataPath = Path.Combine(dir, "Assets");
			Directory.CreateDirectory(Host.DataPath);
			// the login view's "Forgot your password?" opens this address; no server is asked before a sign-in
			File.WriteAllText(Path.Combine(Host.DataPath, "server.conf"), ServerConf("SABLEv2", 9));
		}

		public void Dispose()
		{
			Host.Reset();
			Host.DataPath = data;
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		static bool Logged(string text)
		{
			foreach (string line in Host.GetLogLines())
			{
				if (line.Contains(text))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Must match the port 9 and the /users/sign_in path that ServerConf writes above.
		/// </summary>
		const string ForgotPassword = "OpenURL: http://127.0.0.1:9/users/sign_in";

		[Fact]
		public void AClickRecordedByUnitTestWriterIsReplayedByUnitTestPlayer()
		{
			// recorder: Record, a click on the login view's "Forgot your password?", End
			Scenes.Build("recorder");
			Host.Click(25, 60);
			Host.Click(512, 509);
			Assert.True(Logged(ForgotPassword));
			Host.Click(25, 110);
			// The recording is read only after End, with the click to End at (25, 110) last.
			string[] files = Directory.GetFiles(Path.Combine(dir, "UnitTest"), "*.xml", SearchOption.AllDirectories);
			Assert.Single(files);
			Assert.Contains("<cuiMouseEvent>", File.ReadAllText(files[0]));

			// player, in a new session: Run: lists the recording, a click on it replays it through the window manager
			Host.Reset();
			Host.SetScreenSize(1024, 768);
			cuiWindowManager_Unity mgr = Scenes.Build("player");
			cuiInputCollector original = mgr.InputCollector;
			// Nothing logged yet in the new session, so the later line can only come from the
			// replay.
			Assert.False(Logged(ForgotPassword));
			Host.Click(25, 60);
			Host.Click(512, 62);
			// While it replays, the manager reads from the recorded stream. It returns to the
			// original collector at the end.
			Assert.IsType<cuiInputCollector_InputStream>(mgr.InputCollector);
			// Wait on the wall clock for up to 10 s; the 1 ms sleeps let real time pass between
			// steps.
			DateTime until = DateTime.Now.AddSeconds(10);
			while (mgr.InputCollector != original && DateTime.Now < until)
			{
				Host.Step();
				Thread.Sleep(1);
			}
			Assert.True(Logged(ForgotPassword));
			Assert.Same(original, mgr.InputCollector);
		}

		[Fact]
		public void AnimatedTextureShowsTheFramesOfItsSheetInTurn()
		{
			Scenes.Build("tools");
			Material sheet = GameObject.Find("AnimatedSprite").GetComponent<Renderer>().sharedMaterial;
			Host.RunFrames(20);	// 20 frames a second: the 7th frame of the 4 x 4 sheet, its 2nd row
			Assert.Equal(new Vector2(0.75f, 0.5f), sheet.GetTextureOffset("_MainTex"));
			Assert.Contains("AnimatedSprite offset 0.75,0.5 (frame 7)", Scenes.Dump(cuiWindowManager_Unity.get()));
		}

		[Fact]
		public void TransformCopierMakesTheFollowerCopyTheLeader()
		{
			Scenes.Build("tools");
			Transform follower = GameObject.Find("Follower").transform;
			Host.PressKey(KeyCode.RightArrow);	// the scene's keys move the leader
			Host.PressKey(KeyCode.UpArrow);
			Assert.Equal(new Vector3(1, 1, 0), GameObject.Find("Leader").transform.position);
			Assert.Equal(new Vector3(1, 1, 0), follower.position);
		}

		[Fact]
		public void ColorAnimationChannelPutsTheAnimatedColourOnTheMaterial()
		{
			Scenes.Build("tools");
			GameObject mesh = GameObject.Find("ColouredMesh");
			ColorAnimationChannel channel = mesh.GetComponent<ColorAnimationChannel>();
			Assert.Same(mesh.GetComponent<MeshRenderer>().material, channel.material);
			Host.RunFrames(25);	// half a second into the scene's colour clip: halfway from red to blue
			Color halfway = channel.material.color;	// the channel's colour of the frame before
			Assert.InRange(halfway.b, 0.45f, 0.55f);
			// A straight blend from red to blue keeps red plus blue at 1, checked to 3 decimal
			// places.
			Assert.Equal(1f, halfway.r + halfway.b, 3);
		}

		[Fact]
		public void UnitSimpleRunsAtStartAndUnitDiscretesNextTestButtonRunsTheNextTest()
		{
			Scenes.Build("units");
			Assert.True(Logged("Unit Test: unit_Simple (unit_Simple) begin run."));
			unit_Discrete discrete = GameObject.Find("unit_Discrete").GetComponent<unit_Discrete>();
			int first = 0, second = 0;
			// Added after the scene has started; three frames with no click run neither.
			discrete.testList.Add(delegate { first++; });
			discrete.testList.Add(delegate { second++; });
			Host.RunFrames(3);
			Assert.Equal(0, first);
			// Each click plus one step runs the first test in the list and removes it.
			Host.Click(50, 50);
			Host.Step();
			Assert.Equal(1, first);
			Assert.Equal(0, second);
			Assert.Single(discrete.testList);
			Host.Click(50, 50);
			Host.Step();
			Assert.Equal(1, second);
			Assert.Empty(discrete.testList);
		}
	}
}
