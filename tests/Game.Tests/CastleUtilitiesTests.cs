using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle;
using Castle.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Castle utilities of the first commit through their own classes: the session log, the coroutine manager,
	// the sound manager and the rich-text DOM.
	[Collection("Host")]
	public class CastleUtilitiesTests : IDisposable
	{
		// Lets the tests start from a fresh SessionLogManager singleton.
		class FreshSessionLogManager : SessionLogManager
		{
			public static void Forget()
			{
				mgr = null;
			}
		}

		string dir;

		public CastleUtilitiesTests()
		{
			Host.Reset();
			FreshSessionLogManager.Forget();
			dir = Path.Combine(Path.GetTempPath(), "t13_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Directory.CreateDirectory(Host.PersistentDataPath);
		}

		public void Dispose()
		{
			Host.Reset();
			FreshSessionLogManager.Forget();
			SessionLogManager.SessionID = "None";
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		[Fact]
		public void SessionLogSavesAndLoadsTheSessionData()
		{
			string saves = Path.Combine(dir, "saves");
			SessionLogManager.get().DefaultSavePath = saves;
			SessionLogManager.SessionID = "session-42";

			SessionLogManager.SaveSession();
			Assert.True(File.Exists(SessionLogManager.get().DefaultSessionSavePath));

			SessionLogManager.SessionID = "changed";
			SessionLogManager.LoadSession();
			Assert.Equal("session-42", SessionLogManager.SessionID);
		}

		static IEnumerator Steps(List<string> got)
		{
			got.Add("start");
			yield return null;
			got.Add("next frame");
			yield return new WaitForSeconds(0.5f);
			got.Add("after wait");
		}

		[Fact]
		public void CoroutineManagerStepsAProcessAcrossFramesAndWaitsForSeconds()
		{
			List<string> got = new List<string>();
			CoroutineManager.get().startCoroutine((sender, param) => Steps(got));

			Assert.Equal(new[] { "start" }, got);
			Host.Step();
			Assert.Equal(new[] { "start", "next frame" }, got);
			Host.RunFrames(20);	// 1/3 s: still waiting
			Assert.Equal(2, got.Count);
			Host.RunFrames(20);	// 2/3 s: the wait is over
			Assert.Equal(new[] { "start", "next frame", "after wait" }, got);
		}

		[Fact]
		public void SoundPlaysOnItsSourceAndMutingItsTypeMutesIt()
		{
			casSoundManager_Unity mgr = (casSoundManager_Unity)casSoundManager_Unity.getSoundManager();
			string type = "T13_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Directory.CreateDirectory(Path.Combine(dir, "Resources", "T13Sounds"));
			File.WriteAllBytes(Path.Combine(dir, "Resources", "T13Sounds", "tick.wav"), new byte[0]);
			Host.ResourceRoots.Add(dir);
			casSound sound = casSound.makeSound(mgr, "T13.Sound." + type, "T13Sounds/tick", type);
			sound.Loop = true;	// as BackgroundMusicController does
			try
			{
				sound.play();
				Host.Step();

				Assert.NotNull(sound.Clip);
				Assert.NotNull(sound.Source);
				AudioSource onObject = sound.Source.gameObject.GetComponents<AudioSource>().Single(s => s == sound.Source);
				Assert.Equal("Castle.SoundManager", onObject.gameObject.name);
				Assert.True(onObject.isPlaying);
				Assert.Equal(casSound.SoundState.Play, sound.State);
				Assert.False(onObject.mute);

				mgr.muteType(type, true);
				Assert.True(onObject.mute);
				Assert.True(mgr.getTypeMute(type));
			}
			finally
			{
				sound.Dispose();
				Host.ResourceRoots.Remove(dir);
			}
		}

		[Fact]
		public void TextDOMSplitsRichTextIntoStyledPieces()
		{
			TextDOM dom = new TextDOM("Plain <b>bold <i>both</i></b> <color val=\"#ff0000\">red</color> <size val=\"20\">big</size>", null, null, true);

			List<TextDOM.TextNode> pieces = dom.OrderedList.Where(n => n.text.Trim() != string.Empty).ToList();
			Assert.Equal(new[] { "Plain", "bold", "both", "red", "big" }, pieces.Select(n => n.text.Trim()).ToArray());
			Assert.False(pieces[0].bold);
			Assert.True(pieces[1].bold);
			Assert.False(pieces[1].italic);
			Assert.True(pieces[2].bold && pieces[2].italic);
			Assert.Equal("#ff0000", pieces[3].color);
			Assert.Equal(20f, pieces[4].size);
			Assert.Same(pieces[2], dom.getNodeAtIndex(dom.OrderedList.TakeWhile(n => n != pieces[2]).Sum(n => n.text.Length)));
		}
	}
}
