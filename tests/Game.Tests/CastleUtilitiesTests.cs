/*
 * Checks that the session log manager saves and loads its session data, and that the rich-text DOM
 * splits tagged text into styled pieces. Each test starts from a reset Host and an emptied
 * SessionLogManager singleton. The constructor points Host's data paths at a fresh temporary
 * directory so saved files land there. Dispose resets Host, clears the singleton again, sets
 * SessionID back to "None" and deletes that directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle;
using Castle.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Castle utilities of the first commit through their own classes: the session log and the rich-text DOM.
	[Collection("Host")]
	public class CastleUtilitiesTests : IDisposable
	{
		// Lets the tests start from a fresh SessionLogManager singleton.
		class FreshSessionLogManager : SessionLogManager
		{
			/// <summary>
			/// Clears the static mgr field through a subclass, so a singleton left by an earlier
			/// test, with its paths and IDs, is dropped.
			/// </summary>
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
			// The GUID in the name gives each test instance its own directory, apart from
			// leftovers of earlier runs.
			dir = Path.Combine(Path.GetTempPath(), "CastleUtilitiesTests_" + Guid.NewGuid().ToString("N"));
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
			// Deletion errors are swallowed so cleanup can't fail a test that already passed.
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		[Fact]
		public void SessionLogSavesAndLoadsTheSessionData()
		{
			string saves = Path.Combine(dir, "saves");
			// DefaultSavePath is set before SaveSession, so the session file lands under the
			// temporary directory.
			SessionLogManager.get().DefaultSavePath = saves;
			SessionLogManager.SessionID = "session-42";

			SessionLogManager.SaveSession();
			Assert.True(File.Exists(SessionLogManager.get().DefaultSessionSavePath));

			// SessionID is changed before LoadSession, so the later assertion proves the value was
			// read back from the file.
			SessionLogManager.SessionID = "changed";
			SessionLogManager.LoadSession();
			Assert.Equal("session-42", SessionLogManager.SessionID);
		}

		[Fact]
		public void TextDOMSplitsRichTextIntoStyledPieces()
		{
			TextDOM dom = new TextDOM("Plain <b>bold <i>both</i></b> <color val=\"#ff0000\">red</color> <size val=\"20\">big</size>", null, null, true);

			// Nodes that are only whitespace between tags are dropped, and text is trimmed because
			// nodes can keep surrounding spaces.
			List<TextDOM.TextNode> pieces = dom.OrderedList.Where(n => n.text.Trim() != string.Empty).ToList();
			Assert.Equal(new[] { "Plain", "bold", "both", "red", "big" }, pieces.Select(n => n.text.Trim()).ToArray());
			Assert.False(pieces[0].bold);
			Assert.True(pieces[1].bold);
			Assert.False(pieces[1].italic);
			Assert.True(pieces[2].bold && pieces[2].italic);
			Assert.Equal("#ff0000", pieces[3].color);
			Assert.Equal(20f, pieces[4].size);
			// The character offset of "both" is the summed text length of every node before it,
			// and getNodeAtIndex at that offset must return that very node object.
			Assert.Same(pieces[2], dom.getNodeAtIndex(dom.OrderedList.TakeWhile(n => n != pieces[2]).Sum(n => n.text.Length)));
		}
	}
}
