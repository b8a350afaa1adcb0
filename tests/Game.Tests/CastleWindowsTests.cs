/*
 * Drives the Castle window manager through TestScene's StartManager and Load helpers and Host's
 * simulated frames, clicks, typing and key presses, then checks the resulting windows. Most tests
 * load the Layouts/WindowsForm resource and find windows by name, so they depend on that layout's
 * names, positions and nesting. Each input is followed by Host.Step or RunFrames so the manager
 * gets a frame to handle it. Tree renders a window hierarchy as text, so two trees can be compared
 * by string equality.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Castle;
using Castle.Units;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// Castle windows: the window manager in the stand-in's frame loop, layouts from Resources, input, text, writer, stylers.
	[Collection("Host")]
	public class CastleWindowsTests
	{
		// type, name, position, size and text of a window and its children, one line each
		static string Tree(cuiWindow w)
		{
			// Walks depth-first, each parent before its children, and adds two spaces of indent
			// per level.
			StringBuilder sb = new StringBuilder();
			Tree(w, "", sb);
			return sb.ToString();
		}

		static void Tree(cuiWindow w, string indent, StringBuilder sb)
		{
			sb.Append(indent + w.GetType().Name + " " + w.Name + " " + w.ScreenPos + " " + w.Size);
			// Text controls also print their Value in quotes, so the string captures content as
			// well as type, name and geometry.
			if (w is cuiTextControl)
				sb.Append(" '" + ((cuiTextControl)w).Value + "'");
			sb.Append("\n");
			foreach (cuiWindow c in w.SubWindows)
				Tree(c, indent + "  ", sb);
		}

		[Fact]
		public void WindowManagerStartsWithTopWindowAndCameraAndRunsUpdateOnceOnce()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			// After three frames, OnUpdate should have fired on every frame and OnUpdateOnce just
			// once.
			int updates = 0, once = 0;
			mgr.OnUpdate += () => updates++;
			mgr.OnUpdateOnce += () => once++;
			Host.RunFrames(3);

			Assert.IsType<cuiWindow_Unity3D>(mgr.getTopWindow());
			Assert.Equal(new Vector2i(1024, 768), mgr.getTopWindow().Size);
			Assert.Single(mgr.CastleCameras);
			Assert.Equal(3, updates);
			Assert.Equal(1, once);
		}

		[Fact]
		public void LayoutFromResourcesBuildsTheWindowTreeWithAnIncludeReplacedAndAdded()
		{
			cuiWindow root = Load(StartManager(), "Layouts/WindowsForm");

			Assert.IsType<cuiButton_Unity3D>(root.getWindowByName("Ok"));
			Assert.IsType<cuiRadioButton_Unity3D>(root.getWindowByName("B"));
			Assert.Equal(new Vector2i(500, 150), root.getWindowByName("B").ScreenPos);
			// The layout's include yields a window named Included. Its first child is a caption
			// whose text was replaced and which has an added Extra panel under it, and the index
			// lookups below follow that nesting.
			cuiWindow included = root.getWindowByName("Included");
			Assert.Equal(new Vector2i(10, 500), included.ScreenPos);
			cuiTextControl caption = (cuiTextControl)included.SubWindows[0];
			Assert.Equal("replaced", caption.Value);
			cuiWindow extra = caption.SubWindows[0];
			Assert.Equal("Extra", extra.Name);
			Assert.Equal("panel", ((cuiTextControl)extra.SubWindows[0]).Value);
		}

		[Fact]
		public void ClickOnALayoutButtonFiresItsDelegatesAndTheRadioGroupSelectsOne()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			cuiWindow root = Load(mgr, "Layouts/WindowsForm");
			cuiButton ok = (cuiButton)root.getWindowByName("Ok");
			int clicks = 0;
			string action = null;
			ok.onClickDelegate += (cuiButton b) => clicks++;
			// onButtonAction is a static event, so the handler is removed in finally to keep it
			// from firing during later tests.
			Defines.OnButtonActionEvent onAction = (cuiButton b, string m) => action = m;
			cuiButton.onButtonAction += onAction;
			try
			{
				// Centre gives a point inside the button in the coordinates Host.Click takes.
				Host.Click(Centre(ok).x, Centre(ok).y);
				Host.Step();
			}
			finally
			{
				cuiButton.onButtonAction -= onAction;
			}
			Assert.Equal(1, clicks);
			Assert.Equal("ok-pressed", action);
			Assert.Equal(ok, mgr.FocusedWindow);

			// Clicking A and then B must leave A Normal and B Depressed and selected, so the group
			// releases the earlier choice.
			cuiRadioButton a = (cuiRadioButton)root.getWindowByName("A"), b2 = (cuiRadioButton)root.getWindowByName("B");
			Host.Click(Centre(a).x, Centre(a).y);
			Host.Step();
			Host.Click(Centre(b2).x, Centre(b2).y);
			Host.Step();
			Assert.Equal(cuiButton.ButtonState.Normal, a.State);
			Assert.Equal(cuiButton.ButtonState.Depressed, b2.State);
			Assert.Equal(b2, ((cuiRadioButtonGroup)root.getWindowByName("Group")).CurrentSelection);
		}

		[Fact]
		public void TypingIntoAFocusedTextFieldChangesItsValueAndFiresOnValueChange()
		{
			cuiWindow root = Load(StartManager(), "Layouts/WindowsForm");
			cuiTextControlDynamic user = (cuiTextControlDynamic)root.getWindowByName("User");
			string changed = null;
			user.onValueChange += (string v) => changed = v;
			Vector2i centre = Centre(user);
			// Two clicks, each followed by its own frame, come before the typing; the test relies
			// on this sequence to put the field into editing.
			Host.Click(centre.x, centre.y);
			Host.Step();
			Host.Click(centre.x, centre.y);
			Host.Step();
			Host.TypeText("alice");
			Host.Step();
			// Return ends the edit, and onValueChange is expected to report the typed text by
			// then.
			Host.PressKey(KeyCode.Return);
			Host.Step();

			Assert.Equal("alice", user.Value);
			Assert.Equal("alice", changed);
		}

		[Fact]
		public void WriterXmlReadBackGivesTheSameTree()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			cuiWindow root = Load(mgr, "Layouts/WindowsForm");
			cuiLayoutWriter_XML writer = new cuiLayoutWriter_XML();
			// write takes a list of top windows, and getValue returns the XML that the reader then
			// parses into a separate tree.
			writer.write(new List<cuiWindow> { root });
			cuiLayoutReader_XML back = new cuiLayoutReader_XML();
			back.loadValue(writer.getValue());
			cuiWindow copy = back.getTopWindow();
			// The copy replaces the original as top window, and three frames run so it is laid out
			// before both trees are rendered and compared.
			mgr.removeTopWindow(root);
			mgr.addTopWindow(copy);
			Host.RunFrames(3);

			Assert.Equal(Tree(root), Tree(copy));
		}

		[Fact]
		public void AnchorStylerCentresAWindowAndTheViewportFlipsUnityInputIntoCastleSpace()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			cuiWindow root = Load(mgr, "Layouts/WindowsForm");

			// 462 and 334 are (1024 − 100) / 2 and (768 − 100) / 2, which is the position of a 100
			// by 100 window centred on a 1024 by 768 screen.
			Assert.Equal(new Vector2i(462, 334), root.getWindowByName("Centered").ScreenPos);
			// Unity input y grows upward and Castle y downward, so 700 maps to 768 − 700 = 68
			// while x stays 100.
			Assert.Equal(new Vector2i(100, 68), mgr.Viewport.transformUnityInputToCastleSpace(new Vector2i(100, 700)));
		}

		[Fact]
		public void HidingAParentHidesItsChildrenAndTheyTakeNoClicks()
		{
			cuiWindow root = Load(StartManager(), "Layouts/WindowsForm");
			cuiWindow group = root.getWindowByName("Group");
			cuiRadioButton a = (cuiRadioButton)root.getWindowByName("A");
			// After the group is hidden and a frame runs, a click where A sits must leave it
			// Normal. A's WindowShow follows its parent, while Show is set only on the group.
			group.Show = false;
			Host.Step();
			Host.Click(Centre(a).x, Centre(a).y);
			Host.Step();
			Assert.False(a.WindowShow);
			Assert.Equal(cuiButton.ButtonState.Normal, a.State);

			group.Show = true;
			Host.Step();
			Assert.True(a.WindowShow);
		}

		[Fact]
		public void OnlyTheTopmostOfTwoOverlappingButtonsGetsTheClick()
		{
			cuiWindow root = Load(StartManager(), "Layouts/WindowsForm");
			// Both buttons cover the same rectangle under root, with Over added after Under; the
			// later one is expected to be on top and to take the click alone.
			cuiButton under = cuiButton.makeButton(null, "", "Under");
			under.Pos = new Vector2i(700, 400);
			under.Size = new Vector2i(100, 40);
			under.Parent = root;
			cuiButton over = cuiButton.makeButton(null, "", "Over");
			over.Pos = new Vector2i(700, 400);
			over.Size = new Vector2i(100, 40);
			over.Parent = root;
			// Two frames let the manager take in the new buttons before the click.
			Host.RunFrames(2);
			int underClicks = 0, overClicks = 0;
			under.onClickDelegate += (cuiButton b) => underClicks++;
			over.onClickDelegate += (cuiButton b) => overClicks++;
			Host.Click(Centre(over).x, Centre(over).y);
			Host.Step();

			Assert.Equal(0, underClicks);
			Assert.Equal(1, overClicks);
		}
	}
}
