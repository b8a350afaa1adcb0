using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Castle;
using Castle.Units;
using CyleTia;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// The signed-in `case` scene that the module and widget tests share: built as the boot builds it, against the Sable stand-in.
	public abstract class CaseSceneTests : IDisposable
	{
		protected SableServerFixture sable;
		protected string dir;
		double frameStep;
		/// <summary>
		/// Every case scene's CastleSetup, kept so Dispose can close its connection.
		/// </summary>
		protected List<CastleSetup> setups = new List<CastleSetup>();

		protected CaseSceneTests(SableServerFixture sable, string prefix)
		{
			this.sable = sable;
			Host.Reset();
			// a fresh program: the sound manager, the metric manager and the project read from Resources (plain statics) keep
			// nothing of an earlier test's scene; the level loader and the prefab builder as the boot sets them, no sims of earlier case scenes of this process
			typeof(Castle.Utilities.casSoundManager_Unity).GetField("inst", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(cmManager).GetField("cm", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ProjectController).GetField("resourceProject", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Boot.SimScene.Install();
			Host.PrefabBuilder = Boot.Prefabs.Build;
			// Saved here and put back in Dispose, so a test that changes the frame step does not
			// pass it on.
			frameStep = Host.FrameStep;
			dir = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Directory.CreateDirectory(Host.PersistentDataPath);
			File.WriteAllText(Path.Combine(dir, "server.conf"), ServerConf("SABLEv2", sable.Port));
		}

		public void Dispose()
		{
			foreach (CastleSetup s in setups)
			{
				if (s.castleConnection is cmWebConnection_SableAPI_v2)
					((cmWebConnection_SableAPI_v2)s.castleConnection).close();
			}
			Host.Reset();
			// The sims live in statics; cleared so the next test's case scene starts with none.
			CyleTia.Sim.SimManager.Sims.Clear();
			CyleTia.Sim.SimController.inst.Clear();
			OpenPool();
			// Static handler fields: handlers left from this scene would otherwise still be called
			// in the next test. GetField gives null for a renamed field, and SetValue then throws.
			typeof(cuiButton).GetField("onButtonAction", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			typeof(cuiTextControl).GetField("onAllAnchorPick", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			Host.FrameStep = frameStep;
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		// The `case` scene as CaseTests builds it, signed in with one course section and the Standard track: the case is open.
		protected CyviNia OpenCase(string user)
		{
			// All three objects and their links are set up before the first Host.Step runs them.
			GameObject gui = new GameObject("Castle.Instance");
			cuiWindowManagerMulti_Unity3DOrtho mgr = gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			GameObject castle = new GameObject("CastleSetup");
			CastleSetup setup = castle.AddComponent<CastleSetup>();
			GameObject app = new GameObject("CyviNia");
			CyviNia cyvinia = app.AddComponent<CyviNia>();
			cyvinia.mgr = mgr;
			cyvinia.sable = setup;
			cyvinia.RunType = CyleTia.Module.PlayerType.CaseModule;
			cyvinia.runAuth = true;
			cyvinia.runAsBuild = true;
			Host.Step();
			setups.Add(setup);
			// Thirty frames for the scene to start, then up to 15 s more for the login view, whose
			// SubmitButton marks that it is up.
			Host.RunFrames(30);
			Assert.True(StepUntil(() => Shown("SubmitButton") != null), "no login view\n" + Log());
			TypeInto(Shown("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0], user);
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], user);
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			// The track selection appearing marks a finished sign-in.
			Assert.True(StepUntil(() => Shown("TrackSelectionView") != null), "no track selection\n" + Tree(Top()) + Log());
			ClickShown("StandardButton");
			ClickShown("SubmitButton");
			Assert.True(StepUntil(() => Shown("SimpleCaseStudyView") != null && Shown("CaseIntro") != null), "the case did not open\n" + Tree(Top()) + Log());
			// metrics given before the server numbers the attempt wait in the saved packets: answer once it has
			Assert.True(StepUntil(() => Log().Contains("handleRequestAssignmentID SUCCESS")), "no assignment attempt\n" + Log());
			return cyvinia;
		}

		// Opens a page through the progress bar: its section (unless null), then its entry button.
		protected static void OpenPage(string section, string entry, string page)
		{
			if (section != null)
				ClickShown(section);
			ClickShown(entry);
			Assert.True(StepUntil(() => Shown(page) != null), page + " did not open\n" + Tree(Top()) + Log());
		}

		protected static bool StepUntil(Func<bool> done)
		{
			// A wall-clock limit of 15 s; done() is asked once more at the end, so a condition met
			// at the deadline still counts.
			DateTime until = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < until)
			{
				Host.Step();
				// The pause gives replies from the server time to arrive between frames.
				Thread.Sleep(5);
			}
			return done();
		}

		protected static cuiWindow Top()
		{
			cuiWindowManager_Unity mgr = cuiWindowManager_Unity.get();
			Assert.True(mgr != null && mgr.getTopWindow() != null, "no window manager\n" + string.Join("\n", Host.GetLogLines()));
			return mgr.getTopWindow();
		}

		protected static cuiWindow Shown(string name)
		{
			// First match in depth-first order; a window under a hidden parent is never found.
			return Visible(Top()).FirstOrDefault(w => w.Name == name);
		}

		protected static IEnumerable<cuiWindow> Visible(cuiWindow w)
		{
			if (!w.Show)
				yield break;
			yield return w;
			// The children are copied, so a change to SubWindows while this lazy walk is suspended
			// does not break it.
			foreach (cuiWindow c in w.SubWindows.ToArray())
				foreach (cuiWindow v in Visible(c))
					yield return v;
		}

		protected static void Click(cuiWindow w)
		{
			// Centre of the window: screen position 100,40 and size 60,20 give 130,50.
			Vector2i c = w.getScreenPos() + w.Size / 2f;
			Host.Click(c.x, c.y);
			Host.RunFrames(2);
		}

		protected static void ClickShown(string name)
		{
			cuiWindow w = null;
			// The lambda keeps the last window found, so the click goes to the one StepUntil saw.
			Assert.True(StepUntil(() => (w = Shown(name)) != null), name + " is not shown\n" + Tree(Top()));
			Click(w);
		}

		// press on the window, move in steps to the centre of the target, release there
		protected static void DragTo(string name, string target)
		{
			cuiWindow w = Shown(name), to = Shown(target);
			Vector2i from = w.getScreenPos() + w.Size / 2f, end = to.getScreenPos() + to.Size / 2f;
			Host.MouseDown(from.x, from.y);
			Host.RunFrames(1);
			// Four moves; multiplying before dividing by 4 keeps the steps even: from x 100 to 180
			// gives 120, 140, 160, 180, ending on the target.
			for (int i = 1; i <= 4; i++)
			{
				Host.MouseMove(from.x + (end.x - from.x) * i / 4, from.y + (end.y - from.y) * i / 4);
				Host.Step();
			}
			Host.MouseUp(end.x, end.y);
			Host.RunFrames(2);
		}

		protected static void TypeInto(cuiWindow field, string text)
		{
			Click(field);
			Click(field);
			Host.TypeText(text);
			Host.RunFrames(2);
		}

		protected static string Text(cuiWindow w)
		{
			// Null for a window that holds no text.
			return w is cuiTextControl ? ((cuiTextControl)w).Value : null;
		}

		protected static string Tree(cuiWindow w)
		{
			StringBuilder sb = new StringBuilder();
			Tree(w, "", sb);
			return sb.ToString();
		}

		protected static void Tree(cuiWindow w, string indent, StringBuilder sb)
		{
			// A hidden window and everything under it are left out of the dump.
			if (!w.Show)
				return;
			sb.Append(indent + w.GetType().Name + " " + w.Name + " " + w.ScreenPos + " " + w.Size);
			if (w is cuiTextControl)
				sb.Append(" '" + ((cuiTextControl)w).Value + "'");
			sb.Append("\n");
			foreach (cuiWindow c in w.SubWindows)
				Tree(c, indent + "  ", sb);
		}

		protected static string Log()
		{
			return string.Join("\n", Host.GetLogLines());
		}
	}
}
