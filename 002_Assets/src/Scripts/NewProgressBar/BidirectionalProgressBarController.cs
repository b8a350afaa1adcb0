/*
 * Gives a progress bar a second level: each section gets a row of radio-button entries, shown in a
 * scrolling entry area beside the bar. createSectionEntries builds one unparented group per
 * section from XML layouts and records it in SectionEntries. UnfoldMenu swaps which group is
 * attached to the entry area. focusEntry and the click handlers move one shared selection border
 * onto the pressed entry and pass a release on to onPageClick. The entry area is built lazily, so
 * reading EntryArea may create it.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using System.Collections.Generic;
using System;

namespace ProgressBar{
	public class BidirectionalProgressBarController : ProgressBarController {

		private cuiScrollingWindow entryArea;
		private cuiWindow selectionBorder;

		private string selectionBorderColor = "0x515151";
		/// <summary>
		/// Fraction of the group width per entry; entries sit side by side, so 0.2 puts them at x =
		/// 0, 0.2, 0.4 and so on.
		/// </summary>
		private float entryRelativeWidth = .2f;
		/// <summary>
		/// A section passed twice replaces its earlier group here, but the old group stays alive.
		/// </summary>
		public Dictionary<Section, cuiRadioButtonGroup> SectionEntries = new Dictionary<Section, cuiRadioButtonGroup>();

		/// <summary>
		/// Null until UnfoldMenu finds a matching section; focusEntry and onClickEntry read it
		/// without a check.
		/// </summary>
		protected cuiRadioButtonGroup currentEntryGroup;

		public String EntrySelectionBorderColor {
			get {
				return this.selectionBorderColor;
			}
			set {
				this.selectionBorderColor = value;

				// Repaints the strips the constructor added to the border.
				foreach (cuiColorWindow colWin in this.selectionBorder.getAllSubWindowsByType<cuiColorWindow>()) {
					colWin.ResourcePath = value;
				}
			}
		}

		public cuiScrollingWindow EntryArea {
			get {
				// Built on first read, including from the RelativeWidth setter, so the area always
				// takes the bar's current width and alignment.
				if (this.entryArea == null) {
					this.entryArea = cuiScrollingWindow.makeScrollingWindow (null, "ProgressBar.EntryArea");
					this.entryArea.RelativeSize = new Vector2f (1f - this.RelativeWidth, 0.2f);
					this.entryArea.Show = true;
					this.entryArea.AutoScrollSize = true;
					this.entryArea.AutoScrollSizeRecursive = true;

					// entryArea is already assigned here, so updateSideAlignment's reads of
					// EntryArea do not build a second area.
					updateSideAlignment ();
				}

				return this.entryArea;
			}
		}

		public virtual float EntryRelativeWidth {
			get {
				return this.entryRelativeWidth;
			}
			set {
				this.entryRelativeWidth = value;

				// Reflows existing entries: each row restarts at x = 0 and advances by the new
				// width, so 0.25 gives 0, 0.25, 0.5, 0.75.
				foreach (cuiRadioButtonGroup sectionEntry in this.SectionEntries.Values) {
					float x = 0;
					foreach (cuiWindow entry in sectionEntry.SubWindows) {
						entry.RelativeSize = new Vector2f (EntryRelativeWidth, 1f);
						entry.RelativePos = new Vector2f (x, 0f);
						x += entry.RelativeSize.x;
					}
				}
			}
		}

		public override float RelativeWidth {
			get {
				return base.RelativeWidth;
			}
			set {
				base.RelativeWidth = value;
				// The entry area fills what the bar leaves, e.g. bar width 0.3 gives 0.7.
				this.EntryArea.RelativeSize = new Vector2f (1f - value, 0.15f);
				updateSideAlignment ();
			}
		}

		public void focusEntry(string UID){
			// Clears the previous selection before pressing the match.
			foreach (cuiRadioButton selSec in this.currentEntryGroup.RadioButtonWindows) {
				selSec.release (false);
			}
			foreach (cuiRadioButton secBut in this.currentEntryGroup.RadioButtonWindows) {
				// Matches the UID that createSectionEntries stored in MessageText; with no match
				// every entry stays released and the border does not move.
				if (secBut.MessageText.Value == UID) {
					this.entryArea.ScrollPos = secBut.Pos;
					this.selectionBorder.Parent = secBut;

					secBut.click (false);

					break;
				}
			}
		}

		public BidirectionalProgressBarController(List<Section> sections) : base(sections){
			// One border for all entries; it follows the selection by being reparented.
			this.selectionBorder = cuiWindow.makeWindow (null);
			this.selectionBorder.RelativeSize = new Vector2f (1f, 1f);

			// The strips are 3% wide on the left and right and 5% tall on the top and bottom,
			// placed at 0.97 and 0.95 so each ends flush with the far edge.
			cuiColorWindow borderLeft = cuiColorWindow.makeColorWindow (this.selectionBorder, this.EntrySelectionBorderColor, String.Empty);
			borderLeft.RelativePos = new Vector2f (0f, 0f);
			borderLeft.RelativeSize = new Vector2f (0.03f, 1f);
			
			cuiColorWindow borderRight = cuiColorWindow.makeColorWindow (this.selectionBorder, this.EntrySelectionBorderColor, String.Empty);
			borderRight.RelativePos = new Vector2f (0.97f, 0f);
			borderRight.RelativeSize = new Vector2f (0.03f, 1f);

			cuiColorWindow borderUp = cuiColorWindow.makeColorWindow (this.selectionBorder, this.EntrySelectionBorderColor, String.Empty);
			borderUp.RelativePos = new Vector2f (0, 0f);
			borderUp.RelativeSize = new Vector2f (1, 0.05f);

			cuiColorWindow borderDown = cuiColorWindow.makeColorWindow (this.selectionBorder, this.EntrySelectionBorderColor, String.Empty);
			borderDown.RelativePos = new Vector2f (0f, 0.95f);
			borderDown.RelativeSize = new Vector2f (1f, 0.05f);

		}

		public override void Dispose(){
			Debug.Log ("destroy ~BidirectionalProgressBarController");
			this.EntryArea.destroy ();
			// Groups not currently shown have no parent, so each is destroyed on its own.
			foreach (cuiRadioButtonGroup group in this.SectionEntries.Values) {
				group.destroy ();
			}
			base.Dispose();
		}

		protected override void updateSideAlignment(){
			base.updateSideAlignment ();

			// The entry area goes on the side opposite the bar: x = RelativeWidth when the bar is
			// on the left, x = 0 when it is on the right, with y near the bottom at 0.85.
			if (this.sideAlignment == SIDE_ALIGNMENT.LEFT) {
				this.EntryArea.RelativePos = new Vector2f (this.RelativeWidth, 0.85f);
			}else if (this.sideAlignment == SIDE_ALIGNMENT.RIGHT){
				this.EntryArea.RelativePos = new Vector2f (0f, 0.85f);
			}
		}

		protected override void createSectionEntries(Section section, cuiWindow groupParent, float sectionY){
			//Make Radio Group
			cuiRadioButtonGroup entryGroup = cuiRadioButtonGroup.makeRadioButtonGroup (null, String.Empty, section.Name + "SectionRadioGroup");
			// Left without a parent; UnfoldMenu attaches it when its section opens.
			entryGroup.RelativeSize = new Vector2f (1f, 1f);
			entryGroup.RelativePos = new Vector2f (0f, 0f);
			entryGroup.Show = true;

			this.SectionEntries [section] = entryGroup;

			//Fill Group
			float x = 0;
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			for(int entryNumber = 0; entryNumber < section.Entries.Count; entryNumber++){
				// The layout comes from the source text at ButtonRef, and its top window must be a
				// radio button with a "PageTitle" label.
				reader.loadFromResource (source.getTextValue (section.Entries [entryNumber].ButtonRef), null);
				cuiRadioButton entryButton = reader.getTopWindow () as cuiRadioButton;
				entryButton.Parent = entryGroup;
				entryButton.RelativeSize = new Vector2f (this.EntryRelativeWidth, 1f);
				entryButton.RelativePos = new Vector2f (x, 0f);
				entryButton.Show = true;

				entryButton.MessageText.RawValue = section.Entries[entryNumber].UID;

				cuiLabel entryTitle = entryButton.getSubWindowByName ("PageTitle") as cuiLabel;
				entryTitle.Text.RawValue = section.Entries [entryNumber].Name;

				// The optional picture covers the whole button.
				if(section.Entries[entryNumber].PictureRef != null){
					cuiTexturedWindow image = cuiTexturedWindow.makeTexturedWindow(entryButton, section.Entries[entryNumber].PictureRef, section.Entries[entryNumber].PictureRef);
					image.RelativeSize = new Vector2f (1f, 1f);
					image.RelativePos = new Vector2f (0f, 0f);
				}

				
				x += this.EntryRelativeWidth;
				entryGroup.addSubWindow (entryButton);
				// Release opens the page; click only moves the border.
				entryButton.onReleaseDelegate += this.onClickEntry;
				entryButton.onClickDelegate += this.onSelectionEntry;
			}
		}

		protected void onSelectionEntry(cuiButton sender){
			if (sender is cuiRadioButton) {
				this.selectionBorder.Parent = sender;
			}
		}

		protected void onClickEntry(cuiButton sender){
			if (sender is cuiRadioButton) {
				//the group releases the entry selected before when another is pressed: that opens nothing
				if (this.currentEntryGroup.RadioButtonWindows.Exists (entry => entry.State == cuiButton.ButtonState.Depressed)) return;
				cuiRadioButton radio = (cuiRadioButton)sender;
				// The index within the group goes to onPageClick together with the group.
				int buttonNum = this.currentEntryGroup.getButtonNumber (radio);
				this.currentEntryGroup.CurrentSelection = radio;
				this.onPageClick(this.currentEntryGroup, radio, buttonNum);
			}
		}

		protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0){
			// Detaching the old group keeps one section's entries in the area.
			if (this.currentEntryGroup != null) {
				this.currentEntryGroup.Show = false;
				this.currentEntryGroup.Parent = null;
			}

			string sectionUID = sender.MessageText.Value;
			// If no UID matches, currentEntryGroup keeps the old group, which is then shown again.
			foreach (KeyValuePair<Section, cuiRadioButtonGroup> sectionEntryPair in this.SectionEntries) {
				if (sectionEntryPair.Key.UID == sectionUID) {
					this.currentEntryGroup = sectionEntryPair.Value;
					break;
				}
			}

			//Show New Current Group
			if (this.currentEntryGroup != null) {
				this.currentEntryGroup.Show = true;
				this.currentEntryGroup.Parent = this.EntryArea;
				this.EntryArea.calculateScrollSize ();
				// Starts the new row at its first entry.
				this.EntryArea.ScrollPos = new Vector2i (0, 0);
			}



			currentSelection = senderIndex;
			expanded = true;
			calculateScrollSize();
		}
		
		protected override void ResetSectionPositions(int senderIndex){
			// Entries live in the entry area, so section positions are left as they are and only
			// the expanded flag is cleared.
			expanded = false;
		}
	}
}
