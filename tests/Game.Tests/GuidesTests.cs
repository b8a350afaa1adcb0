using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using Castle.Units;
using Castle.Utilities;
using CyleTia;
using CyleTia.Configuration;
using CyleTia.Guide;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The other guides and glossaries: the guide with a legend (GuideWithLegendView, LegendWidget),
	// the tracked guides Guide_v2 / Guide_v3 loaded by module type (opened in the case as the boot's --guide opens them), the
	// guide layouts chosen by the aspect setting, the deprecated glossary models and the global Glossary panel.
	[Collection("Host")]
	public class GuidesTests : CaseSceneTests
	{
		public GuidesTests(SableServerFixture sable) : base(sable, "GuidesTests_")
		{
		}

		/// <summary>
		/// Reads a guide model of the given module type from a resource. Gives null when the file's
		/// model is not of that type or is no iGuide.
		/// </summary>
		static iGuide LoadGuide(Module.ModuleType type, string path)
		{
			Module m = new Module(type, "TestGuide");
			m.PathToModelXML = path;
			return m.deserializeModel(cauSerializer.DeserializeMode.Resource) as iGuide;
		}

		// The page the guide shows.
		static string GuidePage()
		{
			cuiWindow area = Shown("ManualContentParent");
			// The page is the first visible window whose parent is a "PageGroup." group. Null
			// while the manual area is hidden, so StepUntil can poll before the guide opens.
			cuiWindow page = area == null ? null : Visible(area).FirstOrDefault(w => w.Parent != null && w.Parent.Name.StartsWith("PageGroup."));
			return page == null ? null : page.Name;
		}

		// The segments a legend window shows.
		static string[] Segments(string window)
		{
			// Strips the eight-character "Segment " prefix, so "Segment 2" gives "2".
			return Visible(Shown(window)).Where(w => w.Name.StartsWith("Segment ")).Select(w => w.Name.Substring(8)).ToArray();
		}

		static string[] Filters(string window)
		{
			// Each filter is read as segment and name, so "filter chemical" under "Segment 0"
			// gives "0:chemical". The parent must carry the same eight-character prefix.
			return Visible(Shown(window)).Where(w => w.Name.StartsWith("filter ")).Select(w => w.Parent.Name.Substring(8) + ":" + w.Name.Substring(7)).ToArray();
		}

		[Fact]
		public void AGuideWithALegendOpensInTheLegendViewWhosePagesUnlockSegmentsAndFiltersWithFullAndPopOutLegends()
		{
			// Set before the case opens, so the case's Manual tab shows this guide.
			Boot.Program.LoadInstead(Module.ModuleType.GuideModule, "BookEditor/Resources/Configs/guide_v2.xml");	// boot case --guide <the same>
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("ManualTab");
			Assert.True(StepUntil(() => GuidePage() == "LegendWater"), "no legend guide\n" + Tree(Top()) + Log());
			Assert.IsType<GuideWithLegendView>(GuideController.guideView);
			// the mini legend sits in the corner the Native layout leaves beside its progress bar
			cuiWindow mini = Shown("legend mini window");
			cuiWindow bar = Shown("ProgressBarParent");
			// The mini legend must lie right of the progress bar and end within the screen height.
			Assert.True(mini.Size.x > 50 && mini.getScreenPos().x >= bar.getScreenPos().x + bar.Size.x && mini.getScreenPos().y + mini.Size.y <= Screen.height, "mini legend at " + mini.ScreenPos + " " + mini.Size);
			Assert.Equal(new string[] { "0" }, Segments("legend mini window"));
			Assert.Null(Shown("legend parent"));

			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "LegendSodium"), "next: " + GuidePage());
			// Each page unlocks one more segment; the first page showed only 0.
			Assert.Equal(new string[] { "0", "1" }, Segments("legend mini window"));

			// a click on the mini legend shows the full legend: the unlocked segments with the filter the page turned on
			Click(mini);
			Assert.NotNull(Shown("legend display"));
			Assert.Equal(new string[] { "0", "1" }, Segments("legend display"));
			Assert.Equal(new string[] { "0:chemical", "1:chemical" }, Filters("legend display"));
			Assert.Null(Shown("BioToggle"));	// no biological label shown yet
			ClickShown("ChemToggle");	// turns the chemical filter off
			// Both segments carry the same chemical filter, so one toggle clears both and a second
			// puts them back.
			Assert.Empty(Filters("legend display"));
			ClickShown("ChemToggle");
			Assert.Equal(new string[] { "0:chemical", "1:chemical" }, Filters("legend display"));

			// the pop-out legend, and from its mini legend back to the full legend
			ClickShown("Button - Popout");
			Assert.NotNull(Shown("pop out legend"));
			// Opening the pop-out closes the full legend, and its mini legend does the reverse
			// below.
			Assert.Null(Shown("legend display"));
			Assert.Equal(new string[] { "0", "1" }, Segments("PullOutSegments"));
			Click(Shown("popout mini legend"));
			Assert.NotNull(Shown("legend display"));
			Assert.Null(Shown("pop out legend"));

			// the next page (the next section) closes the legend and unlocks the third segment; its state turns the biological
			// filter on and leaves the chemical one as it was
			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "LegendCells"), "next section: " + GuidePage() + "\n" + Tree(Top()));
			Assert.Null(Shown("legend parent"));
			Assert.Equal(new string[] { "0", "1", "2" }, Segments("legend mini window"));
			Click(Shown("legend mini window"));
			Assert.Equal(new string[] { "0:chemical", "1:chemical", "2:biological" }, Filters("legend display"));
			Assert.NotNull(Shown("BioToggle"));
			Assert.True(StepUntil(() => GuideController.guideView.CurrentGuide.Completed), "the last page did not end the guide");	// its 1 s end block
		}

		[Fact]
		public void TrackedGuidesLoadByModuleTypeTheV3PagesFromTheirFilesAndTheLayoutFollowsTheAspectSetting()
		{
			Boot.Program.LoadInstead(Module.ModuleType.GuideModule, "BookEditor/Resources/Configs/guide_v3.xml");	// boot case --guide <the same>
			CyviNia cyvinia = OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up

			iGuide v2 = LoadGuide(Module.ModuleType.GuideModule_v2, "BookEditor/Resources/Configs/guide_v2.xml");
			Assert.IsType<Guide_v2>(v2);
			Assert.Equal(new string[] { "Water", "Sodium", "Cells" }, v2.iPages.Select(p => p.Name).ToArray());
			Assert.Equal(new string[] { "Solutes", "Cells" }, v2.iSections.Select(s => s.Name).ToArray());
			// a module type that does not match the file's model gives no model
			Assert.Null(LoadGuide(Module.ModuleType.GuideModule_v2, "BookEditor/Resources/Configs/guide_v3.xml"));

			iGuide v3 = cyvinia.guide;
			Assert.IsType<Guide_v3>(v3);
			Assert.Equal(new string[] { "Intro", "Steps" }, v3.iPages.Select(p => p.Name).ToArray());
			Assert.Equal("BookEditor/Resources/Layouts/GuidePages/Guide3Steps.xml", v3.iPages[1].LayoutPath);	// read from GuideV3/Steps.xml
			Assert.Null(v3.legend);

			// the v3 guide prefers 16:9: opened from the case it shows its file pages in the 16:9 layout
			ClickShown("ManualTab");
			Assert.True(StepUntil(() => GuidePage() == "Guide3Intro"), "no v3 guide\n" + Tree(Top()) + Log());
			Assert.Equal(typeof(SimpleGuideView), GuideController.guideView.GetType());
			// 1024 by 576 is the 16:9 background, though no aspect setting was changed here.
			Assert.Equal(new Vector2i(1024, 576), Shown("SimpleGuideView").getWindowByName("PageBackgroundWindow").Size);	// over the case, which stays shown
			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "Guide3Steps"), "next: " + GuidePage());
			Assert.True(StepUntil(() => v3.Completed), "the last page did not end the guide");	// its 1 s end block
			ClickShown("ManualTab");	// the case's Manual tab then returns to the case
			Assert.True(StepUntil(() => Shown("SimpleGuideView") == null), "the guide stayed open\n" + Log());

			// each aspect setting takes its layout from the project's guide-view configuration
			Dictionary<SimpleGuideView.SupportedAspectRatio, Vector2i> backgrounds = new Dictionary<SimpleGuideView.SupportedAspectRatio, Vector2i>();
			foreach (SimpleGuideView.SupportedAspectRatio ratio in Enum.GetValues(typeof(SimpleGuideView.SupportedAspectRatio)))
				backgrounds[ratio] = new SimpleGuideView(ratio).TopWindow.getWindowByName("PageBackgroundWindow").Size;
			Assert.Equal(new Vector2i(1024, 736), backgrounds[SimpleGuideView.SupportedAspectRatio.Native]);
			Assert.Equal(new Vector2i(1024, 576), backgrounds[SimpleGuideView.SupportedAspectRatio.AspectRatio16x9]);
			Assert.Equal(new Vector2i(803, 730), backgrounds[SimpleGuideView.SupportedAspectRatio.LayoutCreator_11x10]);
			Assert.Equal(new Vector2i(1024, 736), backgrounds[SimpleGuideView.SupportedAspectRatio.FullScreen]);

			// a configuration for the running platform comes before the one for all platforms
			Project project = EditorProjectController.CurrentProject;
			ProjectConfiguration[] configs = project.Configs;
			try
			{
				GuideViewConfiguration mine = new GuideViewConfiguration("BookEditor/Resources/Layouts/GuideView/Default/SimpleGuideView_11x10.xml", "", "", "");
				mine.Platforms = new RuntimePlatform[] { Application.platform };
				// The platform entry is appended last, so it wins because of its platform, not its
				// place.
				project.Configs = configs.Concat(new ProjectConfiguration[] { mine }).ToArray();
				Assert.Equal(new Vector2i(803, 730), new SimpleGuideView(SimpleGuideView.SupportedAspectRatio.Native).TopWindow.getWindowByName("PageBackgroundWindow").Size);
			}
			finally
			{
				// Later tests share the project, so its configurations are put back even when an
				// assertion fails.
				project.Configs = configs;
			}
		}

		[Fact]
		public void DeprecatedGlossaryModelsLoadFromTheirOwnXmlNamesAndAddALinkTextForEachEntry()
		{
			CyleTia.Deprecated.References.Glossary deprecated = cauSerializer.deserialize<CyleTia.Deprecated.References.Glossary>(cauSerializer.DeserializeMode.Resource, "BookEditor/Resources/Configs/glossary_deprecated.xml");
			Assert.NotNull(deprecated);
			Assert.Equal(new string[] { "Osmosis", "Sodium" }, deprecated.iEntries.Select(e => e.Name).ToArray());
			deprecated.init();
			// init registers one link text per entry. The key is the lower-cased name, and the
			// text wraps the name in the colour and a glossary link.
			Assert.Equal("<color val=\"#ff9600\"><a val=\"glossary://sodium\">Sodium</a></color>", dtManager.getDTManager().getText("GlossaryLink.sodium").RawValue);

			CyleTia.Glossary.Glossary first = cauSerializer.deserialize<CyleTia.Glossary.Glossary>(cauSerializer.DeserializeMode.Resource, "BookEditor/Resources/Configs/glossary_v0.xml");
			Assert.NotNull(first);
			Assert.Equal(new string[] { "Osmosis", "Sodium" }, first.iEntries.Select(e => e.Name).ToArray());
			// each model reads only its own root element: the live glossary's file is none of theirs
			Assert.Null(cauSerializer.deserialize<CyleTia.Deprecated.References.Glossary>(cauSerializer.DeserializeMode.Resource, "BookEditor/Resources/Configs/glossary_v0.xml"));
			Assert.Null(cauSerializer.deserialize<CyleTia.Glossary.Glossary>(cauSerializer.DeserializeMode.Resource, "BookEditor/Resources/Configs/glossary.xml"));
			Assert.NotNull(cauSerializer.deserialize<CyleTia.References.Glossary>(cauSerializer.DeserializeMode.Resource, "BookEditor/Resources/Configs/glossary.xml"));
		}

		[Fact]
		public void GlobalGlossaryPanelListsItsEntriesAndASecondClickOrAKeywordShowsTheDefinition()
		{
			GameObject gui = new GameObject("Castle.Instance");
			cuiWindowManagerMulti_Unity3DOrtho mgr = gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			Host.Step();
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor/Resources/Layouts/GlossaryPanel.xml");
			cuiWindow top = reader.getTopWindow();
			mgr.getTopWindow().addSubWindow(top);
			global::Glossary panel = new global::Glossary(top);
			panel.addEntry("Osmosis", "Water moving across a membrane.");
			panel.addEntry("Sodium", dtText.makeText("Glossary.Panel.Sodium", "The main solute outside the cells."));
			panel.addKeyword("salt", "Sodium");
			Host.RunFrames(3);

			// Sorted top to bottom by screen y, so the order check does not rest on child order.
			cuiRadioButton[] terms = Visible(Shown("TermScrollWindow")).OfType<cuiRadioButton>().OrderBy(b => b.getScreenPos().y).ToArray();
			Assert.Equal(new string[] { "Osmosis", "Sodium" }, terms.Select(b => Text(b.getWindowByName("TermText"))).ToArray());
			Assert.True(terms[0].getScreenPos().y + terms[0].Size.y <= terms[1].getScreenPos().y, "the terms overlap");

			Click(terms[1]);	// a click selects the term (the radio button sends its release on the second click), a second opens it
			Assert.NotEqual("Sodium", Text(Shown("DefinitionTitle")));
			Click(terms[1]);
			Assert.Equal("Sodium", Text(Shown("DefinitionTitle")));
			Assert.Equal(new string[] { "The main solute outside the cells." }, Visible(Shown("DefinitionTextFrame")).OfType<cuiLabel>().Select(l => Text(l)).ToArray());
			// The current term is kept in lower case.
			Assert.Equal("sodium", panel.CurrentTerm);
			Click(terms[0]);
			Click(terms[0]);
			Assert.Equal("Osmosis", Text(Shown("DefinitionTitle")));
			Assert.Equal(new string[] { "Water moving across a membrane." }, Visible(Shown("DefinitionTextFrame")).OfType<cuiLabel>().Select(l => Text(l)).ToArray());

			// a keyword finds its term; an unknown term falls back to the first entry
			panel.openEntry("Salt");
			// Keywords match regardless of case: "salt" was added and "Salt" is asked for.
			Assert.Equal("Sodium", Text(Shown("DefinitionTitle")));
			panel.openEntry("potassium");
			Assert.Equal("Osmosis", Text(Shown("DefinitionTitle")));
		}
	}
}
