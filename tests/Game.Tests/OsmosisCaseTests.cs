using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle;
using Castle.Units;
using Castle.Utilities;
using CyleTia;
using CyleTia.Guide;
using CyleTia.Sim;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Osmosis case pages: diagnosis, lab quiz, ranking of the salines, predictions graded per treatment,
	// post-treatment results, the analysis quiz, the event sequence, the neurons page and the Osmosis guide's code pages (experiment,
	// red blood cells, water count), driven through the `case` scene against the Sable stand-in.
	// Administer unlocks and opens the treatment pages of the Treatments section, which record the tested treatment.
	[Collection("Host")]
	public class OsmosisCaseTests : CaseSceneTests
	{
		public OsmosisCaseTests(SableServerFixture sable) : base(sable, "OsmosisCaseTests_")
		{
		}

		// The named window inside the shown window `parent`, once shown.
		static cuiWindow In(string parent, string name)
		{
			cuiWindow w = null;
			// w is set inside the predicate and captured, so the method returns the child found on
			// the passing step.
			Assert.True(StepUntil(() => Shown(parent) != null && (w = Visible(Shown(parent)).FirstOrDefault(c => c.Name == name)) != null),
				parent + ":" + name + " is not shown\n" + Tree(Top()));
			return w;
		}

		static void ClickIn(string parent, string name)
		{
			Click(In(parent, name));
		}

		static Osmosis_PrioritizedTreatmentsData Priorities(CyviNia cyvinia)
		{
			// The case's module data under "prioritizedTreatments" holds the ranking and the
			// tested and completed treatments.
			return (Osmosis_PrioritizedTreatmentsData)((ModuleModel)cyvinia.casestudy).getModuleDataByUID("prioritizedTreatments");
		}

		static bool Locked(CyviNia cyvinia, string uid)
		{
			iPage page;
			// A missing page fails here with its uid as the message.
			Assert.True(cyvinia.casestudy.tryGetPageByUID(uid, out page), uid);
			return page.locked;
		}

		// Diagnosis (Hyponatremia), both lab questions right, the cards kept in their first order (Isotonic, Hypotonic,
		// Hypertonic) or dragged to the ranking given, confirmed: the Predictions page opens for the first saline of the ranking.
		internal static void ToPredictions(params string[] ranking)
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			OpenPage("OsmosisSection", "DiagnosisEntryButton", "8e0ae52d");
			ClickShown("Hyponatremia");
			ClickShown("SubmitButton");
			OpenPage(null, "LabQuizEntryButton", "d1518c92");
			ClickIn("QuizSodiumLab", "Sodium");
			ClickIn("QuizSodiumLab", "SubmitButton");
			ClickIn("QuizSwelling", "Swelling");
			ClickIn("QuizSwelling", "SubmitButton");
			OpenPage(null, "RankingEntryButton", "435474dd");
			// Card i goes to slot "Slot0" + (i + 1), so this naming only holds for up to nine
			// cards. An empty ranking leaves the cards in their first order.
			for (int i = 0; i < ranking.Length; i++)
				DragTo(ranking[i] + "Card", "Slot0" + (i + 1));
			ClickShown("ConfirmButton");
			OpenPage(null, "PredictionsEntryButton", "a807a343");
		}

		// The four predictions (the radio buttons' names), then Administer: the case unlocks the treatment page and goes to it.
		internal static void Predict(CyviNia cyvinia, string bloodSodium, string matrixPressure, string neuronRate, string waterFlow, string treatmentPage)
		{
			ClickIn("PredictBloodSodium", bloodSodium);
			ClickIn("PredictMatrixPressure", matrixPressure);
			ClickIn("PredictNeuronRate", neuronRate);
			ClickIn("PredictWaterFlow", waterFlow);
			ClickShown("AdministerButton");
			// Administer leaves the predictions page. The wait ends when the case's current page
			// is the treatment page.
			Assert.True(StepUntil(() => cyvinia.casestudy.CurrentPageID == treatmentPage), treatmentPage + " did not open\n" + Tree(Top()) + Log());
		}

		[Fact]
		public void DiagnosisEpilepsyOpensTheAnticonvulsantBranchAnyOtherAnswerTheSalineTrack()
		{
			CyviNia cyvinia = OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("OsmosisSection", "DiagnosisEntryButton", "8e0ae52d");
			Assert.True(Locked(cyvinia, "anticonvulsant") && Locked(cyvinia, "d1518c92"));
			ClickShown("Epilepsy");
			ClickShown("SubmitButton");
			Assert.False(Locked(cyvinia, "anticonvulsant"));
			// Epilepsy unlocks only its own branch. The lab quiz waits for another diagnosis.
			Assert.True(Locked(cyvinia, "d1518c92"));
			ClickShown("Dehydration");
			ClickShown("SubmitButton");
			Assert.False(Locked(cyvinia, "d1518c92"));
			OpenPage(null, "AnticonvulsantEntryButton", "Anticonvulsant");
			ClickShown("BackToDiagnosis");
			Assert.True(StepUntil(() => Shown("8e0ae52d") != null), "no way back\n" + Tree(Top()));
		}

		[Fact]
		public void LabQuizShowsEachScoreAndTheRankingReordersTheTreatmentsAndSendsTheTopChoice()
		{
			CyviNia cyvinia = OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("OsmosisSection", "DiagnosisEntryButton", "8e0ae52d");
			ClickShown("Hyponatremia");
			ClickShown("SubmitButton");
			OpenPage(null, "LabQuizEntryButton", "d1518c92");
			Assert.True(Locked(cyvinia, "435474dd"));
			ClickIn("QuizSodiumLab", "Sodium");
			ClickIn("QuizSodiumLab", "SubmitButton");
			Assert.Equal("1", Text(Shown("Score1")));
			Assert.True(Locked(cyvinia, "435474dd"));	// one question still open
			ClickIn("QuizSwelling", "Infection");
			ClickIn("QuizSwelling", "SubmitButton");
			// A wrong answer still scores, here 0, and answering the last question unlocks the
			// ranking whether it is right or wrong.
			Assert.Equal("0", Text(Shown("Score2")));
			Assert.False(Locked(cyvinia, "435474dd"));

			OpenPage(null, "RankingEntryButton", "435474dd");
			DragTo("HypertonicCard", "Slot01");
			DragTo("IsotonicCard", "Slot02");
			DragTo("HypotonicCard", "Slot03");
			Assert.True(Locked(cyvinia, "a807a343"));
			ClickShown("ConfirmButton");
			Assert.Equal(new string[] { "Hypertonic Saline", "Isotonic Saline", "Hypotonic Saline" }, Priorities(cyvinia).UserPriorities);
			Assert.False(Locked(cyvinia, "a807a343"));
			// the treatment pages follow the ranking in their section
			CyleTia.Case.Section treatments = ((CyleTia.Case.Case)cyvinia.casestudy).Sections.First(s => s.Pages.Exists(p => p.UID == "151dd278"));
			// The pages 151dd278, ee36e06e and edb7d3d9 are the hypertonic, isotonic and hypotonic
			// pages (see the Predict calls below). Their indices must rise in that order, matching
			// the ranking.
			int[] at = new string[] { "151dd278", "ee36e06e", "edb7d3d9" }.Select(uid => treatments.Pages.FindIndex(p => p.UID == uid)).ToArray();
			Assert.True(at[0] < at[1] && at[1] < at[2], string.Join(",", treatments.Pages.Select(p => p.UID)));
			Assert.True(StepUntil(() => sable.Received().Contains("DiagnosisTreatmentRank.MostEffect") && sable.Received().Contains("Hypertonic Saline")),
				"no ranking metric\n" + Log());
		}
		[Fact]
		public void PredictionsAreGradedAgainstEachTreatmentsRowStoredAndTheTotalIsSent()
		{
			CyviNia cyvinia = OpenCase("student3");
			// With no ranking the first order is kept, so Isotonic is the first saline.
			ToPredictions();
			Osmosis_PrioritizedTreatmentsData data = Priorities(cyvinia);
			int totals = sable.Received().Split("Treatment.Prediction.TotalPrediction").Length;	// other tests' hypertonic rounds
			Assert.Equal("Isotonic Saline", Text(Shown("UserChoice")));
			ClickIn("PredictBloodSodium", "Increase");
			ClickIn("PredictMatrixPressure", "Increase");
			ClickIn("PredictNeuronRate", "Increase");
			Assert.Null(Shown("AdministerButton"));	// one prediction still open
			// round 1, Isotonic: its row (no change x3, out of vessel) is 4 of 4
			Assert.True(Locked(cyvinia, "ee36e06e") && Locked(cyvinia, "edb7d3d9") && Locked(cyvinia, "151dd278"));
			Predict(cyvinia, "NoChange", "NoChange", "NoChange", "OutOfVessel", "ee36e06e");
			Assert.True(Locked(cyvinia, "edb7d3d9") && Locked(cyvinia, "151dd278"));	// only the saline administered
			Assert.Equal(new object[] { "Isotonic Saline" }, data.TestedTreatments.ToArray());
			Assert.Equal("No Change", data.BloodSodiumPrediction);
			Assert.Equal("Out of Vessel", data.NetFreeWaterMovementPrediction);
			Osmosis_TreatmentPredictionsPage page = (Osmosis_TreatmentPredictionsPage)((CyleTia.Case.Case)cyvinia.casestudy).Sections
				.SelectMany(s => s.Pages).First(p => p.UID == "a807a343");
			// 4 right of 4 gives 100%.
			Assert.Equal("100%", page.Metric_TotalPrediction.MetricValue);
			// the treatment unlocks the results, which close the round; the predictions unlock for the second choice, Hypotonic
			ClickShown("AdministerButton");
			OpenPage("ResultsSection", "WaterFlowEntryButton", "b6887059");
			OpenPage("OsmosisSection", "PredictionsEntryButton", "a807a343");
			Assert.Equal("Hypotonic Saline", Text(Shown("SecondPriority")));
			// The main question is not shown again in the later rounds.
			Assert.Null(Shown("MainQuestion"));
			// round 2, Hypotonic (decrease, increase, increase, out of vessel): this set has only blood sodium right
			Predict(cyvinia, "Decrease", "Decrease", "Decrease", "IntoVessel", "edb7d3d9");
			// Round 1 gives 4 of 4 and round 2 gives 1 of 4, so 5 of 8 = 62.5%, shown as 62%.
			Assert.Equal("62%", page.Metric_TotalPrediction.MetricValue);	// 5 of 8
			Assert.Equal(totals, sable.Received().Split("Treatment.Prediction.TotalPrediction").Length);	// sent with the hypertonic round
			ClickShown("AdministerButton");
			OpenPage("ResultsSection", "WaterFlowEntryButton", "b6887059");
			OpenPage("OsmosisSection", "PredictionsEntryButton", "a807a343");
			Assert.Equal("Hypertonic Saline", Text(Shown("LastPriority")));
			// round 3, Hypertonic (increase, decrease, decrease, into vessel): 4 of 4, 9 of 12 in all
			Predict(cyvinia, "Increase", "Decrease", "Decrease", "IntoVessel", "151dd278");
			// 4 + 1 + 4 = 9 right of 12 gives 75%.
			Assert.Equal("75%", page.Metric_TotalPrediction.MetricValue);
			Assert.Equal(new object[] { "Isotonic Saline", "Hypotonic Saline", "Hypertonic Saline" }, data.TestedTreatments.ToArray());
			Assert.True(StepUntil(() => sable.Received().Contains("Treatment.Prediction.TotalPrediction") && sable.Received().Contains("75%")
				&& sable.Received().Contains("Treatment.Prediction.Hyper.BloodSodium.Answer")), "no prediction metrics\n" + Log());
		}

		[Fact]
		public void PostTreatmentTicksRightPredictionsCrossesWrongOnesAndSetsTheNeuronSpeed()
		{
			CyviNia cyvinia = OpenCase("student3");
			ToPredictions();
			// Against the isotonic row, blood sodium and neuron rate are right, while matrix
			// pressure and water flow are wrong.
			Predict(cyvinia, "NoChange", "Decrease", "NoChange", "IntoVessel", "ee36e06e");
			Assert.True(Locked(cyvinia, "fae3e207") && Locked(cyvinia, "b6887059"));	// the results wait for the treatment
			ClickShown("AdministerButton");
			Assert.False(Locked(cyvinia, "fae3e207") || Locked(cyvinia, "b6887059"));
			OpenPage("ResultsSection", "PostTreatmentEntryButton", "fae3e207");
			Assert.Equal("Isotonic Saline", Text(Shown("CurrentTreatment")));
			// the sim's end values for the isotonic saline (up, down, down from 113.5, 27, 4.5)
			Assert.Equal(new string[] { "119", "24", "4.1" }, new string[] { "BloodSodiumValue", "MatrixPressureValue", "NeuronRateValue" }.Select(n => Text(Shown(n))).ToArray());
			// graded by the isotonic row as on Predictions (no change x3, out of vessel)
			Assert.Equal("No Change", Text(Shown("BloodSodiumPrediction")));
			Assert.NotNull(Shown("BloodSodiumCheck"));
			Assert.Null(Shown("BloodSodiumX"));
			Assert.Equal("Decrease", Text(Shown("MatrixPressurePrediction")));
			Assert.Null(Shown("MatrixPressureCheck"));
			Assert.NotNull(Shown("MatrixPressureX"));
			Assert.NotNull(Shown("NeuronRateCheck"));
			// the stage buttons set the speed of the neuron view's animation in the brain scene
			Assert.True(StepUntil(() => GameObject.Find("NeuronCamera") != null), "no brain scene\n" + Log());
			AnimationState sway = GameObject.Find("NeuronCamera").GetComponent<Animation>()["CameraSway"];
			ClickShown("After");
			// After gives 0.5 and During gives 2 for the isotonic saline.
			Assert.Equal(0.5f, sway.speed);
			ClickShown("During");
			Assert.Equal(2f, sway.speed);	// isotonic

			OpenPage(null, "WaterFlowEntryButton", "b6887059");
			Assert.Equal("Into Vessel", Text(Shown("FlowLabel")));
			Assert.Null(Shown("FlowCheck"));
			Assert.NotNull(Shown("FlowX"));
			Assert.Equal("Out of Vessel", Text(Shown("CorrectAnswer")));
			Assert.Equal("Isotonic Saline", Text(Shown("TreatmentName")));
			Assert.Equal(new object[] { "Isotonic Saline" }, Priorities(cyvinia).CompletedTreatments.ToArray());
			Assert.Null(Shown("After"));	// only the hypertonic saline has an after stage
			ClickShown("During");
			Assert.NotNull(Shown("OsmosisStageDuring"));
			Assert.Null(Shown("OsmosisStageBefore"));
		}

		[Fact]
		public void AnalysisLocksTheRightAnswersCountsThemAndFinishesWhenAllAreRight()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("ResultsSection", "AnalyzeEntryButton", "5264b5aa");
			ClickIn("AnalyzeMatrixSodium", "Increase");
			ClickIn("AnalyzeMatrixPressure", "Decrease");
			ClickIn("AnalyzeBloodSodium", "Decrease");
			ClickIn("AnalyzeBloodPressure", "Increase");
			ClickIn("AnalyzeNeuronRate", "Increase");
			ClickShown("CheckAnswersButton");
			Assert.NotNull(Shown("IncorrectAnswerExplanation"));
			// MatrixSodium, BloodSodium and NeuronRate were wrong, and these are the three changed
			// below.
			Assert.Equal("3", Text(Shown("ErrorCount")));
			Assert.Null(Shown("CorrectAnswerExplanation"));
			ClickIn("AnalyzeMatrixSodium", "Decrease");	// a right answer is locked
			ClickIn("AnalyzeBloodSodium", "Increase");
			ClickIn("AnalyzeNeuronRate", "Decrease");
			ClickShown("CheckAnswersButton");
			Assert.NotNull(Shown("CorrectAnswerExplanation"));
			Assert.Null(Shown("IncorrectAnswerExplanation"));
			Assert.Null(Shown("CheckAnswersButton"));
			Assert.True(StepUntil(() => sable.Received().Contains("Analyze.Results")), "no analysis metric\n" + Log());
		}

		[Fact]
		public void EventSequenceShowsHowManyEventsAreInTheirPlace()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("ResultsSection", "EventSequenceEntryButton", "fd9a9bd1");
			DragTo("SalineCard", "Step01");
			DragTo("CalmCard", "Step02");
			DragTo("WaterCard", "Step03");
			ClickShown("SubmitButton");
			// In the first order only SalineCard is in its place, so the score is 1. After the
			// swap all three are in place.
			Assert.Equal("1", Text(Shown("Score")));
			Assert.NotNull(Shown("IncorrectExplanation"));
			DragTo("WaterCard", "Step02");
			DragTo("CalmCard", "Step03");
			ClickShown("SubmitButton");
			Assert.Equal("3", Text(Shown("Score")));
			Assert.NotNull(Shown("CorrectExplanation"));
		}

		// The Osmosis guide's experiment page, in the guide the case opens with the Manual tab: the first page's link to
		// Treatment, then Next (the Experiments section).
		static void OpenGuide()
		{
			ClickShown("ManualTab");
			Assert.True(StepUntil(() => Shown("ToTreatment") != null), "no guide\n" + Tree(Top()) + Log());
			ClickShown("ToTreatment");
			Assert.True(StepUntil(() => Shown("GuideTreatment") != null), "no treatment page\n" + Tree(Top()) + Log());
			ClickShown("NextPage.cuiButton");
		}

		[Fact]
		public void ExperimentGuidePageGradesBothBeakersOffersAResetAndSendsTheAttemptsWhenSolved()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenGuide();
			Assert.True(StepUntil(() => Shown("0cf6e0d7") != null), "no experiment page\n" + Tree(Top()) + Log());
			Assert.Null(Shown("SubmitButton"));
			ClickIn("OsmosisExperimentLeft", "Into");
			Assert.Null(Shown("SubmitButton"));	// the right beaker is not answered
			ClickIn("OsmosisExperimentRight", "Into");
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));
			Assert.Null(Shown("ResetButton"));
			Assert.True(StepUntil(() => Shown("ResetButton") != null), "no reset after a wrong answer\n" + Tree(Top()));	// after 2 s
			Assert.Null(Shown("ExperimentSolved"));
			ClickShown("ResetButton");
			ClickIn("OsmosisExperimentLeft", "Into");
			ClickIn("OsmosisExperimentRight", "Out");
			ClickShown("SubmitButton");
			Assert.True(StepUntil(() => Shown("ExperimentSolved") != null), "not solved\n" + Tree(Top()));
			Assert.Null(Shown("ResetButton"));
			Assert.True(StepUntil(() => sable.Received().Contains("Guide.Experiment.Attempts")), "no attempts metric\n" + Log());
		}

		[Fact]
		public void RedBloodCellsGuidePageHoldsTheExplanationBackAfterARightAnswer()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenGuide();
			Assert.True(StepUntil(() => Shown("0cf6e0d7") != null), "no guide\n" + Tree(Top()) + Log());
			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => Shown("66dd0e76") != null), "no red blood cells page\n" + Tree(Top()));
			ClickIn("RedCellQuestion", "Shrinks");
			ClickIn("RedCellQuestion", "SubmitButton");
			Assert.NotNull(In("RedCellQuestion", "Explanation"));	// a wrong answer shows its explanation at once
			ClickIn("RedCellQuestion", "Swells");
			// Time.time is taken before the submit, so the measured hold includes the click's
			// frames.
			float submitted = Time.time;
			ClickIn("RedCellQuestion", "SubmitButton");
			Host.RunFrames(5);
			Assert.DoesNotContain(Visible(Shown("RedCellQuestion")), w => w.Name == "Explanation");	// held back for 3 s
			Assert.True(StepUntil(() => Visible(Shown("RedCellQuestion")).Any(w => w.Name == "Explanation")), "the explanation never shows");
			// 3 s with a margin for frame steps.
			Assert.InRange(Time.time - submitted, 2.9f, 3.5f);
			Assert.Equal("Right: water rushes in toward the solutes.", Text(In("RedCellQuestion", "Explanation")));
		}

		[Fact]
		public void WaterCountGuidePageCountsDownFromSeventyToThirtyInTenSeconds()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenGuide();
			Assert.True(StepUntil(() => Shown("0cf6e0d7") != null), "no guide\n" + Tree(Top()) + Log());
			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => Shown("66dd0e76") != null), "no second page\n" + Tree(Top()));
			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => Shown("135c74ab") != null), "no water count page\n" + Tree(Top()));
			Assert.Equal("70", Text(Shown("WaterCount")));
			DateTime started = DateTime.Now;	// the window manager's elapsed time is the wall clock's
			ClickShown("CountButton");
			Assert.True(StepUntil(() => (DateTime.Now - started).TotalSeconds >= 5), "no time");
			// The count falls linearly from 70 to 30 over 10 s: 70 − 40 × 5/10 = 50 at 5 s. The
			// range allows for stepping delays.
			Assert.InRange(int.Parse(Text(Shown("WaterCount"))), 35, 58);	// about halfway
			Assert.True(StepUntil(() => Text(Shown("WaterCount")) == "30"), "the count did not end at 30: " + Text(Shown("WaterCount")));
			// 10 s, allowing 0.5 s early and up to 4 s of stepping slack.
			Assert.InRange((DateTime.Now - started).TotalSeconds, 9.5, 14);
		}

		[Fact]
		public void NeuronsFramesPlayAndTheSliderSetsTheFramerateClampedBelowAndJumpingAbove()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("ResultsSection", "NeuronsEntryButton", "7c646648");
			cuiSlider slider = (cuiSlider)Shown("FiringSlider");
			cuiImageSequenceWindow frames = (cuiImageSequenceWindow)Shown("NeuronFrames");
			Assert.Equal(50f, slider.SliderValue, 0);	// where the page puts it
			Assert.Equal(50f, frames.Framerate);	// and the rate the layout starts the frames at
			Assert.True(StepUntil(() => frames.CurrentFrame != 0), "the frames do not play");	// its layout plays it, looping
			// The knob's centre is read again before each drag because the previous drag moved it.
			Vector2i knob = slider.Button.getScreenPos() + slider.Button.Size / 2f;
			// 195 px at 4 px per unit moves the slider from 50 to about 99.
			DragBy(knob, 195);	// to 99
			// At the top the rate jumps to 150 instead of following the slider.
			Assert.Equal(150f, frames.Framerate);
			knob = slider.Button.getScreenPos() + slider.Button.Size / 2f;
			DragBy(knob, -380);	// to 4 (400 px for 0-100)
			// Below the floor the rate is held at 10.
			Assert.Equal(10f, frames.Framerate);
			knob = slider.Button.getScreenPos() + slider.Button.Size / 2f;
			DragBy(knob, 240);	// to 64
			// Between the limits the rate equals the slider value.
			Assert.Equal(slider.SliderValue, frames.Framerate);
			Assert.InRange(frames.Framerate, 55f, 70f);
		}

		static void DragBy(Vector2i from, int dx)
		{
			Host.MouseDown(from.x, from.y);
			// One frame lets the press register before the moves.
			Host.RunFrames(1);
			for (int i = 1; i <= 10; i++)
			{
				// There are ten stepped moves. The integer division dx * i / 10 makes the last
				// move land exactly on dx.
				Host.MouseMove(from.x + dx * i / 10, from.y);
				Host.Step();
			}
			// Release happens at the exact end point, and two frames let the release take effect.
			Host.MouseUp(from.x + dx, from.y);
			Host.RunFrames(2);
		}
	}
}
