using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Castle;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The widgets on the pages of the case's Quiz section, answered through the `case` scene against the Sable stand-in.
	[Collection("Host")]
	public class WidgetsTests : CaseSceneTests
	{
		public WidgetsTests(SableServerFixture sable) : base(sable, "WidgetsTests_")
		{
		}

		// Opens a page of the Quiz section through the progress bar.
		static void OpenQuiz(string entry, string page)
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			// OpenPage goes through the QuizSection entry, then the page's own entry button, to
			// the named page.
			OpenPage("QuizSection", entry, page);
		}

		[Fact]
		public void QuestionAnswerShowsSubmitOnceAnsweredGradesSendsTheMetricAndLocks()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenQuiz("QuestionEntryButton", "QuizQuestion");
			Assert.Null(Shown("SubmitButton"));	// no choice yet
			Assert.Null(Shown("Explanation"));
			ClickShown("Water");
			// Clicking Saline after Water leaves Saline as the one answer submitted.
			ClickShown("Saline");
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));	// a single attempt: locked once sent
			Assert.Equal("Right: saline adds sodium.", Text(Shown("Explanation")));	// only the chosen answer's explanation
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.quiz.sodium") && sable.Received().Contains("saline")), "no quiz metric\n" + Log());
			// The kept module data records the submission as its latest revision, a one-element
			// array.
			QuestionAnswerModuleData kept = (QuestionAnswerModuleData)((ModuleModel)cyvinia.casestudy).getModuleDataByUID("sodiumAnswer");
			Assert.Equal(new string[] { "0" }, kept.Revisions.Last());
		}

		[Fact]
		public void WrittenResponseShowsSubmitOnlyForTextSendsItOnceAndLocks()
		{
			OpenCase("student3");
			OpenQuiz("WrittenEntryButton", "QuizWritten");
			Assert.Null(Shown("SubmitButton"));	// nothing written
			// Only blanks are typed here, and Return with two frames lets the field take the text.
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

		[Fact]
		public void DragNDropSubmitsOnceEverySlotIsFilledSendsBackWrongCardsAndGradesTheRightMatch()
		{
			OpenCase("student3");
			OpenQuiz("MatchEntryButton", "QuizMatch");
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("CorrectExplanation"));
			// Two cards fill two slots; Submit appears only when both are filled.
			DragTo("WaterCard", "ShrinkSlot");
			Assert.Null(Shown("SubmitButton"));	// one slot still empty
			DragTo("SaltCard", "SwellSlot");
			ClickShown("SubmitButton");
			// A wrong match sends no metric and returns the cards, so Submit is hidden again.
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
			// The explanations are read in the order of the visible windows, one for each
			// question, the first for a wrong and the second for a right answer.
			Assert.Equal(new string[] { "Wrong: low sodium means fewer solutes.", "Right: the cells swell." },
				Visible(Shown("QuizChoices")).Where(w => w.Name == "Explanation").Select(Text).ToArray());
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis_tonicity") && sable.Received().Contains("hypertonic")
				&& sable.Received().Contains("osmosis_shift")), "no choice metrics\n" + Log());
		}
	}
}
