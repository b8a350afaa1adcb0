using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Castle;
using Castle.Units;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The widgets on the pages of the case's Quiz section (issue 9), answered through the `case` scene against the Sable stand-in.
	[Collection("Host")]
	public class WidgetsTests : IDisposable
	{
		class FreshGameObjectPool : cauGameObjectPool
		{
			public static void Open()
			{
				shutdown = false;
			}
		}

		SableServerFixture sable;
		string dir;
		double frameStep;
		List<CastleSetup> setups = new List<CastleSetup>();

		public WidgetsTests(SableServerFixture sable)
		{
			this.sable = sable;
			Host.Reset();
			frameStep = Host.FrameStep;
			dir = Path.Combine(Path.GetTempPath(), "w9_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Directory.CreateDirectory(Host.PersistentDataPath);
			string b = "http://127.0.0.1:" + sable.Port;
			File.WriteAllText(Path.Combine(dir, "server.conf"), "<cmConfiguration><Server>SABLEv2</Server>"
				+ "<AuthenticationURL>" + b + "/api/v1/tokens</AuthenticationURL><AssignmentURL>" + b + "/api/v1/assignments</AssignmentURL>"
				+ "<MetricURL>" + b + "/api/v1/metrics</MetricURL><ForgotPasswordURL>" + b + "/users/sign_in</ForgotPasswordURL>"
				+ "<ProxyURL>none</ProxyURL><DataSaveURL>" + b + "/api/v1/metrics</DataSaveURL></cmConfiguration>");
			string repo = Path.GetFullPath(Path.Combine(ThisFolder(), "..", ".."));
			foreach (string root in new string[] { Path.Combine(repo, "001_Assets"), Path.Combine(repo, "002_Assets"), Path.Combine(repo, "003_Castle") })
				if (Directory.Exists(root) && !Host.ResourceRoots.Contains(root))
					Host.ResourceRoots.Add(root);
		}

		public void Dispose()
		{
			foreach (CastleSetup s in setups)
			{
				if (s.castleConnection is cmWebConnection_SableAPI_v2)
					((cmWebConnection_SableAPI_v2)s.castleConnection).close();
			}
			Host.Reset();
			FreshGameObjectPool.Open();
			typeof(cuiButton).GetField("onButtonAction", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			typeof(cuiTextControl).GetField("onAllAnchorPick", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
			Host.FrameStep = frameStep;
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		static string ThisFolder([CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		// The `case` scene as CaseTests builds it, signed in with one course section and the Standard track: the case is open.
		CyviNia OpenCase(string user)
		{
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
			Host.RunFrames(30);
			Assert.True(StepUntil(() => Shown("SubmitButton") != null), "no login view\n" + Log());
			TypeInto(Shown("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0], user);
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], user);
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			Assert.True(StepUntil(() => Shown("TrackSelectionView") != null), "no track selection\n" + Tree(Top()) + Log());
			ClickShown("StandardButton");
			ClickShown("SubmitButton");
			Assert.True(StepUntil(() => Shown("SimpleCaseStudyView") != null && Shown("CaseIntro") != null), "the case did not open\n" + Tree(Top()) + Log());
			return cyvinia;
		}

		static bool StepUntil(Func<bool> done)
		{
			DateTime until = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < until)
			{
				Host.Step();
				Thread.Sleep(5);
			}
			return done();
		}

		static cuiWindow Top()
		{
			cuiWindowManager_Unity mgr = cuiWindowManager_Unity.get();
			Assert.True(mgr != null && mgr.getTopWindow() != null, "no window manager\n" + string.Join("\n", Host.GetLogLines()));
			return mgr.getTopWindow();
		}

		static cuiWindow Shown(string name)
		{
			return Visible(Top()).FirstOrDefault(w => w.Name == name);
		}

		static IEnumerable<cuiWindow> Visible(cuiWindow w)
		{
			if (!w.Show)
				yield break;
			yield return w;
			foreach (cuiWindow c in w.SubWindows.ToArray())
				foreach (cuiWindow v in Visible(c))
					yield return v;
		}

		static void Click(cuiWindow w)
		{
			Vector2i c = w.getScreenPos() + w.Size / 2f;
			Host.Click(c.x, c.y);
			Host.RunFrames(2);
		}

		static void ClickShown(string name)
		{
			cuiWindow w = null;
			Assert.True(StepUntil(() => (w = Shown(name)) != null), name + " is not shown\n" + Tree(Top()));
			Click(w);
		}

		static void TypeInto(cuiWindow field, string text)
		{
			Click(field);
			Click(field);
			Host.TypeText(text);
			Host.RunFrames(2);
		}

		static string Text(cuiWindow w)
		{
			return w is cuiTextControl ? ((cuiTextControl)w).Value : null;
		}

		static string Tree(cuiWindow w)
		{
			StringBuilder sb = new StringBuilder();
			Tree(w, "", sb);
			return sb.ToString();
		}

		static void Tree(cuiWindow w, string indent, StringBuilder sb)
		{
			if (!w.Show)
				return;
			sb.Append(indent + w.GetType().Name + " " + w.Name + " " + w.ScreenPos + " " + w.Size);
			if (w is cuiTextControl)
				sb.Append(" '" + ((cuiTextControl)w).Value + "'");
			sb.Append("\n");
			foreach (cuiWindow c in w.SubWindows)
				Tree(c, indent + "  ", sb);
		}

		static string Log()
		{
			return string.Join("\n", Host.GetLogLines());
		}

		// Opens a page of the Quiz section through the progress bar.
		static void OpenQuiz(string entry, string page)
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("QuizSection");
			ClickShown(entry);
			Assert.True(StepUntil(() => Shown(page) != null), page + " did not open\n" + Tree(Top()) + Log());
		}

		[Fact]
		public void QuestionAnswerShowsSubmitOnceAnsweredGradesSendsTheMetricAndLocks()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenQuiz("QuestionEntryButton", "QuizQuestion");
			Assert.Null(Shown("SubmitButton"));	// no choice yet
			Assert.Null(Shown("Explanation"));
			ClickShown("Water");
			ClickShown("Saline");
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));	// a single attempt: locked once sent
			Assert.Equal("Right: saline adds sodium.", Text(Shown("Explanation")));	// only the chosen answer's explanation
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.quiz.sodium") && sable.Received().Contains("saline")), "no quiz metric\n" + Log());
			QuestionAnswerModuleData kept = (QuestionAnswerModuleData)((ModuleModel)cyvinia.casestudy).getModuleDataByUID("sodiumAnswer");
			Assert.Equal(new string[] { "0" }, kept.Revisions.Last());
		}

		[Fact]
		public void WrittenResponseShowsSubmitOnlyForTextSendsItOnceAndLocks()
		{
			OpenCase("student3");
			OpenQuiz("WrittenEntryButton", "QuizWritten");
			Assert.Null(Shown("SubmitButton"));	// nothing written
			TypeInto(Shown("TextField"), "   ");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			Assert.Null(Shown("SubmitButton"));	// blanks are not an answer
			TypeInto(Shown("TextField"), "Too fast a rise harms the brain");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));	// a single submit: locked once sent
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.quiz.slowrise") && sable.Received().Contains("harms the brain")), "no written metric\n" + Log());
		}

		// press on the window, move in steps to the centre of the target, release there
		static void DragTo(string name, string target)
		{
			cuiWindow w = Shown(name), to = Shown(target);
			Vector2i from = w.getScreenPos() + w.Size / 2f, end = to.getScreenPos() + to.Size / 2f;
			Host.MouseDown(from.x, from.y);
			Host.RunFrames(1);
			for (int i = 1; i <= 4; i++)
			{
				Host.MouseMove(from.x + (end.x - from.x) * i / 4, from.y + (end.y - from.y) * i / 4);
				Host.Step();
			}
			Host.MouseUp(end.x, end.y);
			Host.RunFrames(2);
		}

		[Fact]
		public void DragNDropSubmitsOnceEverySlotIsFilledSendsBackWrongCardsAndGradesTheRightMatch()
		{
			OpenCase("student3");
			OpenQuiz("MatchEntryButton", "QuizMatch");
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("CorrectExplanation"));
			DragTo("WaterCard", "ShrinkSlot");
			Assert.Null(Shown("SubmitButton"));	// one slot still empty
			DragTo("SaltCard", "SwellSlot");
			ClickShown("SubmitButton");
			Assert.NotNull(Shown("IncorrectExplanation"));
			Assert.Null(Shown("SubmitButton"));	// both cards went back
			Assert.False(sable.Received().Contains("osmosis.quiz.match"));

			DragTo("WaterCard", "SwellSlot");
			DragTo("SaltCard", "ShrinkSlot");
			ClickShown("SubmitButton");
			Assert.NotNull(Shown("CorrectExplanation"));
			Assert.Null(Shown("IncorrectExplanation"));
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.quiz.match")), "no match metric\n" + Log());
		}
		[Fact]
		public void MultipleChoiceShowsSubmitOnceEveryQuestionIsAnsweredAndSendsEachAnswer()
		{
			OpenCase("student3");
			OpenQuiz("ChoicesEntryButton", "QuizChoices");
			Assert.Null(Shown("SubmitButton"));
			ClickShown("Hypertonic");
			Assert.Null(Shown("SubmitButton"));	// one question still open
			ClickShown("IntoCells");
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));
			Assert.Equal(new string[] { "Wrong: low sodium means fewer solutes.", "Right: the cells swell." },
				Visible(Shown("QuizChoices")).Where(w => w.Name == "Explanation").Select(Text).ToArray());
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis_tonicity") && sable.Received().Contains("hypertonic")
				&& sable.Received().Contains("osmosis_shift")), "no choice metrics\n" + Log());
		}
	}
}
