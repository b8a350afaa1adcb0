using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Runtime.CompilerServices;
using Boot;
using Castle.Units;
using System.Text;
using System.Threading;
using Castle;
using CyleTia;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// The case-study player: CyviNia in the scene as Unity held it, against the Sable stand-in.
	[Collection("Host")]
	public class CaseTests : CaseSceneTests
	{
		public CaseTests(SableServerFixture sable) : base(sable, "CaseTests_")
		{
		}

		#region scene and helpers

		// The boot's `case` scene (window manager, CastleSetup, CyviNia with its Inspector fields, in Unity's order).
		// Start runs on the first frame; CyviNia counts its start down over 30 frames.
		CyviNia BuildCaseScene()
		{
			Scenes.Build("case");
			setups.Add(GameObject.Find("CastleSetup").GetComponent<CastleSetup>());
			return GameObject.Find("CyviNia").GetComponent<CyviNia>();
		}

		static string Text(string name)
		{
			cuiWindow w = Shown(name);
			return w is cuiTextControl ? ((cuiTextControl)w).Value : null;
		}

		void SignIn(string user, string password)
		{
			Assert.True(StepUntil(() => Shown("SubmitButton") != null), "no login view\n" + Log());
			TypeInto(Shown("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0], user);
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], password);
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
		}

		static string Value(string parent)
		{
			return Shown(parent).getAllSubWindowsByType<cuiTextControlDynamic>()[0].Value;
		}

		static cuiButton.ButtonState State(string name)
		{
			return ((cuiButton)Shown(name)).State;
		}

		JsonElement Received(string what)
		{
			return JsonDocument.Parse(sable.Received()).RootElement.GetProperty(what);
		}

		JsonElement[] ReceivedFor(string what, string user)
		{
			return Received(what).EnumerateArray().Where(e => e.TryGetProperty("username", out JsonElement u) && u.GetString() == user).ToArray();
		}

		// Picks a radio button of a selection view and submits it.
		static void Choose(string view, string button)
		{
			Assert.True(StepUntil(() => Shown(view) != null), view + " is not shown\n" + Tree(Top()));
			ClickShown(button);
			ClickShown("SubmitButton");
		}

		// From the scene's start to the opened case module: sign in, the course section (when asked), the track.
		void StartCase(string user, string section, string track)
		{
			SignIn(user, user);
			if (section != null)
				Choose("SelectionView", section);
			Choose("TrackSelectionView", track);
			Assert.True(StepUntil(() => Shown("SimpleCaseStudyView") != null && Shown("CaseIntro") != null), "the case did not open\n" + Tree(Top()) + Log());
		}

		// The intro page's block (1 s) unlocks the History page and asks for a save of all modules.
		static void WaitForIntroBlock()
		{
			Assert.True(StepUntil(() => State("HistoryEntryButton") != cuiButton.ButtonState.Disabled), "History stayed locked");
		}

		// Ends the run as the player's process would end: the old scene and its connection are gone.
		void Restart()
		{
			foreach (CastleSetup s in setups)
			{
				if (s.castleConnection is cmWebConnection_SableAPI_v2)
					((cmWebConnection_SableAPI_v2)s.castleConnection).close();
			}
			setups.Clear();
			Host.Reset();
			OpenPool();
			ForgetStaticListeners();
		}

		// CyviNia and the case controller listen to every button and text link through static events; a new process has none.
		static void ForgetStaticListeners()
		{
			typeof(cuiButton).GetField("onButtonAction", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			typeof(cuiTextControl).GetField("onAllAnchorPick", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
		}

		#endregion

		[Fact]
		public void CaseSignsInPicksCourseAndTrackOpensTheCaseSavesQuitsAndContinuesFromTheSave()
		{
			CyviNia app = BuildCaseScene();
			Host.RunFrames(30);
			Assert.Equal("Osmosis Case Study", Text("ApplicationName"));
			Assert.Null(Shown("Debug Skip"));

			// two course sections in the sign-in reply: the player asks where the work goes
			SignIn("student2", "student2");
			Assert.True(StepUntil(() => Shown("SelectionView") != null), "no course selection\n" + Tree(Top()) + Log());
			Assert.Equal("Select your Class", Text("Title"));
			Assert.NotNull(Shown("Demo SectionButton"));
			Assert.Equal("student2", Text("UserName"));
			Assert.Equal("Nurse", Text("CaseRole"));
			ClickShown("Evening SectionButton");
			ClickShown("SubmitButton");

			// two track groups in the project: the player asks for the track; its rubric goes to the assignment
			Choose("TrackSelectionView", "AdvancedButton");
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the case did not open\n" + Tree(Top()) + Log());
			Assert.Null(Shown("TrackSelectionView"));
			Assert.Equal("A patient arrives with a low blood sodium level.", ((cuiTextControl)Shown("CaseIntro").getWindowByName("PageBody")).Value);
			Assert.True(StepUntil(() => ReceivedFor("attempts", "student2").Length > 0), "no assignment attempt");
			JsonElement attempt = ReceivedFor("attempts", "student2")[0];
			Assert.Equal("14", attempt.GetProperty("course_section_id").GetString());
			Assert.Equal("102", attempt.GetProperty("rubric_version_id").GetString());

			// the user's folder holds the saved modules
			string user = Path.Combine(Host.PersistentDataPath, "osmosis_case", "student2");
			foreach (string f in new string[] { "project.xml", "sessionInfo.xml", "dtUserData.xml", "BookEditor/Resources/Configs/case.xml" })
				Assert.True(File.Exists(Path.Combine(user, f)), f + " not saved");

			// the page's block unlocks History and saves; the status button then sends the save to the server
			WaitForIntroBlock();
			Assert.True(StepUntil(() => Text("StatusButton") == "Send save"), "status: " + Text("StatusButton"));
			ClickShown("HistoryEntryButton");
			Assert.True(StepUntil(() => Shown("CaseHistory") != null), "History did not open");
			Assert.Contains("<CurrentPageID>intro</CurrentPageID>", File.ReadAllText(Path.Combine(user, "BookEditor/Resources/Configs/case.xml")));
			Assert.True(StepUntil(() => Log().Contains("handleRequestAssignmentID finished")), "no assignment id yet");	// the cloud save needs it
			ClickShown("StatusButton");
			Assert.True(StepUntil(() => Text("StatusButton") == "Saved to server"), "status: " + Text("StatusButton") + "\n" + Log());
			Assert.Single(ReceivedFor("saves", "student2"));
			// the status button's click is a metric (its text is the dt text MenuBar.StatusButton): the stand-in has it
			Assert.True(StepUntil(() => ReceivedFor("metrics", "student2").Any(m => m.GetProperty("uid").GetString() == "MenuBar.StatusButton")), "no metric\n" + sable.Received());
			Assert.Equal("Send save", ReceivedFor("metrics", "student2").First(m => m.GetProperty("uid").GetString() == "MenuBar.StatusButton").GetProperty("answer").GetString());

			// from the Summary page, its assessment sent: exit window, then quit with save: "sending save data", then the player quits
			ClickShown("TreatmentSection");
			ClickShown("SummaryEntryButton");
			TypeInto(Shown("TextField1"), "Low sodium, give saline slowly");
			ClickShown("SubmitButton");
			ClickShown("ExitButton");
			Assert.NotNull(Shown("ExitWindow"));
			ClickShown("QuitButton");
			Assert.True(StepUntil(() => Host.QuitRequested), "no quit\n" + Tree(Top()) + Log());
			Assert.Contains("SuccessSendingSave", Log());

			// a new start: the same user continues from the save
			Restart();
			BuildCaseScene();
			Host.RunFrames(30);
			SignIn("student2", "student2");
			Assert.True(StepUntil(() => Shown("ContinueCaseView") != null), "no continue view\n" + Tree(Top()) + Log());
			ClickShown("ContinueButton");
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the case did not continue\n" + Tree(Top()) + Log());
			Assert.Null(Shown("SelectionView"));
			Assert.NotEqual(cuiButton.ButtonState.Disabled, State("HistoryEntryButton"));
			Assert.Equal("student2", Text("UserName"));
		}

		[Fact]
		public void WrongPasswordKeepsTheLoginViewWithTheMessage()
		{
			BuildCaseScene();
			Host.RunFrames(30);
			Assert.True(StepUntil(() => Shown("SubmitButton") != null), "no login view\n" + Log());
			TypeInto(Shown("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0], "demo");
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], "wrong");
			ClickShown("SubmitButton");	// the keyboard stays open: the cleared password must stay cleared
			Assert.True(StepUntil(() => Text("LocalAccountMessage").Contains("Invalid Username/Password Combination.")), "message: " + Text("LocalAccountMessage"));
			Assert.NotNull(Shown("SimpleLoginView"));
			Assert.Equal("", Value("Pass"));
			Assert.Equal("", Text("UserName"));
			Assert.Null(Shown("CloudSavingView"));
			Assert.Null(Shown("TrackSelectionView"));
			// the right password typed after the refusal signs in at the second try
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], "demo");
			ClickShown("SubmitButton");
			Assert.True(StepUntil(() => Text("UserName") == "demo"), "not signed in\n" + Tree(Top()));
		}

		[Fact]
		public void StartOverAfterASaveStartsAFreshCaseAndASaveOfAnotherVersionWarnsBeforeContinuing()
		{
			// first run: one course section (no course selection), a saved case with History unlocked
			BuildCaseScene();
			Host.RunFrames(30);
			StartCase("student3", null, "StandardButton");
			WaitForIntroBlock();
			string sessionInfo = Path.Combine(Host.PersistentDataPath, "osmosis_case", "student3", "sessionInfo.xml");
			Assert.Contains("<rubric_version_id>101</rubric_version_id>", File.ReadAllText(sessionInfo));

			// second run: the saved work is found; start over takes two steps and leads to a fresh case
			Restart();
			BuildCaseScene();
			Host.RunFrames(30);
			SignIn("student3", "student3");
			Assert.True(StepUntil(() => Shown("ContinueCaseView") != null), "no continue view\n" + Tree(Top()) + Log());
			Assert.Null(Shown("StartOverButton"));
			ClickShown("StartOverFirstButton");
			ClickShown("StartOverButton");
			Choose("TrackSelectionView", "StandardButton");
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the case did not open\n" + Tree(Top()) + Log());
			Assert.Null(Shown("ContinueCaseView"));
			Assert.Equal(cuiButton.ButtonState.Disabled, State("HistoryEntryButton"));

			// closing the player's window does not quit at once: the exit window asks first
			Application.Quit();
			Host.RunFrames(2);
			Assert.False(Host.QuitRequested);
			Assert.NotNull(Shown("ExitWindow"));

			// a save of another version: Continue warns; back, Continue again and the warning's Continue open the case once
			string project = Path.Combine(Host.PersistentDataPath, "osmosis_case", "student3", "project.xml");
			File.WriteAllText(project, File.ReadAllText(project).Replace("<version>1.0</version>", "<version>0.9</version>"));
			Restart();
			BuildCaseScene();
			Host.RunFrames(30);
			SignIn("student3", "student3");
			Assert.True(StepUntil(() => Shown("ContinueCaseView") != null), "no continue view\n" + Tree(Top()) + Log());
			ClickShown("ContinueButton");
			Assert.True(StepUntil(() => Text("Title") == "Save Data Warning"), "no version warning\n" + Tree(Top()) + Log());
			ClickShown("BackButton");
			Assert.True(StepUntil(() => Shown("ContinueCaseView") != null), "no continue view\n" + Tree(Top()));
			ClickShown("ContinueButton");
			Choose("SelectionView", "I understand.Button");
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the case did not continue\n" + Tree(Top()) + Log());
			Assert.Single(Visible(Top()).Where(w => w.Name == "SimpleCaseStudyView"));
		}
	}
}
