using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Castle;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The older answer widgets and the shared Submit on the pages of the case's Answers section: the question-and-answer
	// widget v1, one Submit for two questions, written response v1 and drag-and-drop v1,
	// answered through the `case` scene against the Sable stand-in.
	[Collection("Host")]
	public class AnswerWidgetsTests : CaseSceneTests
	{
		/// <summary>
		/// The prefix starts the name of the temporary data folder the base constructor makes for
		/// each test.
		/// </summary>
		public AnswerWidgetsTests(SableServerFixture sable) : base(sable, "AnswerWidgetsTests_")
		{
		}

		// Opens a page of the Answers section through the progress bar.
		static void OpenAnswers(string entry, string widgetWindow)
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			OpenPage("AnswersSection", entry, widgetWindow);
		}

		// The answers the Sable stand-in received under the rubric ID, in the order sent.
		List<string> Metrics(string uid)
		{
			List<string> answers = new List<string>();
			// Received() has to parse as one JSON object with a "metrics" array; an entry without
			// "uid" or "answer" makes GetProperty throw, and a non-string answer makes GetString
			// throw.
			using (JsonDocument doc = JsonDocument.Parse(sable.Received()))
			{
				foreach (JsonElement m in doc.RootElement.GetProperty("metrics").EnumerateArray())
					if (m.GetProperty("uid").GetString() == uid)
						answers.Add(m.GetProperty("answer").GetString());
			}
			return answers;
		}

		// (Castle's metric manager sends again what the server has not confirmed within its 5 s retry: a resend is no new answer)
		bool MetricsArrive(string uid, params string[] answers)
		{
			// Polls for up to 15 s. Distinct keeps the first of each answer in order, so "2", "2"
			// (a resend) matches "2"; the same answer given twice as two real attempts collapses
			// to one as well.
			return StepUntil(() => Metrics(uid).Distinct().SequenceEqual(answers));
		}

		// the explanations shown under the widget's top window
		static string[] Explanations(string top)
		{
			// Visible skips hidden windows and all under them, so a hidden explanation is not
			// listed; Text gives null for a window that is no cuiTextControl.
			return Visible(Shown(top)).Where(w => w.Name == "Explanation").Select(Text).ToArray();
		}

		[Fact]
		public void OlderQuestionAnswerHidesSubmitUntilChosenRetriesAWrongAnswerAndSendsTheAttempts()
		{
			OpenCase("student3");
			OpenAnswers("OldQuestionEntryButton", "AnswersOlder");
			Assert.Null(Shown("SubmitButton"));	// nothing chosen
			Assert.Empty(Explanations("AnswersOlder"));
			ClickShown("HalfSaline");
			ClickShown("SubmitButton");
			Assert.Equal(new string[] { "Wrong: it has fewer solutes than the cells." }, Explanations("AnswersOlder"));
			Assert.NotNull(Shown("SubmitButton"));	// retry until correct
			ClickShown("ThreePercent");
			Assert.Empty(Explanations("AnswersOlder"));	// a new choice hides the old explanation
			ClickShown("SubmitButton");
			Assert.Equal(new string[] { "Right: it has more solutes than the cells." }, Explanations("AnswersOlder"));
			Assert.Null(Shown("SubmitButton"));
			ClickShown("HalfSaline");	// locked
			Assert.Equal(new string[] { "Right: it has more solutes than the cells." }, Explanations("AnswersOlder"));
			// One wrong and one right submit: the attempts metric for the question is "2".
			Assert.True(MetricsArrive("osmosis.answers.hypertonic", "2"), "no attempts metric\n" + sable.Received() + Log());
		}

		[Fact]
		public void OneSubmitShowsOnceBothQuestionsAreAnsweredAndSendsEachAnswerAndTheTotal()
		{
			OpenCase("student3");
			OpenAnswers("TwoAtOnceEntryButton", "AnswersPairB");
			Assert.Null(Shown("SubmitAllButton"));
			ClickShown("TowardSalt");
			// Three frames give the widget time to react, so a Submit still missing below is not
			// just a late frame.
			Host.RunFrames(3);
			Assert.Null(Shown("SubmitAllButton"));	// the second question is still open
			ClickShown("InSalt");
			ClickShown("SubmitAllButton");
			Assert.Null(Shown("SubmitAllButton"));
			Assert.Equal(new string[] { "Right: water follows the solutes." }, Explanations("AnswersPairA"));
			Assert.Equal(new string[] { "Wrong: they shrink in it." }, Explanations("AnswersPairB"));
			// && stops at the first metric that does not arrive within its 15 s, so the later ones
			// are then not waited for.
			Assert.True(MetricsArrive("osmosis.answers.shift", "towardsalt") && MetricsArrive("osmosis.answers.swell", "insalt")
				&& MetricsArrive("osmosis.answers.pair", "2"), "no pair metrics\n" + sable.Received() + Log());
		}

		[Fact]
		public void OlderWrittenResponseRefusesBlanksTakesTheAnswerAndOneRevisionThenLocks()
		{
			OpenCase("student3");
			OpenAnswers("EssayEntryButton", "AnswersEssay");
			Assert.Null(Shown("SubmitButton"));
			TypeInto(Shown("TextField"), "   ");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			Assert.Null(Shown("SubmitButton"));	// blanks are not an answer
			TypeInto(Shown("TextField"), "Sodium");	// after the blanks
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));	// shown again once the text changes
			TypeInto(Shown("TextField"), " and mental state – drowsy");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));
			// The cast throws if TextField is no cuiTextControlDynamic.
			Assert.True(((cuiTextControlDynamic)Shown("TextField")).ReadOnly);	// the one revision is used
			// The typed text adds to what the field holds, so the blanks stay in front: first "
			// Sodium", then the revision "   Sodium and mental state – drowsy"; both must arrive,
			// in that order.
			Assert.True(MetricsArrive("osmosis.answers.watch", "   Sodium", "   Sodium and mental state – drowsy"), "no written metrics: " + string.Join("|", Metrics("osmosis.answers.watch")) + "\n" + Log());
		}

		static string SnappedTo(string card)
		{
			// The cast throws for a window that is no cuiSnappableDraggableWindow; null means the
			// card sits on no slot.
			cuiWindow to = ((cuiSnappableDraggableWindow)Shown(card)).SnappedTo;
			return to == null ? null : to.Name;
		}

		[Fact]
		public void OlderDragNDropReplacesResetsSubmitsWhenFullAndRetriesUntilCorrect()
		{
			OpenCase("student3");
			OpenAnswers("SortingEntryButton", "AnswersSort");
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("ResetButton"));
			Assert.Null(Shown("CorrectExplanation"));
			Assert.Null(Shown("IncorrectExplanation"));
			DragTo("HalfSalineCard", "LowSlot");
			Assert.NotNull(Shown("ResetButton"));
			Assert.Null(Shown("SubmitButton"));	// one slot still empty
			DragTo("ThreePercentCard", "LowSlot");	// takes the slot: the other card goes back
			Assert.Equal("LowSlot", SnappedTo("ThreePercentCard"));
			Assert.Null(SnappedTo("HalfSalineCard"));
			Assert.Null(Shown("SubmitButton"));
			ClickShown("ResetButton");
			Assert.Null(SnappedTo("ThreePercentCard"));
			Assert.Null(Shown("ResetButton"));

			// Both cards in the wrong slots; the right placement, used further down, is HalfSaline
			// low and ThreePercent high.
			DragTo("HalfSalineCard", "HighSlot");
			DragTo("ThreePercentCard", "LowSlot");
			ClickShown("SubmitButton");
			Assert.NotNull(Shown("IncorrectExplanation"));
			Assert.Null(SnappedTo("HalfSalineCard"));	// the wrong cards went back
			Assert.Null(SnappedTo("ThreePercentCard"));
			Assert.Null(Shown("SubmitButton"));
			// Read at once, without StepUntil: nothing under this ID has come in by this point.
			Assert.Empty(Metrics("osmosis.answers.sort"));

			DragTo("HalfSalineCard", "LowSlot");
			Assert.Null(Shown("IncorrectExplanation"));	// a drop clears the verdict
			DragTo("ThreePercentCard", "HighSlot");
			ClickShown("SubmitButton");
			Assert.NotNull(Shown("CorrectExplanation"));
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("ResetButton"));
			Assert.True(MetricsArrive("osmosis.answers.sort", "2"), "no sort metric\n" + sable.Received() + Log());
		}

		[Fact]
		public void OlderDragNDropPretestGradesOnceLocksAndSendsTheNumberCorrect()
		{
			OpenCase("student3");
			OpenAnswers("SortOnceEntryButton", "AnswersSort");
			DragTo("HalfSalineCard", "HighSlot");	// both wrong
			DragTo("ThreePercentCard", "LowSlot");
			ClickShown("SubmitButton");
			Assert.NotNull(Shown("IncorrectExplanation"));
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("ResetButton"));
			DragTo("HalfSalineCard", "LowSlot");	// locked: stays
			Assert.Equal("HighSlot", SnappedTo("HalfSalineCard"));
			// Both cards were placed wrong, so the number correct sent is "0".
			Assert.True(MetricsArrive("osmosis.answers.pretest", "0"), "no pretest metric\n" + sable.Received() + Log());

			OpenPage("AnswersSection", "EssayEntryButton", "AnswersEssay");	// back again: each card on the slot it was dropped on
			OpenPage("AnswersSection", "SortOnceEntryButton", "AnswersSort");
			// Two frames so the cards are laid back on their slots before their centres are
			// compared.
			Host.RunFrames(2);
			Assert.Equal("HighSlot", SnappedTo("HalfSalineCard"));
			// Each card's centre must equal its slot's centre, not only its SnappedTo.
			Assert.Equal(TestScene.Centre(Shown("HighSlot")), TestScene.Centre(Shown("HalfSalineCard")));
			Assert.Equal(TestScene.Centre(Shown("LowSlot")), TestScene.Centre(Shown("ThreePercentCard")));
		}
	}
}
