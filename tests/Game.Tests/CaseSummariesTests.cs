using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Castle;
using Castle.Units;
using Castle.Utilities;
using CyleTia;
using CyleTia.Case;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The case-summary pages: the patient-history page of the case's Summaries section, and the v2/v3 summaries
	// on the v2/v3 case models (BookEditor/Resources/Configs/SummariesCase_v2.xml, _v3.xml) opened in the signed-in case
	// scene in place of the case, through Module and CaseStudyController as CyviNia joins them.
	[Collection("Host")]
	public class CaseSummariesTests : CaseSceneTests
	{
		public CaseSummariesTests(SableServerFixture sable) : base(sable, "CaseSummariesTests_")
		{
		}

		/// <summary>
		/// Types into the field, presses Return and gives the page two frames to take the answer.
		/// </summary>
		static void Answer(string field, string text)
		{
			TypeInto(Shown(field), text);
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
		}

		static Module CaseModule(Module.ModuleType type, string file)
		{
			Module m = new Module(type, "Summaries");
			// Relative to the module's DirectoryPath; the save test points that at its own folder,
			// and the files then go under save/BookEditor/Resources/Configs.
			m.PathToModelXML = "BookEditor/Resources/Configs/" + file;
			return m;
		}

		// Closes the case CyviNia opened and opens the model in its place, as CyviNia opens a case module.
		static CaseStudyController OpenInstead(CyviNia cyvinia, iCase model)
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			cyvinia.casestudyController.close();
			CaseStudyController controller = new CaseStudyController(model, cyvinia.mgr);
			controller.load();
			controller.open();
			return controller;
		}

		[Fact]
		public void PatientHistoryStagesOpenOnTheirMoreButtonsAndItsButtonsShowAndHideTheBlueBaby()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("SummariesSection");
			ClickShown("PatientStoryEntryButton");
			Assert.True(StepUntil(() => Shown("PatientHistory") != null), "PatientStory did not open\n" + Tree(Top()) + Log());
			Assert.Null(Shown("BirthStage"));
			Assert.Null(Shown("SickStage"));

			ClickShown("MoreSickButton");
			Assert.NotNull(Shown("SickStage"));
			Assert.Null(Shown("BirthStage"));
			Assert.Null(Shown("BlueBaby"));
			ClickShown("SickButton");
			Assert.NotNull(Shown("BlueBaby"));
			ClickShown("MoreBirthButton");
			ClickShown("BirthButton");
			Assert.Null(Shown("BlueBaby"));
			Assert.NotNull(Shown("SickStage"));
		}

		[Fact]
		public void CaseV2LoadsItsTrackAndItsSummaryV2SendsTheTitledAnswersAsAMetric()
		{
			CyviNia cyvinia = OpenCase("student3");
			// "as" gives null for a model of another type, which NotNull then catches.
			Case_v2 model = CaseModule(Module.ModuleType.CaseModule_v2, "SummariesCase_v2.xml").deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as Case_v2;
			Assert.NotNull(model);
			Assert.Equal(new string[] { "Start", "Wrap" }, model.iSections.Select(s => s.Name).ToArray());
			Assert.Equal(new string[] { "Intro", "History", "Summary" }, model.iPages.Select(p => p.Name).ToArray());
			model.CurrentTrackID = "v2_short";	// the track the track group names (CyviNia.setTracks)
			// Setting the track changes which sections iSections lists.
			Assert.Equal(new string[] { "Only" }, model.iSections.Select(s => s.Name).ToArray());
			// The standard track is set before opening; WrapSection below comes from it.
			model.CurrentTrackID = "v2_standard";
			OpenInstead(cyvinia, model);
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the v2 case did not open\n" + Tree(Top()) + Log());
			ClickShown("WrapSection");
			ClickShown("SummaryEntryButton");
			Assert.True(StepUntil(() => Shown("CaseSummaryV2") != null), "the v2 summary did not open\n" + Tree(Top()) + Log());

			Assert.Null(Shown("SubmitButton"));
			Answer("FindingsField", "Sodium 121, confused");
			Assert.Null(Shown("FindingsHelp"));
			Assert.NotNull(Shown("CareHelp"));
			Assert.Null(Shown("SubmitButton"));	// the second answer is still empty
			Answer("CareField", "Saline, slowly");
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));
			Answer("CareField", " or not");	// locked once sent
			Assert.Equal("Saline, slowly", Text(Shown("CareField")));
			// Received() holds everything sent so far, so both the metric ID and the answer text
			// are looked for.
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.summary.casev2") && sable.Received().Contains("Saline, slowly")), "no summary metric\n" + Log());
			// The JSON body escapes the newline between title and answer, so it arrives as
			// Findings:\nSodium 121, confused; the C# "\\n" matches that backslash and n.
			Assert.Contains("Findings:\\nSodium 121, confused", sable.Received());
		}

		[Fact]
		public void CaseV3ReadsItsPagesFromTheirFilesItsSummaryV3ShowsTheTutorialSendsTheAnswersAndSavingWritesThePageFile()
		{
			CyviNia cyvinia = OpenCase("student3");
			Module module = CaseModule(Module.ModuleType.CaseModule_v3, "SummariesCase_v3.xml");
			Case_v3 model = module.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as Case_v3;
			Assert.NotNull(model);
			Assert.Equal(new string[] { "Intro", "Summary" }, model.iPages.Select(p => p.Name).ToArray());
			// The v3 model's page is a PageRef to a PageFileInfo; the casts throw for any other
			// shape.
			PageFileInfo file = (PageFileInfo)((PageRef)model.iPages[1]).Page;
			Assert.IsType<CaseSummaryModel_v3>(file.Page);	// read from its own file
			OpenInstead(cyvinia, model);
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "the v3 case did not open\n" + Tree(Top()) + Log());
			ClickShown("WrapSection");
			ClickShown("SummaryEntryButton");
			Assert.True(StepUntil(() => Shown("CaseSummaryV3") != null), "the v3 summary did not open\n" + Tree(Top()) + Log());

			// the tutorial: the fill label grows in after 2 s and shows its comment; typing puts it away
			Assert.False(Shown("FillLabel").getWindowByName("Comment").Show);
			Assert.True(StepUntil(() => Shown("FillLabel") != null && Shown("FillLabel").getWindowByName("Comment").Show), "no fill tutorial\n" + Tree(Top()));
			Answer("CauseField", "Water");
			Assert.Null(Shown("FillLabel"));
			Assert.Null(Shown("SendButton"));
			Answer("WatchField", "Na");	// under five letters
			Assert.Null(Shown("SendButton"));
			// Typed after "Na", so the answer becomes "Na every 4 h" (read back below) and passes
			// the five letters.
			Answer("WatchField", " every 4 h");	// typed on after it
			ClickShown("SendButton");
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.summary.casev3") && sable.Received().Contains("Cause:\\nWater")), "no summary metric\n" + Log());
			// Answering marks the page file unsaved; serializeModel clears the mark.
			Assert.True(file.Touched_Unsaved);

			// saving writes the opened pages into their files in the save folder, then the module; both read back from there
			string save = Path.Combine(dir, "save");
			Directory.CreateDirectory(Path.Combine(save, "BookEditor", "Resources", "Configs", "SummariesCasePages"));
			module.DirectoryPath = save;
			module.serializeModel();
			Assert.False(file.Touched_Unsaved);
			Assert.True(File.Exists(Path.Combine(save, "BookEditor", "Resources", "Configs", "SummariesCasePages", "v3_summary.xml")));
			Assert.True(File.Exists(Path.Combine(save, "BookEditor", "Resources", "Configs", "SummariesCasePages", "v3_intro.xml")));	// opened too
			Case_v3 saved = module.deserializeModel(cauSerializer.DeserializeMode.File) as Case_v3;
			CaseSummaryModel_v3 summary = (CaseSummaryModel_v3)((PageFileInfo)((PageRef)saved.iPages[1]).Page).Page;
			// Both answers come back from the saved files, in field order.
			Assert.Equal(new string[] { "Water", "Na every 4 h" }, summary.textAnswers.ToArray());
			Assert.True(summary.isCompleted);
		}

		// Builds a tester scene as the boot does; the editor's working folder and the level loader it sets are put back after
		// its start.
		cuiWindowManager_Unity Tester(string scene)
		{
			string cwd = Directory.GetCurrentDirectory();
			string data = Path.Combine(Host.DataPath, "Data");	// its Temp folder beside the data then stays in the test's folder
			Directory.CreateDirectory(data);
			// DataPath moves to Data, so server.conf is copied there for the scene to find.
			File.Copy(Path.Combine(Host.DataPath, "server.conf"), Path.Combine(data, "server.conf"));
			Host.DataPath = data;
			try
			{
				cuiWindowManager_Unity mgr = Boot.Scenes.Build(scene);
				Host.RunFrames(20);	// the testers open their page after 15 frames
				return mgr;
			}
			finally
			{
				// Put back even when Build throws: the working directory is process-wide and would
				// carry into later tests.
				Directory.SetCurrentDirectory(cwd);
			}
		}

		/// <summary>
		/// Clicks by screen coordinates, for the tester's buttons, which are found here by no
		/// window name.
		/// </summary>
		static void ClickGUI(float x, float y)
		{
			Host.Click(x, y);
			Host.RunFrames(2);
		}

		[Fact]
		public void CasePageTesterOpensItsPageStartsItsBlocksSavesTheCaseAndLoadsItBack()
		{
			Tester("casetester");
			Assert.True(StepUntil(() => Shown("CaseLabs") != null), "the tester did not open Labs\n" + Tree(Top()) + Log());
			ClickShown("DoneButton");	// the page's block
			Assert.True(StepUntil(() => Log().Contains("Block Message Received")), "the block did not start\n" + Log());

			// The Temp folder beside Data: with DataPath dir/Data this is dir/Temp/case.xml.
			string saved = Path.Combine(Path.GetDirectoryName(Host.DataPath), "Temp", "case.xml");
			ClickGUI(250, 12);	// Save Case
			Assert.True(File.Exists(saved), "no saved case\n" + Log());
			Assert.Contains("CaseLabs.xml", File.ReadAllText(saved));
			// Pointing the saved case at another page shows that Load takes the page from the
			// file.
			File.WriteAllText(saved, File.ReadAllText(saved).Replace("Layouts/CasePages/CaseLabs.xml", "Layouts/CasePages/CaseHistory.xml"));
			ClickGUI(350, 12);	// Load Case: the page of the file
			Assert.True(StepUntil(() => Shown("CaseHistory") != null), "the loaded case was not shown\n" + Tree(Top()) + Log());
			Assert.Null(Shown("CaseLabs"));
		}

		[Fact]
		public void GuidePageTesterOpensItsPageSavesTheGuideAndLoadsItBack()
		{
			Tester("guidetester");
			Assert.True(StepUntil(() => Shown("GuideTreatment") != null), "the tester did not open the guide page\n" + Tree(Top()) + Log());

			string saved = Path.Combine(Path.GetDirectoryName(Host.DataPath), "Temp", "guide.xml");
			ClickGUI(250, 12);	// Save Guide
			Assert.True(File.Exists(saved), "no saved guide\n" + Log());
			CyleTia.Guide.Guide guide = cauSerializer.deserializeFromFile<CyleTia.Guide.Guide>(saved);
			// Only the first three page names are compared.
			Assert.Equal(new string[] { "Welcome", "Solutions", "Treatment" }, guide.Sections.SelectMany(s => s.Pages).Select(p => p.Name).Take(3).ToArray());
			// As with the case: the file is changed so that Load must show GuideWelcome.
			File.WriteAllText(saved, File.ReadAllText(saved).Replace("GuidePages/GuideTreatment.xml", "GuidePages/GuideWelcome.xml"));
			ClickGUI(350, 12);	// Load Guide: the page of the file
			Assert.True(StepUntil(() => Shown("GuideWelcome") != null), "the loaded guide was not shown\n" + Tree(Top()) + Log());
			Assert.Null(Shown("GuideTreatment"));
		}
	}
}
