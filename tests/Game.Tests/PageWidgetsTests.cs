using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using Castle.Generics;
using Castle.Units;
using CyleTia;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The pop-up and table widgets on the pages of the case's Displays section, driven through the `case` scene.
	[Collection("Host")]
	public class PageWidgetsTests : CaseSceneTests
	{
		public PageWidgetsTests(SableServerFixture sable) : base(sable, "PageWidgetsTests_")
		{
		}

		// Opens the case and a page of its Displays section through the progress bar.
		CyviNia OpenDisplays(string entry)
		{
			CyviNia cyvinia = OpenCase("student3");
			// the pop-up is dismissed first, so the progress bar can be clicked.
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			ClickShown("DisplaysSection");
			ClickShown(entry);
			// CaseDisplays appears once the page has opened; on a timeout the message carries the
			// window tree and the log.
			Assert.True(StepUntil(() => Shown("CaseDisplays") != null), entry + " did not open\n" + Tree(Top()) + Log());
			return cyvinia;
		}

		static T WidgetOf<T>(CyviNia cyvinia, string page, string uid) where T : Widget
		{
			iUnitModel unit;
			Assert.True(((ModuleModel)cyvinia.casestudy).tryGetUnit(page, out unit), "no page " + page);
			return (T)unit.getWidgetByUID(uid);
		}

		static cuiWindow Window(string path)
		{
			return Top().getWindowByPath(path, true, false);
		}

		static bool IsShown(string path)
		{
			cuiWindow w = Window(path);
			// a window found in the tree is not enough; it must also be among the visible windows.
			return w != null && Visible(Top()).Contains(w);
		}

		[Fact]
		public void PopUpV2ShowsOnItsConditionsAnimatesHidesOnceAndStaysHiddenAfterwards()
		{
			CyviNia cyvinia = OpenDisplays("HintsEntryButton");
			PopUpWidget_v2 hint = WidgetOf<PopUpWidget_v2>(cyvinia, "hints", "hintPopup");
			Assert.False(IsShown("HintPopup"));
			Assert.False(IsShown("NotePopup"));

			ClickShown("HintButton");
			Assert.True(StepUntil(() => IsShown("HintPopup")), "the hint did not show\n" + Tree(Top()));
			Vector2i full = new Vector2i(340, 140);
			// checked before any frame is stepped, while the pop-up is still smaller than its full
			// 340 x 140.
			Assert.NotEqual(full, Window("HintPopup").Size);	// it grows in
			Assert.True(StepUntil(() => Window("HintPopup").Size == full), "the hint did not grow to its size: " + Window("HintPopup").Size);
			Assert.False(IsShown("NotePopup"));	// AND: the source is not seen yet

			ClickShown("SourceButton");
			Assert.True(StepUntil(() => IsShown("NotePopup")), "the note did not show once both were clicked");

			// the close button only shows once the grow animation ends, so it cannot be clicked
			// earlier.
			Assert.True(StepUntil(() => IsShown("HintPopup:CloseButton")));	// the labels and buttons show at the end of the animation
			Click(Window("HintPopup:CloseButton"));
			Assert.True(StepUntil(() => !IsShown("HintPopup")), "the hint did not hide");
			Assert.True(hint.isDone);
			// the Done event has to travel to the page block, which then shows the alert, so it is
			// waited for.
			Assert.True(StepUntil(() => Shown("PopupAlert") != null), "Done did not reach the page block\n" + Log());
			Assert.Equal("Hint read: the notes are open.", Text(Shown("PopupAlert").getWindowByName("Message")));

			ClickShown("HintButton");	// show once: no second showing
			// 20 frames give a new showing time to start, so its absence means none began.
			Host.RunFrames(20);
			Assert.False(IsShown("HintPopup"));
			Assert.False(IsShown("WarningPopup"));

			Click(Window("NotePopup:CloseButton"));
			Assert.True(StepUntil(() => !IsShown("NotePopup")));
			ClickShown("SourceButton");	// hiding prevents a new show, though the note may show more than once
			ClickShown("HintButton");
			Host.RunFrames(20);
			Assert.False(IsShown("NotePopup"));

			ClickShown("AlarmButton");	// the alarm: the warning's layout, shown and hidden by its own conditions
			Assert.True(StepUntil(() => IsShown("WarningPopup")), "the alarm did not show");
			Click(Window("WarningPopup:CloseButton"));
			Assert.True(StepUntil(() => !IsShown("WarningPopup")), "the alarm did not hide");
		}

		[Fact]
		public void PopUpV1ShowsWhenAllItsEventsFiredHidesOnAnyAndDismissesAfterItsDelay()
		{
			CyviNia cyvinia = OpenDisplays("NotesEntryButton");
			PopUpWidget legend = WidgetOf<PopUpWidget>(cyvinia, "notes", "legendPopup");
			PopUpWidget warning = WidgetOf<PopUpWidget>(cyvinia, "notes", "warningPopup");
			Host.RunFrames(20);
			Assert.False(IsShown("WarningPopup"));	// it waits for the alarm

			ClickShown("SourceButton");
			Host.RunFrames(20);
			Assert.False(IsShown("LegendPopup"));	// AND: the hint is not clicked yet
			ClickShown("HintButton");
			Assert.True(StepUntil(() => IsShown("LegendPopup")), "the legend did not show once both were clicked");
			Assert.NotEqual(new Vector2i(340, 140), Window("LegendPopup").Size);	// it grows in
			Assert.True(StepUntil(() => Window("LegendPopup").Size == new Vector2i(340, 140)));

			bool legendDone = false;
			// subscribed before the close, so the Done event cannot fire unheard.
			legend.Done.onFire += delegate(ObservableEventBase e) { legendDone = true; };
			Assert.True(StepUntil(() => IsShown("LegendPopup:CloseButton")));	// the labels and buttons show at the end of the animation
			Click(Window("LegendPopup:CloseButton"));
			Assert.True(StepUntil(() => !IsShown("LegendPopup")), "the legend did not hide");
			Assert.True(legendDone);
			Assert.True(legend.isDone);
			ClickShown("HintButton");	// show once
			ClickShown("SourceButton");
			Host.RunFrames(20);
			Assert.False(IsShown("LegendPopup"));

			// the alarm shows the warning; its dismiss waits Hide_BlockForSec, then hides and is done
			ClickShown("AlarmButton");
			Assert.True(StepUntil(() => IsShown("WarningPopup:CloseButton")), "the warning did not show");
			Assert.Equal(new Vector2i(340, 140), Window("WarningPopup").Size);
			bool warningDone = false;
			warning.Done.onFire += delegate(ObservableEventBase e) { warningDone = true; };
			Click(Window("WarningPopup:CloseButton"));
			// checked straight after the click: the dismiss is delayed, so the warning still shows
			// and Done has not fired.
			Assert.True(IsShown("WarningPopup"));
			Assert.False(warningDone);
			Assert.True(StepUntil(() => warningDone && !IsShown("WarningPopup")), "the warning did not hide after its delay");
		}

		static bool LabelShown(Castle.Table table, int column, int row)
		{
			// CellArray is indexed [column, row]; row 0 is the header.
			return Visible(Top()).Contains(table.CellArray[column, row].getWindowByName("Label"));
		}

		[Fact]
		public void TablesShowTheirValuesRevealCellsOnTimeAndTakeTheColourSchemes()
		{
			CyviNia cyvinia = OpenDisplays("TablesEntryButton");
			TableWidget_v2 sodium = WidgetOf<TableWidget_v2>(cyvinia, "tables", "sodiumTable");
			TableWidget lab = WidgetOf<TableWidget>(cyvinia, "tables", "labTable");
			Assert.Equal(new string[] { "TableGrey", "RiverBlue", "RiverCyan", "PurpleWell", "OrangeGround", "LeafGreen" }, sodium.Colors);	// Configs/ColorScheme.xml
			Assert.Contains("LeafGreen", lab.Colors);	// v1: its own colours

			// v1: shown at once with its values
			Assert.True(IsShown("LabTable"));
			Assert.Equal("118 mmol/L", Text(lab.table.CellArray[1, 1].getWindowByName("Label").getWindowByName("Value")));
			Assert.True(LabelShown(lab.table, 1, 1));

			// v2: a pop-up that shows on its condition, every label shown by its data
			Assert.False(IsShown("SodiumTable"));
			ClickShown("TableButton");
			Assert.True(StepUntil(() => IsShown("SodiumTable")), "the table did not show");
			Assert.Equal("513", Text(sodium.table.CellArray[1, 1].getWindowByName("Label").getWindowByName("Value")));
			Assert.True(LabelShown(sodium.table, 1, 0) && LabelShown(sodium.table, 1, 1) && LabelShown(sodium.table, 2, 2));

			// timed reveal: one row of the column after another, the header left alone
			sodium.showContentColumns(1, false);
			// rows 1 and 2 of column 1 are hidden, while the header of row 0 keeps its label.
			Assert.False(LabelShown(sodium.table, 1, 1) || LabelShown(sodium.table, 1, 2));
			sodium.delayedShowContentColumns(1, true, 0.5f);
			Assert.True(StepUntil(() => LabelShown(sodium.table, 1, 1)), "the first row was not revealed");
			// the second row is still hidden while the first shows, so the rows come one after the
			// other.
			Assert.False(LabelShown(sodium.table, 1, 2));
			Assert.True(StepUntil(() => LabelShown(sodium.table, 1, 2)), "the second row was not revealed");
			Assert.True(LabelShown(sodium.table, 1, 0));

			// backgrounds: the whole column, header included
			sodium.showBackgroundColumns(2, false);
			// the header and the bottom cell of column 2 are hidden, and column 1 is left as it
			// was.
			Assert.False(Visible(Top()).Contains(sodium.table.CellArray[2, 0]) || Visible(Top()).Contains(sodium.table.CellArray[2, 2]));
			Assert.True(Visible(Top()).Contains(sodium.table.CellArray[1, 2]));
		}
	}
}
