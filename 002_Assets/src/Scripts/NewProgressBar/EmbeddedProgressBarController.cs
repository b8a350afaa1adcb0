/*
 * Builds and runs a navigation column for a manual inside the 20%-wide strip that starts at 80% of
 * the "ManualContentParent" window. The column holds a scrolling bar of section radio buttons, a
 * second scrolling bar for page entries and a back button. CreateLayout loads these windows from
 * layout resources and wires their events to handlers here and in the base class. A section click
 * raises OnSectionClick with its index and relabels the back button, while the back button slides
 * the SectionArea windows back in from the left. UnfoldMenu and the two Animate methods move the
 * paired radios under SectionArea with keyed styler animations, then update the base class's
 * selection, expanded flag and scroll size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;

namespace ProgressBar{
	/// <summary>
	/// Relies on base-class members it reads or assigns without declaring, such as progressBar,
	/// SectionArea, sections, layoutReader, source, currentSelection and expanded.
	/// </summary>
	public class EmbeddedProgressBarController : FoldingProgressBarController{

		/// <summary>
		/// Scrolling bar holding the page entries.
		/// </summary>
		private cuiScrollingWindow pagesBar;

		/// <summary>
		/// Radio group for the sections.
		/// </summary>
		private cuiRadioButtonGroup sectionRadioGroup;

		/// <summary>
		/// Radio group for manual pages.
		/// </summary>
		private cuiRadioButtonGroup pageRadioGroup;

		/// <summary>
		/// The button resources.
		/// </summary>
		private List<string> sectionResources;

		/// <summary>
		/// The back button.
		/// </summary>
		private cuiRadioButton backButton;

		/// <summary>
		/// Occurs when on section click.
		/// </summary>
		public event ProgressBarButtonEvent OnSectionClick;
		
		public EmbeddedProgressBarController(List<Section> sections) : base (sections){
		}

		public override void Dispose(){
			base.Dispose ();
		}

		protected override void CreateLayout (List<Section> sections){
			// The pages bar, the back button and the section bar below are all placed at x 0.8
			// with width 0.2 in the same parent, so they share one strip.
			this.pagesBar = cuiScrollingWindow.makeScrollingWindow(cuiWindowManager_Unity.getAll()[0].getTopWindow().getWindowByName("ManualContentParent"), "EntrysProgressBar");
			this.pagesBar.RelativeSize = new Vector2f(.2f, 1);
			this.pagesBar.RelativePos = new Vector2f(.8f, 0);
			this.pagesBar.Show = true;
			this.pagesBar.AutoScrollSizeRecursive = true;

			cuiGameObjectWindow _background = cuiGameObjectWindow.makeGameObjectWindow(pagesBar, "$NewBar.Background", "Background.cuiWindow");
			_background.RelativeSize = new Vector2f(1, 1);
			_background.RelativePos = new Vector2f(0, 0);
			_background.Show = true;

			this.pageRadioGroup = cuiRadioButtonGroup.makeRadioButtonGroup(this.pagesBar, String.Empty, "EntrysRadioGroup");
			this.pageRadioGroup.RelativeSize = new Vector2f(1, 1);
			this.pageRadioGroup.RelativePos = new Vector2f(0, 0);
			this.pageRadioGroup.Show = true;
			// onPageClick is not defined in this class, so page selection is handled by the base
			// class.
			this.pageRadioGroup.onButtonEvent += this.onPageClick;

			//BACK BUTTON START
			layoutReader.loadFromResource(source.getTextValue("NewProgressBar.EmbeddedProgressBarBackButton"), null);
			this.backButton = layoutReader.getTopWindow() as cuiRadioButton;
			// Parented to the content window rather than to pageRadioGroup, so it sits at the top
			// of the strip with a height of 0.1.
			this.backButton.Parent = cuiWindowManager_Unity.getAll()[0].getTopWindow().getWindowByName("ManualContentParent");
			this.backButton.RelativeSize = new Vector2f(.2f, .1f);
			this.backButton.RelativePos = new Vector2f(.8f, 0);
			this.backButton.Show = true;

			this.backButton.onClickDelegate += this.onBackClick;
			cuiLabel backName = this.backButton.getSubWindowByName("PageTitle") as cuiLabel;
			// Starting label only; onSectionClick replaces it with the chosen section's name.
			backName.Text.RawValue = "Back";
			//BACK BUTTON END


			//SECTION ORIENTATION BAR START
			//This section of the init function
			//creates the secition bar that flanks
			//the main edges of the manual's content
			this.progressBar = cuiScrollingWindow.makeScrollingWindow(cuiWindowManager_Unity.getAll()[0].getTopWindow().getWindowByName("ManualContentParent"), "ManualProgressBar");
			this.progressBar.RelativeSize = new Vector2f(.2f, 1);
			this.progressBar.RelativePos = new Vector2f(.8f, 0);
			this.progressBar.Show = true;

			cuiGameObjectWindow background = cuiGameObjectWindow.makeGameObjectWindow(progressBar, "$NewBar.Background", "Background.cuiWindow");
			background.RelativeSize = new Vector2f(1, 1);
			background.RelativePos = new Vector2f(0, 0);
			background.Show = true;

			this.sectionRadioGroup = cuiRadioButtonGroup.makeRadioButtonGroup(this.progressBar, String.Empty, "SectionRadioGroup");
			// Provisional height; it is replaced after the loop by the summed height of the
			// stacked buttons.
			this.sectionRadioGroup.RelativeSize = new Vector2f(1, 1f / sections.Count);
			this.sectionRadioGroup.RelativePos = new Vector2f(0, 0);
			this.sectionRadioGroup.Show = true;
			this.sectionRadioGroup.onButtonEvent += this.onSectionClick;

			float nextSectionY = 0;
			for (var i = 0; i < sections.Count; i++)
			{
				layoutReader.loadFromResource(source.getTextValue(sections[i].Resource), null);
				var section = layoutReader.getTopWindow() as cuiRadioButton;
				section.Parent = this.sectionRadioGroup;
				section.RelativeSize = new Vector2f(1, 1f / sections.Count);
				section.Show = true;



				// Only logs the name of each label found in the button.
				foreach(cuiWindow win in section.getAllSubWindowsByType<cuiLabel>()){
					Debug.Log("win name: " + win.Name);
				}

				// Each section layout must contain a label named "PageTitle", which receives the
				// section's name.
				cuiLabel title = section.getSubWindowByName("PageTitle") as cuiLabel;
				title.Text.RawValue = sections[i].Name;
				
				this.sectionRadioGroup.addSubWindow(section);

				section.onReleaseDelegate += this.onSectionRelease;


				section.RelativePos = new Vector2f(0, nextSectionY);
				// Each button advances the next position by 99% of its height, so neighbours
				// overlap slightly; with 4 sections each is 0.25 high, placed at 0, 0.2475, 0.495
				// and 0.7425, and the group ends 0.99 high.
				nextSectionY += section.RelativeSize.y * .99f;
			}
			this.sectionRadioGroup.RelativeSize = new Vector2f(1, nextSectionY);
			//SECTION ORIENTATION BAR END



		}

		protected override void onSectionClick(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum){
			Debug.Log("clicked manual button: " + buttonNum);

			if (this.OnSectionClick != null) {
				this.OnSectionClick(this, buttonNum);
			}

			//changing the title text on the back button
			cuiLabel _title = this.backButton.getSubWindowByName("PageTitle") as cuiLabel;
			// buttonNum is used as an index into sections, which relies on the radio order
			// matching the order in which CreateLayout added the section buttons.
			_title.Text.RawValue = sections[buttonNum].Name;
		}

		/// <summary>
		/// Radio-group-shaped overload: slides the section area back in and releases the pressed
		/// button without raising further events.
		/// </summary>
		protected void onBackClick(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum){
			this.ShiftRight();
			button.release(false);
		}
		/// <summary>
		/// Single-button overload with the same slide-in and no release.
		/// </summary>
		protected void onBackClick(cuiButton button){
			this.ShiftRight();
		}







		/// <summary>
		/// Shows the page entries for one section, creating each entry button on first use and
		/// reshowing it afterwards.
		/// </summary>
		private void CreateEntrys(int sectionNumber){
			this.backButton.release(false);

			int i = 1; //0 is always the back button.
			for (; i < this.pageRadioGroup.SubWindows.Count; i++)
			{
				this.pageRadioGroup.SubWindows[i].Show = false;
			}

			// Entries start below the back button, so with its height of 0.1 the first new entry
			// goes at y 0.1, the next at 0.2, and so on.
			float y = backButton.RelativeSize.y;
			for (var x = 0; x < sections[sectionNumber].Entries.Count; x++)
			{
				// The lookup key "SectionName.EntryName" matches the Name assigned to new buttons
				// below, so a second call finds and reuses them.
				cuiRadioButton current = this.pagesBar.getWindowByName(sections[sectionNumber].Name + "." + sections[sectionNumber].Entries[x].Name) as cuiRadioButton;
				if(current == null){
					layoutReader.loadFromResource(source.getTextValue(this.sectionResources[sectionNumber]), null);
					current = layoutReader.getTopWindow() as cuiRadioButton;
					current.Parent = this.pageRadioGroup;
					current.RelativeSize = new Vector2f(1, 1f / 10);
					current.RelativePos = new Vector2f(0, y);
					current.Show = true;
					
					// The entry's UID is stored in the button's message text.
					current.MessageText.RawValue = sections[sectionNumber].Entries[x].UID;
					
					
					cuiLabel title = current.getSubWindowByName("PageTitle") as cuiLabel;
					title.Text.RawValue = sections[sectionNumber].Entries[x].Name;
					current.Name = sections[sectionNumber].Name + "." + sections[sectionNumber].Entries[x].Name;

					this.pageRadioGroup.addSubWindow(current);
				}else{
					current.Show = true;
				}


				// y also advances for reused entries, but those keep their earlier position; only
				// newly created entries are placed at y.
				y += current.RelativeSize.y;
			}
			this.pagesBar.AutoScrollSizeRecursive = true;
		}

		/// <summary>
		/// Slides every radio pair and SectionArea's first child to x -1, keeping each y, and hides
		/// them.
		/// </summary>
		private void ShiftLeft(int startKey = 0){
			// SectionArea's second child holds alternating radios, even index front and odd index
			// back; integer halving gives 3 pairs for 6 children and skips an odd trailing child.
			for (var i = 0; i < this.SectionArea.SubWindows[1].SubWindows.Count / 2; i++)
			{
				AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1], this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos.y), startKey, false); //fl back radios
				AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2], this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos.y), startKey, false); //fl front radios
			}
			AnimateRadios(this.SectionArea.SubWindows[0], this.SectionArea.SubWindows[0].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[0].RelativePos.y), startKey, false);
		}

		/// <summary>
		/// Reverses ShiftLeft: AnimateRadiosBack starts each window at x -1 and returns it,
		/// visible, to its current position; startKey is not forwarded because that method always
		/// begins at key 0.
		/// </summary>
		private void ShiftRight(int startKey = 0){
			for (var i = 0; i < this.SectionArea.SubWindows[1].SubWindows.Count / 2; i++)
			{
				AnimateRadiosBack(this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1], this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos.y), true); //fl back radios
				AnimateRadiosBack(this.SectionArea.SubWindows[1].SubWindows[i * 2], this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos.y), true); //fl front radios
			}
			AnimateRadiosBack(this.SectionArea.SubWindows[0], this.SectionArea.SubWindows[0].RelativePos, new Vector2f(-1, this.SectionArea.SubWindows[0].RelativePos.y), true);
		}

		protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0){
			Vector2f cRPos = new Vector2f(0, 0);
			Vector2f cSPos = new Vector2f(0, 0);
			// cRPos starts at minus the summed heights of the back radios above the sender, so the
			// selected back radio lands at y 0.
			for (var i = 0; i < senderIndex; i++)
			{
				cRPos = cRPos-new Vector2f(0, this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativeSize.y);
			}
			for (var i = 0; i < this.SectionArea.SubWindows[1].SubWindows.Count / 2; i++){
				if ( i < senderIndex){
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1], this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos, cRPos, startKey, true); //fl back radios
					// The assignment inside the argument advances cRPos by the back radio's
					// height; with heights of 0.1 and sender 2, pair 0 goes to -0.2 and -0.1, pair
					// 1 to -0.1 and 0, and pair 2 to 0 and 0.1.
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2], this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos, (cRPos = cRPos+new Vector2f(0, this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativeSize.y)), startKey, false); //fl front radios
				}else if ( i == senderIndex) {
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1], this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos, cRPos, startKey, true); //fl back radios
					
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2], this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos, (cRPos = cRPos+new Vector2f(0, this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativeSize.y)), startKey, true); //fl front radios
					// The selected front radio's children are stacked from y 0 in steps of their
					// own height.
					for(var x = 0; x < this.SectionArea.SubWindows[1].SubWindows[i * 2].SubWindows.Count; x++){
						AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2].SubWindows[x], this.SectionArea.SubWindows[1].SubWindows[i * 2].SubWindows[x].RelativePos, new Vector2f(0, this.SectionArea.SubWindows[1].SubWindows[i * 2].SubWindows[x].RelativeSize.y * x));
					}
				}else if( i > senderIndex){
					// Later pairs move one front-radio height below the front radio's current
					// position, with the front radio hidden.
					cSPos = new Vector2f(0, this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativeSize.y) + this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos;
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1], this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].RelativePos, cSPos, startKey, true); //fl back radios
					AnimateRadios(this.SectionArea.SubWindows[1].SubWindows[i * 2], this.SectionArea.SubWindows[1].SubWindows[i * 2].RelativePos, cSPos, startKey, false); //fl front radios
				}

				// Only the selected pair's back radio stays visible.
				if(i != senderIndex){
					this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].Show = false; //fl back radios
				}else{
					this.SectionArea.SubWindows[1].SubWindows[i * 2 + 1].Show = true; //fl back radios
				}
			}
			
			
			currentSelection = senderIndex;
			expanded = true;
			// Runs after the selection and expanded flag are set.
			calculateScrollSize();
		}
		
		/// <summary>
		/// Empty override, so calls here leave section positions unchanged.
		/// </summary>
		protected override void ResetSectionPositions(int senderIndex){
		}
		
		/// <summary>
		/// Holds the window visible at its start position from startKey to startKey+1, then eases
		/// to the end position by startKey+3, applying show there; size is kept.
		/// </summary>
		protected override void AnimateRadios(cuiWindow win, Vector2f startRelPos, Vector2f endRelPos, int startKey, bool show){
			cuiStylerAnimation animator = new cuiStylerAnimation();
			animator.Target = win;
			animator.Speed = 3;
			animator.clearAllKeys();
			animator.addRelativeKey(startKey, true, startRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			animator.addRelativeKey(startKey+1, true, startRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			animator.addRelativeKey(startKey+3, show, endRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			animator.apply();
		}
		
		/// <summary>
		/// Runs in the opposite direction to AnimateRadios: it starts at endRelPos at key 0 and
		/// eases back to startRelPos by key 2.
		/// </summary>
		protected override void AnimateRadiosBack(cuiWindow win, Vector2f startRelPos, Vector2f endRelPos, bool show){
			cuiStylerAnimation animator = new cuiStylerAnimation();
			animator.Target = win;
			animator.Speed = 3;
			animator.clearAllKeys();
			animator.addRelativeKey(0, true, endRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			animator.addRelativeKey(2, show, startRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			animator.apply();
		}

		/// <summary>
		/// Finds the group named "SectionRadioGroup" under SectionArea and releases each of its
		/// buttons with release(false).
		/// </summary>
		public void SelectSectionButton(string name){
			foreach (cuiRadioButton selSec in (this.SectionArea.getSubWindowByName("SectionRadioGroup") as cuiRadioButtonGroup).RadioButtonWindows)
			{
				selSec.release(false);
			}

		}

		/// <summary>
		/// buttonNum must be a valid index into the section group's buttons; for the Disabled and
		/// Ready states the title label's font is reset to the "ProgressBar.SectionTitle" font.
		/// </summary>
		public void SetSectionState(int buttonNum, cuiButton.ButtonState state){
			this.sectionRadioGroup.RadioButtonWindows[buttonNum].State = state;
			if(state == cuiButton.ButtonState.Disabled || state == cuiButton.ButtonState.Ready){
				Debug.Log("Setting font of " + this.sectionRadioGroup.RadioButtonWindows[buttonNum].Name);
				cuiLabel title = this.sectionRadioGroup.RadioButtonWindows[buttonNum].getWindowByName("PageTitle") as cuiLabel;
				title.Font = source.getFont("ProgressBar.SectionTitle");
			}
		}
	}
}
