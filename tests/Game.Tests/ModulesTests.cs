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
	// The modules the case-study player opens: glossary, guide, periodic table, the case pages' links and blocks,
	// driven through the `case` scene as CaseTests builds it, against the Sable stand-in.
	[Collection("Host")]
	public class ModulesTests : CaseSceneTests
	{
		public ModulesTests(SableServerFixture sable) : base(sable, "ModulesTests_")
		{
		}

		// The labels of the term buttons the glossary shows, top to bottom.
		static string[] Terms()
		{
			// Only visible buttons count, and they are sorted by screen y, so filtered-out terms
			// drop out and the order matches the screen.
			return Visible(Shown("TermGroup")).OfType<cuiRadioButton>().OrderBy(b => b.getScreenPos().y)
				.Select(b => Text(b.getWindowByName("Label"))).ToArray();
		}

		static cuiRadioButton TermButton(string term)
		{
			// First throws when no shown button has this label, which fails the test at the click.
			return Visible(Shown("TermGroup")).OfType<cuiRadioButton>().First(b => Text(b.getWindowByName("Label")) == term);
		}

		[Fact]
		public void GlossaryTabListsTermsAlphabeticallySearchFiltersClearRestoresAndATermShowsItsText()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("GlossaryTab");
			Assert.True(StepUntil(() => Shown("SimpleGlossaryView") != null), "no glossary\n" + Tree(Top()) + Log());
			Assert.Equal(new string[] { "Hypotonic", "Osmosis", "Sodium" }, Terms());
			// the glossary's first entry opens first
			Assert.True(StepUntil(() => Shown("GlossaryOsmosis") != null), "first term not shown\n" + Tree(Top()));
			Assert.Equal("Osmosis", Text(Shown("Guide.BodyText")));

			TypeInto(Shown("TextArea"), "so");	// the player's keyboard hands the text over on Return
			Host.PressKey(KeyCode.Return);
			// Two frames let the filter apply before the list is read.
			Host.RunFrames(2);
			Assert.Equal(new string[] { "Sodium" }, Terms());
			Click(TermButton("Sodium"));
			Assert.True(StepUntil(() => Shown("GlossarySodium") != null), "Sodium not shown\n" + Tree(Top()));
			Assert.Null(Shown("GlossaryOsmosis"));
			Assert.Equal("Sodium: the main solute outside the cells.", Text(Shown("GlossarySodium").getWindowByName("EntryBody")));

			ClickShown("clearSearchButton");
			Assert.Equal(new string[] { "Hypotonic", "Osmosis", "Sodium" }, Terms());
			// Clearing also empties the search field, not just the list.
			Assert.Equal("", Text(Shown("TextArea")));
		}

		// The page the guide shows.
		static string GuidePage()
		{
			cuiWindow area = Shown("ManualContentParent");
			// The shown page is the visible window whose parent is a "PageGroup." group. The
			// result is null while the guide is not open.
			cuiWindow page = area == null ? null : Visible(area).FirstOrDefault(w => w.Parent != null && w.Parent.Name.StartsWith("PageGroup."));
			return page == null ? null : page.Name;
		}

		[Fact]
		public void ManualTabOpensTheGuideNextPrevAcrossSectionsGuideLinkAndReturnToTheCase()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			// The tab must lie within the screen width, or the click below would land outside it.
			Assert.True(Shown("ManualTab").getScreenPos().x + Shown("ManualTab").Size.x <= Screen.width, "the Manual tab is off the screen");
			ClickShown("ManualTab");
			Assert.True(StepUntil(() => GuidePage() == "GuideWelcome"), "no guide\n" + Tree(Top()) + Log());
			// The first page offers no Previous button, and the case page is hidden while the
			// guide is open.
			Assert.Null(Shown("PreviousPage.cuiButton"));
			Assert.Null(Shown("CaseIntro"));

			ClickShown("NextPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "GuideSolutions"), "next: " + GuidePage() + "\n" + Tree(Top()));
			ClickShown("NextPage.cuiButton");	// the next section
			Assert.True(StepUntil(() => GuidePage() == "GuideTreatment"), "next section: " + GuidePage() + "\n" + Tree(Top()));
			ClickShown("PreviousPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "GuideSolutions"), "prev: " + GuidePage());
			ClickShown("PreviousPage.cuiButton");
			Assert.True(StepUntil(() => GuidePage() == "GuideWelcome"), "prev: " + GuidePage());

			// a guide:// link on the page
			ClickShown("ToTreatment");
			Assert.True(StepUntil(() => GuidePage() == "GuideTreatment"), "guide link: " + GuidePage() + "\n" + Log());

			// on through the Osmosis section to the last page, whose block (1 s) ends the guide: the guide's Case button
			// returns to the case
			foreach (string page in new string[] { "0cf6e0d7", "66dd0e76", "135c74ab" })
			{
				ClickShown("NextPage.cuiButton");
				Assert.True(StepUntil(() => GuidePage() == page), "next: " + GuidePage() + "\n" + Tree(Top()));
			}
			Assert.Null(Shown("NextPage.cuiButton"));	// the last page
			// The Manual tab stays Disabled until the last page's block (1 s) ends, so the test
			// waits for it to change.
			Assert.True(StepUntil(() => ((cuiButton)Visible(Shown("GlossaryManualGroup")).First(w => w.Name == "ManualTab")).State != cuiButton.ButtonState.Disabled), "the guide did not end");
			Click(Visible(Shown("GlossaryManualGroup")).First(w => w.Name == "ManualTab"));
			Assert.True(StepUntil(() => Shown("SimpleGuideView") == null && Shown("CaseIntro") != null), "not back in the case\n" + Tree(Top()));
		}

		// Opens the Labs page of the second section through the progress bar.
		static void OpenLabs()
		{
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("TreatmentSection");
			ClickShown("LabsEntryButton");
			Assert.True(StepUntil(() => Shown("CaseLabs") != null), "Labs did not open\n" + Tree(Top()) + Log());
		}

		[Fact]
		public void PeriodicTableLinkOnACasePageShowsTheElement()
		{
			OpenCase("student3");
			OpenLabs();
			Assert.Null(Shown("SimplePeriodicTableView"));
			ClickShown("SodiumElementLink");
			Assert.True(StepUntil(() => Shown("PeriodicNa") != null), "no periodic table entry\n" + Tree(Top()) + Log());
			Assert.NotNull(Shown("SimplePeriodicTableView"));
			Assert.Equal("Sodium (Na): atomic number 11, the main cation outside the cells.", Text(Shown("PeriodicNa").getWindowByName("EntryBody")));
			// Opening the table from a link also puts its tab in the Depressed state.
			Assert.Equal(cuiButton.ButtonState.Depressed, ((cuiButton)Top().getWindowByName("PeriodicTableTab")).State);
		}

		[Fact]
		public void CasePageLinksAndAnEventBlockUnlockTheNextPageWithAPopupAlert()
		{
			OpenCase("student3");
			OpenLabs();
			// Plan stays locked until the Labs page's block has run.
			Assert.Equal(cuiButton.ButtonState.Disabled, ((cuiButton)Shown("PlanEntryButton")).State);

			// glossary:// from a case page, then the glossary's close button
			ClickShown("HypotonicTermLink");
			Assert.True(StepUntil(() => Shown("GlossaryHypotonic") != null), "no glossary entry\n" + Tree(Top()));
			ClickShown("CloseButton");
			Assert.True(StepUntil(() => Shown("SimpleGlossaryView") == null), "glossary stayed open");

			// the page's block waits for its Done button, then unlocks the next page
			ClickShown("DoneButton");
			Assert.True(StepUntil(() => ((cuiButton)Shown("PlanEntryButton")).State != cuiButton.ButtonState.Disabled), "Plan stayed locked\n" + Log());
			Assert.True(StepUntil(() => Shown("PopupAlert") != null), "no pop-up alert\n" + Log());
			Assert.Equal("The care plan is open.", Text(Shown("PopupAlert").getWindowByName("Message")));

			// case://next, then page://history
			ClickShown("NextPageLink");
			Assert.True(StepUntil(() => Shown("CasePlan") != null), "case://next did not open Plan\n" + Tree(Top()));
			ClickShown("LabsEntryButton");
			Assert.True(StepUntil(() => Shown("CaseLabs") != null), "Labs did not open again");
			ClickShown("HistoryPageLink");
			Assert.True(StepUntil(() => Shown("CaseHistory") != null), "page://history did not open History\n" + Tree(Top()));
		}

		[Fact]
		public void CaseSummaryPageTakesAnAnswerAndSubmitSendsItAsAMetric()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("TreatmentSection");
			ClickShown("SummaryEntryButton");
			Assert.True(StepUntil(() => Shown("CaseSummary") != null), "Summary did not open\n" + Tree(Top()) + Log());
			Assert.Null(Shown("SubmitButton"));	// no answer yet

			TypeInto(Shown("TextField1"), "Low sodium, give saline slowly");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			Assert.Equal("Low sodium, give saline slowly", Text(Shown("TextField1")));
			// The placeholder text is hidden once an answer has been entered.
			Assert.Null(Shown("PlaceText"));
			ClickShown("SubmitButton");
			Assert.Null(Shown("SubmitButton"));	// answers are locked once sent
			Assert.True(StepUntil(() => sable.Received().Contains("osmosis.summary") && sable.Received().Contains("give saline slowly")), "no summary metric\n" + Log());
		}

		// Opens the Plan page: the Labs page's Done unlocks it.
		static void OpenPlan()
		{
			OpenLabs();
			ClickShown("DoneButton");
			Assert.True(StepUntil(() => ((cuiButton)Shown("PlanEntryButton")).State != cuiButton.ButtonState.Disabled), "Plan stayed locked\n" + Log());
			ClickShown("PlanEntryButton");
			Assert.True(StepUntil(() => Shown("CasePlan") != null), "Plan did not open\n" + Tree(Top()) + Log());
		}

		// The Treatment section's entry buttons, top to bottom.
		static string[] TreatmentEntries()
		{
			// Hidden entries are left out, and the rest are sorted by screen y.
			return Shown("TreatmentEntries").SubWindows.Where(w => w.Show).OrderBy(w => w.getScreenPos().y).Select(w => w.Name).ToArray();
		}

		static bool Highlighted(string entry)
		{
			cuiWindow h = Shown(entry).getWindowByName("highlightWindow");
			// A missing highlight window counts as not highlighted.
			return h != null && h.Show;
		}

		[Fact]
		public void PlanPageBlocksHighlightAnEntryAndMoveItToTheTopOfItsSection()
		{
			OpenCase("student3");
			OpenPlan();
			Assert.False(Highlighted("SummaryEntryButton"));
			Assert.Equal(new string[] { "LabsEntryButton", "PlanEntryButton", "SummaryEntryButton" }, TreatmentEntries());

			ClickShown("SalineButton");	// ProgressBarMessage: highlight Summary
			Assert.True(StepUntil(() => Highlighted("SummaryEntryButton")), "Summary not highlighted\n" + Tree(Top()) + Log());
			// Vitals comes before Weight because the reorder block waits for both of its events
			// (see the AND test below).
			ClickShown("VitalsButton");
			ClickShown("WeightButton");	// PageOrderMessage: Summary first in its section
			Assert.True(StepUntil(() => TreatmentEntries()[0] == "SummaryEntryButton"), "Summary not moved: " + string.Join(",", TreatmentEntries()) + "\n" + Log());
			Assert.Equal(new string[] { "SummaryEntryButton", "LabsEntryButton", "PlanEntryButton" }, TreatmentEntries());
		}

		[Fact]
		public void BlockUntilEventsWaitsForAllItsEventsWithAndForAnyWithOr()
		{
			OpenCase("student3");
			OpenPlan();
			// AND: one of the two events is not enough, not even twice
			ClickShown("WeightButton");
			ClickShown("WeightButton");
			// About 20 steps of at least 5 ms each give a wrongly fired block time to show before
			// the order is checked.
			for (int i = 0; i < 20; i++) { Host.Step(); Thread.Sleep(5); }
			Assert.Equal("LabsEntryButton", TreatmentEntries()[0]);
			ClickShown("VitalsButton");
			Assert.True(StepUntil(() => TreatmentEntries()[0] == "SummaryEntryButton"), "AND did not fire: " + string.Join(",", TreatmentEntries()));
			// OR: the second of its events alone is enough
			Assert.False(Highlighted("SummaryEntryButton"));
			ClickShown("WaterButton");
			Assert.True(StepUntil(() => Highlighted("SummaryEntryButton")), "OR did not fire\n" + Log());
		}

		[Fact]
		public void PopupAlertDismissHidesItAfterItsShowAnimationEnded()
		{
			OpenCase("student3");
			OpenLabs();
			ClickShown("DoneButton");
			Assert.True(StepUntil(() => Shown("PopupAlert") != null), "no pop-up alert\n" + Log());
			// the show animation (wall-clock driven) ends with the message and the button shown
			Assert.True(StepUntil(() => Shown("PopupAlert") != null && Shown("PopupAlert").getWindowByName("Dismiss.cuiButton").Show), "the pop-up alert did not open\n" + Tree(Top()));
			// This waits at least 300 ms so the dismiss lands after the show animation has ended.
			for (int i = 0; i < 30; i++) { Host.Step(); Thread.Sleep(10); }
			Click(Visible(Shown("PopupAlert")).First(w => w.Name == "Dismiss.cuiButton"));
			Assert.True(StepUntil(() => Shown("PopupAlert") == null), "the pop-up alert stayed\n" + Tree(Top()) + Log());
			// This watches for at least 1 s that the alert does not reappear.
			for (int i = 0; i < 100; i++) { Host.Step(); Thread.Sleep(10); }
			Assert.True(Shown("PopupAlert") == null, "the pop-up alert came back\n" + Tree(Top()) + Log());
		}
	}
}
