using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Boot;
using Castle;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// The e-book as the boot starts it: the book scene (window manager, CastleSetup, BookController) with its
	// data from the Resources folders, signing in at the Sable stand-in, driven by the boot's script commands.
	[Collection("Host")]
	public class BookTests : IDisposable
	{
		SableServerFixture sable;
		string dir;
		cuiWindowManager_Unity mgr;

		/// <summary>
		/// xUnit makes a new instance per test, so this runs before each test and Dispose after it;
		/// tests in the "Host" collection never run at the same time.
		/// </summary>
		public BookTests(SableServerFixture sable)
		{
			this.sable = sable;
			// Host keeps static state, so it is reset before the data paths are set and the scene
			// is built.
			Host.Reset();
			Host.SetScreenSize(1024, 768);
			// "N" gives the GUID as 32 digits without hyphens; each test gets its own folder under
			// the temp path.
			dir = Path.Combine(Path.GetTempPath(), "BookTests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Directory.CreateDirectory(Host.PersistentDataPath);
			// The connection type and the fixture server's port, written into the data folder
			// before the scene is built.
			File.WriteAllText(Path.Combine(dir, "server.conf"), ServerConf("SABLEv2", sable.Port));
			mgr = Scenes.Build("book");
		}

		public void Dispose()
		{
			// The is-test also covers a missing connection; only a SableAPI_v2 connection is
			// closed here.
			if (CastleSetup.inst != null && CastleSetup.inst.castleConnection is cmWebConnection_SableAPI_v2)
				((cmWebConnection_SableAPI_v2)CastleSetup.inst.castleConnection).close();
			Host.Reset();
			OpenPool();
			// A folder that cannot be deleted is left behind rather than failing the test.
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		bool Shown(string window)
		{
			// Only this window's own Show is checked, not its parents', unlike
			// CaseSceneTests.Shown.
			cuiWindow w = mgr.getTopWindow().getWindowByName(window);
			return w != null && w.Show;
		}

		// Runs the commands as the boot does and returns what each dump printed; a wait ("frames") lasts until the
		// sign-in reply has come (the login view has gone or shows a message), for at most 10 s.
		List<string> Run(IEnumerable<string> lines)
		{
			List<string> dumps = new List<string>();
			foreach (string line in lines)
			{
				StringWriter output = new StringWriter();
				bool goOn = Program.Run(mgr, line, output);
				// Only lines that read exactly "dump" after trimming are kept, so d[i] is the i-th
				// dump of the script, not its i-th line.
				if (line.Trim() == "dump")
					dumps.Add(output.ToString());
				if (line.StartsWith("frames"))
				{
					DateTime until = DateTime.Now.AddSeconds(10);
					// Waits only while the login view shows a message containing "Attempting";
					// with no message shown yet, the wait ends at once.
					while (Shown("SimpleLoginView") && Shown("LocalAccountMessage") && ((cuiTextControl)mgr.getTopWindow().getWindowByName("LocalAccountMessage")).Value.Contains("Attempting") && DateTime.Now < until)
					{
						Host.Step();
						// The pause gives the sign-in reply time to come in between steps.
						Thread.Sleep(5);
					}
				}
				// Program.Run returned false: the lines after this one are not run; a dump on this
				// line is already kept.
				if (!goOn)
					break;
			}
			return dumps;
		}

		[Fact]
		public void TheExampleScriptSignsInTurnsPagesFollowsALinkGoesToTheContentsAndBackAndQuits()
		{
			List<string> d = Run(File.ReadAllLines(Path.Combine(RepositoryFolder(), "boot", "book.script")));

			Assert.True(d.Count == 10, string.Join("\n", d));
			Assert.Contains("'SimpleLoginView'", d[0]);
			Assert.False(d[0].Contains("'TOC_ProgressBarView'"), d[0]);
			// signed in as demo/demo: the table of contents, first chapter unfolded
			Assert.DoesNotContain("'SimpleLoginView'", d[1]);
			Assert.Contains("'TOC_ProgressBarView'", d[1]);
			Assert.Contains("\"The cell\"", d[1]);
			// the second chapter: its first page as preview and its entries
			Assert.Contains("'PageTitle' 305,71 700x20 \"Tonicity\"", d[2]);
			Assert.Contains("\"Further reading\"", d[2]);
			// a page entry opens the page view; Next and the right-arrow key turn the pages
			Assert.Contains("'SimpleBookView'", d[3]);
			Assert.DoesNotContain("'TOC_ProgressBarView'", d[3]);
			Assert.Contains("\"The cell\"", d[3]);
			Assert.Contains("'PageNumber' 482,680 60x20 \"1\"", d[3]);
			Assert.Contains("\"The membrane\"", d[4]);
			Assert.Contains("'PageBackgroundWindow' 0,0 1024x768 colour 0xe8f4ff", d[4]);
			Assert.Contains("\"2\"", d[4]);
			Assert.Contains("\"Osmosis\"", d[5]);
			Assert.Contains("'PageBackgroundWindow' 0,0 1024x768 colour 0xfff9eb", d[5]);
			Assert.Contains("\"3\"", d[5]);
			// the page:// link jumps into the second chapter
			Assert.Contains("'PageTitle' 180,60 700x20 \"Tonicity\"", d[6]);
			Assert.Contains("'PageNumber' 482,680 60x20 \"4\"", d[6]);
			// Contents: the table of contents at the current chapter with a Back button; a click on another entry only
			// selects it (the release of the entry selected before opens nothing); Back: the page again
			Assert.Contains("'TOC_ProgressBarView'", d[7]);
			Assert.Contains("'SolutionsSectionRadioGroup'", d[7]);
			Assert.Contains("'Back'", d[7]);
			Assert.DoesNotContain("'SimpleBookView'", d[7]);
			Assert.DoesNotContain("'SimpleBookView'", d[8]);
			Assert.Contains("'SimpleBookView'", d[9]);
			Assert.Contains("\"Tonicity\"", d[9]);
			Assert.Contains("'TOC'", d[9]);
			// Quit: windows destroyed, the application quits
			Assert.True(Host.QuitRequested);
			Assert.Empty(mgr.getTopWindow().SubWindows);
		}

		[Fact]
		public void AWrongPasswordKeepsTheLoginViewWithTheHandlersMessage()
		{
			// Types demo and a wrong password, presses Return, waits for the reply, dumps, then
			// clicks at 964,22, after which QuitRequested must hold.
			List<string> d = Run(new string[] { "click 577 260", "type demo", "click 577 310", "type not-the-password", "key Return", "frames 30", "dump", "click 964 22" });

			Assert.Contains("'SimpleLoginView'", d[0]);
			Assert.Contains("Invalid Username/Password Combination.", d[0]);
			Assert.False(d[0].Contains("'TOC_ProgressBarView'"), d[0]);
			Assert.DoesNotContain("'SimpleBookView'", d[0]);
			Assert.True(Host.QuitRequested);
		}
	}
}
