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
	// The login scene as the boot builds it (CastleSetup, SableAuthStartup with AuthenticateUser_GUI), signing
	// in at the Sable stand-in with the connection that server.conf names, typed into as a user does with the boot's commands.
	[Collection("Host")]
	public class LoginTests : IDisposable
	{
		SableServerFixture sable;
		string dir;

		public LoginTests(SableServerFixture sable)
		{
			this.sable = sable;
			// Each test instance gets its own directory, so the server.conf written there belongs
			// to this test alone.
			dir = Path.Combine(Path.GetTempPath(), "LoginTests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			EndScene();
			// Cleanup is best-effort. A directory that can't be deleted must not fail the test.
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		void EndScene()
		{
			// The Sable v2 connection is closed before the host is reset, so a sign-in's
			// connection does not outlive its scene.
			if (CastleSetup.inst != null && CastleSetup.inst.castleConnection is cmWebConnection_SableAPI_v2)
				((cmWebConnection_SableAPI_v2)CastleSetup.inst.castleConnection).close();
			Host.Reset();
		}

		// A fresh login scene: types the user and the password into their fields, submits, and returns what the login
		// screen shows once the reply has come (for at most 10 s).
		string SignIn(string server, string proxy, string password, string submit)
		{
			// Every sign-in starts from a fresh scene, so the sign-ins in one test share no login
			// state.
			EndScene();
			// Both data paths point at the test directory, so the scene reads the server.conf
			// written below.
			Host.DataPath = dir;
			Host.PersistentDataPath = dir;
			// The template names no proxy ("none"). With "none" the Replace leaves it unchanged,
			// and with "" it leaves an empty ProxyURL.
			File.WriteAllText(Path.Combine(dir, "server.conf"), ServerConf(server, sable.Port).Replace("<ProxyURL>none<", "<ProxyURL>" + proxy + "<"));
			cuiWindowManager_Unity mgr = Scenes.Build("login");
			// The two clicks hit the user and password fields, so they depend on where the login
			// layout puts them.
			foreach (string line in new string[] { "click 600 328", "type demo", "click 600 456", "type " + password, submit })
				Program.Run(mgr, line, TextWriter.Null);
			cuiTextControl shown = (cuiTextControl)mgr.getTopWindow().getWindowByName("Authentication.ErrorLabel");
			DateTime until = DateTime.Now.AddSeconds(10);
			// The label reads "Connecting…" until the reply arrives. After 10 s the loop gives up
			// and returns whatever is shown.
			while (shown.Value.StartsWith("Connecting") && DateTime.Now < until)
			{
				Host.Step();
				Thread.Sleep(5);
			}
			return shown.Value;
		}

		[Fact]
		public void ReturnOrTheLoginButtonSignsInAtTheFirstTryAndAWrongPasswordIsRefused()
		{
			Assert.Equal("Connected!", SignIn("SABLEv2", "none", "demo", "key Return"));
			// The same sign-in again, this time with a click on the login button instead of
			// Return.
			Assert.Equal("Connected!", SignIn("SABLEv2", "none", "demo", "click 512 612"));
			Assert.Equal("Error: Your login name and password do not match.", SignIn("SABLEv2", "none", "not-the-password", "key Return"));
		}

		// The research connection reports the status of the connection it wraps (an empty ProxyURL: no proxy).
		[Fact]
		public void TheResearchConnectionShowsTheRefusalAndTheSignIn()
		{
			Assert.Equal("Error: Your login name and password do not match.", SignIn("RESEARCH", "", "not-the-password", "key Return"));
			Assert.Equal("Connected!", SignIn("RESEARCH", "", "demo", "key Return"));
		}
	}
}
