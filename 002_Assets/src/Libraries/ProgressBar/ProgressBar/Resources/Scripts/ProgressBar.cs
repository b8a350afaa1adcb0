/*
 * Builds and runs a vertical section menu from a list of Section records. It creates two container
 * windows, one scrolling and one not, loads one radio button per section from an XML layout
 * resource, stacks the buttons top to bottom and wires their click and release handlers. Only one
 * container holds the children at a time: DisableScrolling moves every child between them, and
 * SectionArea returns whichever one is active. Clicks reach onSectionClick from the radio group;
 * it calls the virtual UnfoldMenu and ResetSectionPositions pair and then raises the open events.
 * Lock, unlock, page and button calls find Section entries or buttons by matching UID strings, and
 * sounds are registered from a config at construction and played by key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using static Castle.Defines;

namespace ProgressBar
{
	public class ProgressBarController : System.IDisposable
	{
		/// <summary>
		/// source resolves prefab paths, text values and fonts by key; musicSource supplies the
		/// sound keys and paths that populateSounds registers.
		/// </summary>
		protected dtSourceManager source;
		protected dtSourceManager musicSource;
		private casSoundManager soundManager;
		private bool soundsPopulated;
		
		public enum SIDE_ALIGNMENT
		{
			LEFT,
			RIGHT,
		}
		
		protected SIDE_ALIGNMENT sideAlignment = SIDE_ALIGNMENT.RIGHT;
		/// <summary>
		/// Height of each section button as a fraction of its parent. Buttons are stacked at 0.99
		/// of this height so neighbours overlap slightly: with 0.115 the second button sits at y
		/// 0.11385 and the third at 0.2277.
		/// </summary>
		protected float sectionButtonHeight = 0.115f;
		/// <summary>
		/// Starts true, so CreateLayout places the background, radio group and highlight under
		/// nonScrollingProgressBar.
		/// </summary>
		private bool disableScrolling = true;
		
		protected cuiWindow highlightWindow = null;
		protected cuiScrollingWindow progressBar;
		private cuiWindow nonScrollingProgressBar = null;
		protected List<cuiRadioButton> sectionButtonList = new List<cuiRadioButton>();
		protected cuiRadioButtonGroup sectionGroup;
		protected cuiRadioButtonGroup menu { get { return sectionGroup; } } // sections and their entry groups (FoldingProgressBarController)
		
		protected cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
		protected List<Section> sections = new List<Section>();
		
		public delegate void ProgressBarController_ButtonEvent(string controllerName);
		public event ProgressBarController_ButtonEvent toggleButtonEvent;
		
		/// <summary>
		/// UnfoldMenu sets expanded and ResetSectionPositions clears it; onSectionClick and
		/// openSection read it to decide whether to reset positions before unfolding.
		/// </summary>
		protected bool expanded = false;
		protected int currentSelection = -1;
		
		/// <summary>
		/// The order matters. The data sources are linked first because CreateLayout and
		/// SetButtonDisabled read prefab paths and fonts from source. updateSideAlignment runs last
		/// because it writes to both container windows, which exist only after CreateLayout.
		/// </summary>
		public ProgressBarController(List<Section> sections)
		{
			source = new dtSourceManager("Libraries/ProgressBar/ProgressBar/Resources/ProgressBar/Layouts/ProgressBar/PrefabPaths.xml");
			source.linkManager(dtManager.getDTManager());
			
			musicSource = new dtSourceManager("Libraries/ProgressBar/ProgressBar/Resources/Config/sound.xml");
			musicSource.linkManager(dtManager.getDTManager());
			
			soundManager = casSoundManager_Unity.getSoundManager();
			
			if(!soundsPopulated)
			{
				populateSounds();
			}
			
			CreateLayout(sections);
			updateSideAlignment();
		}
		
		/// <summary>
		/// Destroys whichever container SectionArea returns at the moment of the call.
		/// </summary>
		public virtual void Dispose()
		{
			Debug.Log ("~ProgressBarController");
			if (SectionArea != null)
			{
				SectionArea.destroy ();
			}
		}

		public cuiWindow SectionArea {
			get {
				if (DisableScrolling)
				return nonScrollingProgressBar;
				
				return progressBar;
			}
		}

		public SIDE_ALIGNMENT SideAlignment {
			get {
				return this.sideAlignment;
			}
			set {
				this.sideAlignment = value;
				updateSideAlignment();
			}
		}

		/// <summary>
		/// The getter reads the scrolling window. The setter writes the same y to both windows and
		/// takes x from the scrolling window, so the two stay aligned.
		/// </summary>
		public float VerticalRelativePosition {
			get {
				return progressBar.RelativePos.y;
			}
			set {
				this.progressBar.RelativePos = new Vector2f(this.progressBar.RelativePos.x, value);
				this.nonScrollingProgressBar.RelativePos = new Vector2f(this.progressBar.RelativePos.x, value);
			}
		}

		/// <summary>
		/// True maps to ALWAYS_FORCE and false to BUTTON_PRESSED; the getter reports true only for
		/// ALWAYS_FORCE.
		/// </summary>
		public bool PreventSectionDeselect {
			get {
				return (sectionGroup.SelectionOption == cuiRadioButtonGroup.SelectionOptions.ALWAYS_FORCE);
			}
			set {
				if (value)
				{
					sectionGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.ALWAYS_FORCE;
				}
				else
				{
					sectionGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.BUTTON_PRESSED;
				}
			}
		}

		/// <summary>
		/// The scrolling window is the source for the unchanged axis, so both windows end up the
		/// same size.
		/// </summary>
		public virtual float RelativeHeight
		{
			get
			{
				return progressBar.RelativeSize.y;
			}
			set
			{
				this.progressBar.RelativeSize = new Vector2f(this.progressBar.RelativeSize.x, value);
				this.nonScrollingProgressBar.RelativeSize = new Vector2f(this.progressBar.RelativeSize.x, value);
			}
		}

		public virtual float RelativeWidth
		{
			get
			{
				return progressBar.RelativeSize.x;
			}
			set
			{
				this.progressBar.RelativeSize = new Vector2f(value, this.progressBar.RelativeSize.y);
				this.nonScrollingProgressBar.RelativeSize = new Vector2f(value, this.progressBar.RelativeSize.y);
				this.updateSideAlignment(); //resets the x position, which is all we actually change here.
			}
		}
		
		/// <summary>
		/// LEFT pins x just left of zero. RIGHT puts the right edge at 1, so a width of 0.09 gives
		/// x 0.91. Both branches also set y to 0, so changing alignment or width resets any
		/// VerticalRelativePosition.
		/// </summary>
		protected virtual void updateSideAlignment()
		{
			if (sideAlignment == SIDE_ALIGNMENT.LEFT)
			{
				progressBar.RelativePos = new Vector2f( -0.001273885f, 0f);
				this.nonScrollingProgressBar.RelativePos = new Vector2f( -0.001273885f, 0f);
			}
			else if (sideAlignment == SIDE_ALIGNMENT.RIGHT)
			{
				progressBar.RelativePos = new Vector2f( 1f - progressBar.RelativeSize.x, 0f);
				this.nonScrollingProgressBar.RelativePos = new Vector2f( 1f - progressBar.RelativeSize.x, 0f);
			}
		}

		/// <summary>
		/// Gets an entry based on it's unique key.
		/// </summary>
		/// <param name="uid">The unique key to search for.</param>
		public virtual cuiWindow getEntry(string uid)
		{
			// Section buttons carry their section UID in MessageText, so this matches on the raw
			// text. List.Find returns null when nothing matches.
			List<cuiRadioButton> buttonList = this.SectionArea.getAllSubWindowsByType<cuiRadioButton>();
			return buttonList.Find(win => (win as cuiButton).MessageText.RawValue == uid);
		}

		/// <summary>
		/// Editor level command, do not use.
		/// </summary>
		public virtual float SectionButtonHeight
		{
			get
			{
				return this.sectionButtonHeight;
			}
			set
			{
				// Walks the group's children in order. Radio buttons are resized to the new
				// height, and only visible children are restacked and advance y. A hidden child
				// keeps its old position and takes no space, then the scroll size is recomputed.
				this.sectionButtonHeight = value;

				float sectionY = 0f;
				//Resize buttons i de sections.
				foreach (cuiWindow w in sectionGroup.SubWindows)
				{
					if (w is cuiRadioButton)
					{
						w.RelativeSize = new Vector2f(1f, this.sectionButtonHeight);
					}
					
					//We don't want non-existant sections to have any weight on position, so only size them if they're shown.
					if (w.Show == true)
					{
						w.RelativePos = new Vector2f(0f, sectionY);
						sectionY+= w.RelativeSize.y * 0.99f;
					}
				}
				
				progressBar.calculateScrollSize();
			}
		}

		/// <summary>
		/// We either show a scrollable progress bar, or a non-scrollable one.
		/// What follows is a lot of hacky juggling with the children to prevent either window from obscuring the other.
		/// </summary>
		public bool DisableScrolling
		{
			get
			{
				return disableScrolling;
			}
			
			set
			{
				// The call does nothing when the value already matches the current mode. Each loop
				// keeps moving SubWindows[0], so it relies on every Parent assignment taking that
				// child out of the source list. The container being shown also takes over the
				// other one's parent.
				if (value && (disableScrolling == false))
				{
					this.nonScrollingProgressBar.Show = true;
					while (this.progressBar.SubWindows.Count > 0)  //Shift children from the scrolling window to the non scrolling
					{
						this.progressBar.SubWindows[0].Parent = nonScrollingProgressBar;
					}
					nonScrollingProgressBar.Parent = this.progressBar.Parent;
					this.progressBar.Show = false;
				}
				
				else if ((value == false) && disableScrolling)
				{
					this.progressBar.Show = true;
					while (this.nonScrollingProgressBar.SubWindows.Count > 0)
					{
						this.nonScrollingProgressBar.SubWindows[0].Parent = this.progressBar;
					}
					this.nonScrollingProgressBar.Show = false;
					this.progressBar.Parent = nonScrollingProgressBar.Parent;
				}
				disableScrolling = value;
			}
		}
		
		/// <summary>
		/// Each text entry in the sound config becomes a sound in the "SFX" group, keyed by its UID
		/// with its value as the source. Keys the sound manager already knows are skipped, so
		/// building a second controller adds no duplicates.
		/// </summary>
		protected void populateSounds()
		{
			var sounds = musicSource.getTexts();
			foreach (var sound in sounds)
			{
				if (soundManager.getSound(sound.getUID()) == null)
				{
					casSound.makeSound (soundManager, sound.getUID(), sound.Value, "SFX");
				}
			}
		}

		/// <summary>
		/// Both containers are 0.09 wide and full height, and each is anchored right-centre with
		/// the same offset, so either one can replace the other on screen.
		/// </summary>
		protected virtual void CreateLayout(List<Section> sections)
		{
			this.sections = sections;

			progressBar = cuiScrollingWindow.makeScrollingWindow (null, "ProceduralProgressBar");
			progressBar.RelativeSize = new Vector2f(0.09f, 1f);
			progressBar.Show = true;
			progressBar.AutoScrollSize = true;
			progressBar.AutoScrollSizeRecursive = true;
			
			cuiStylerAnchor anchorStyler = new cuiStylerAnchor();
			anchorStyler.Target = progressBar.Parent;
			anchorStyler.Horizontal = AlignmentHorizontal.RIGHT;
			anchorStyler.Vertical = AlignmentVertical.CENTER;
			anchorStyler.RelativeOffset = new Vector2f(.05f, .05f);
			progressBar.addStyler(anchorStyler);

			#region Non-Scrolling NewUI Progress Bar
			nonScrollingProgressBar = cuiWindow.makeWindow (null, "NonScrollingProceduralProgressBar");
			nonScrollingProgressBar.RelativeSize = new Vector2f(0.09f, 1f);
			nonScrollingProgressBar.Show = true;
			
			// Only the non-scrolling container gets this solid backdrop, made slightly larger than
			// the container and shifted up by 0.01.
			cuiColorWindow colorBackground = cuiColorWindow.makeColorWindow(nonScrollingProgressBar, "0x050505", "ProgressBar.Background");
			colorBackground.RelativePos = new Vector2f(0, -0.01f);
			colorBackground.RelativeSize = new Vector2f(1.01f, 1.02f);
			
			cuiStylerAnchor anchorStylerNs = new cuiStylerAnchor();
			anchorStylerNs.Target = nonScrollingProgressBar.Parent;
			anchorStylerNs.Horizontal = AlignmentHorizontal.RIGHT;
			anchorStylerNs.Vertical = AlignmentVertical.CENTER;
			anchorStylerNs.RelativeOffset = new Vector2f(.05f, .05f);
			nonScrollingProgressBar.addStyler(anchorStylerNs);
			#endregion

			cuiGameObjectWindow background;
			// The background, radio group and highlight each go into whichever container is active
			// at build time, so the DisableScrolling value at this point decides where they start.
			if (DisableScrolling)
			{
				background = cuiGameObjectWindow.makeGameObjectWindow(nonScrollingProgressBar, "$NewBar.Background", "Background.cuiWindow");
			}
			else
			{
				background = cuiGameObjectWindow.makeGameObjectWindow (progressBar, "$NewBar.Background", "Background.cuiWindow");
			}
			
			background.RelativeSize = new Vector2f(1.1f, 1.2f);
			background.RelativePos = new Vector2f(0f, 0f);
			background.Show = true;

			//Create and position radioButton sections
			if (DisableScrolling)
			{
				sectionGroup = cuiRadioButtonGroup.makeRadioButtonGroup(this.nonScrollingProgressBar, string.Empty, "SectionRadioGroup");
			}
			else
			{
				sectionGroup = cuiRadioButtonGroup.makeRadioButtonGroup(this.progressBar, string.Empty, "SectionRadioGroup");
			}
			sectionGroup.RelativeSize = new Vector2f(1f, 1f);
			sectionGroup.RelativePos = new Vector2f(0f, 0f);
			sectionGroup.Show = true;
			sectionGroup.onButtonEvent += this.onSectionClick;

			float sectionY = 0f;
			// createSectionEntries receives the current y before the section's own button is
			// built. y then advances by 0.99 of each button's height, the same stacking rule the
			// SectionButtonHeight setter uses.
			for (int i = 0; i < sections.Count; i++)
			{
				createSectionEntries(sections[i], sectionGroup, sectionY);
				
				#region Create a new progress bar section.
				layoutReader.loadFromResource(source.getTextValue(sections[i].Resource));
				
				//Fallback in case the resource didn't load, meaning the resource string likely was wrong.
				cuiRadioButton sectionButton = layoutReader.getTopWindow() as cuiRadioButton;
				// If the section's resource key yields no radio button, a default layout is loaded
				// instead.
				if (sectionButton == null)
				{
					layoutReader.loadFromResource(source.getTextValue("NewProgressBar.ProgressBarManual.EmbeddedDark"));
					sectionButton = layoutReader.getTopWindow() as cuiRadioButton;
				}

				sectionButton.Name = sections[i].Name + "Section";
				sectionButton.Parent = sectionGroup;
				// This UID in MessageText is the key used by getEntry, openSection, togglePage and
				// the lock and unlock lookups.
				sectionButton.MessageText.RawValue = sections[i].UID;
				sectionButton.RelativeSize = new Vector2f(1, SectionButtonHeight);
				sectionButton.RelativePos = new Vector2f(0f, sectionY);
				sectionButton.Show = true;

				// Sections marked Locked start DISABLED and use the disabled title font.
				SetButtonDisabled(sectionButton, sections[i].Locked);
				#endregion

				cuiLabel label = sectionButton.getSubWindowByName("SectionTitle.cuiLabel") as cuiLabel;
				if (label != null)
				{
					label.Text.RawValue = sections[i].Name;
				}
				
				sectionGroup.addSubWindow(sectionButton);
				// sectionButtonList is where LockButton and UnlockButton find a section's button
				// by its UID.
				sectionButtonList.Add(sectionButton);
				sectionY += sectionButton.RelativeSize.y * 0.99f;
			
				sectionButton.onReleaseDelegate += this.onSectionRelease;
			}

			if (DisableScrolling)
			{
				// One shared highlight window is created hidden; AttachHighlight later moves it
				// under a button and shows it.
				highlightWindow = cuiGameObjectWindow.makeGameObjectWindow (nonScrollingProgressBar, source.getTextValue("NewBar.Highlight"), "highlightWindow");
			}
			else
			{
				highlightWindow = cuiGameObjectWindow.makeGameObjectWindow (progressBar, source.getTextValue("NewBar.Highlight"), "highlightWindow");
			}
			highlightWindow.RelativeSize = new Vector2f(1f, 1f);
			highlightWindow.RelativePos = new Vector2f(0f, 0f);
			highlightWindow.Show = false;
			
			// The scroll size is always computed on the scrolling window, even when the
			// non-scrolling one is active.
			progressBar.calculateScrollSize();
		}

		/// <summary>
		/// Section entries are radioButtons, their creation is seperated here incase a game specific solution is neccesary.
		/// </summary>
		protected virtual void createSectionEntries(Section section, cuiWindow groupParent, float sectionY)
		{

		}

		
		/// <summary>
		/// The search goes one level below the group's direct children, and the first button whose
		/// MessageText equals pageUID wins. It is removed and reinserted at newIndex among its
		/// siblings, which are then restacked from y 0 with no overlap factor: three siblings of
		/// height 0.1 land at 0, 0.1 and 0.2. List.Insert throws if newIndex is greater than the
		/// sibling count after removal.
		/// </summary>
		public virtual void ChangePageOrder (string pageUID, int newIndex)
		{
			cuiWindow magicButton = null;
			for (int i = 0; i < sectionGroup.SubWindows.Count; i++)
			{
				magicButton = sectionGroup.SubWindows[i].SubWindows.Find(b => (b is cuiButton) && (b as cuiButton).MessageText.RawValue == pageUID);
				if (magicButton != null) break;
			}

			if (magicButton != null)
			{
				List<cuiWindow> currentSubWindows = magicButton.Parent.SubWindows;
				currentSubWindows.Remove(magicButton);
				currentSubWindows.Insert(newIndex, magicButton);

				//Move them around on screen relative to the new order.
				float sectionY = 0f;
				for (int i = 0; i < currentSubWindows.Count; i++)
				{
					currentSubWindows[i].RelativePos = new Vector2f(currentSubWindows[i].RelativePos.x, sectionY);
					sectionY += currentSubWindows[i].RelativeSize.y;
				}
				
			}
			else
			{
				Debug.LogError ("Could not find matching page button in progress bar with UID: " + pageUID);
			}
		}

		//Opens a section and scrolls the scrollview down to it
		public void openSection (string uid)
		{
			//deselect everything from parent buttons first
			foreach (cuiWindow window in sectionGroup.SubWindows)
			{
				// Every section button is released without raising its events before the target
				// one is selected.
				if (window is cuiRadioButton)
				{
					(window as cuiRadioButton).release(false);
				}
			}
			
			// buttonNumber counts only radio buttons, so it is the section index rather than the
			// child index. Matching here uses MessageText.Value, not RawValue, and no open events
			// are raised, unlike onSectionClick.
			int buttonNumber = 0;
			foreach(cuiWindow window in sectionGroup.SubWindows)
			{
				//set parent button
				if (window is cuiRadioButton)
				{
					if((window as cuiRadioButton).MessageText.Value == uid)
					{
						//select window
						sectionGroup.CurrentSelection = window as cuiRadioButton;
						
						//if expanded, release all other buttons first then unfold
						if (expanded)
						{
							ResetSectionPositions(buttonNumber);
							UnfoldMenu(buttonNumber, (window as cuiRadioButton), 2);
						}
						
						//otherwise just unfold
						else
						{
							UnfoldMenu(buttonNumber, (window as cuiRadioButton));
						}

						return;
					}
					
					buttonNumber++;
				}
			}
		}
		
		/// <summary>
		/// ProgressBarSectionOpen passes the section button's index, while
		/// ProgressBarSectionOpenByUID passes the UID stored in its MessageText.
		/// </summary>
		public delegate void ProgressBarButtonEvent(ProgressBarController sender, int buttonNum);
		public event ProgressBarButtonEvent ProgressBarSectionOpen;
		public delegate void ProgressBarButtonEventID(ProgressBarController sender, string sectionID);
		public event ProgressBarButtonEventID ProgressBarSectionOpenByUID;
		
		protected virtual void onSectionClick(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
		{
			// Only direct children of the section group are handled, and only when they are
			// SELECTED. When the menu is already expanded, the old positions are reset before
			// unfolding with start key 2, and only then are the open events raised.
			if (!sectionGroup.SubWindows.Contains (button))
			{
				return;
			}
			if (button.State == cuiButton.ButtonState.SELECTED)
			{
				//if the progress bar is expanded, we have to deal with releasing and shit
				if (expanded)
				{
					ResetSectionPositions(buttonNum);
					UnfoldMenu(buttonNum, button, 2);
				}
				else
				{
					UnfoldMenu(buttonNum, button);
				}
				
				//send delegate ie a userdefined call / function
				if (ProgressBarSectionOpen != null)
					ProgressBarSectionOpen(this, buttonNum);
				if (ProgressBarSectionOpenByUID != null)
				{
					//send the datatype with the delegate
					ProgressBarSectionOpenByUID(this, button.MessageText.RawValue.ToString ());
				}
				// The state is assigned SELECTED again after the events.
				button.State = cuiButton.ButtonState.SELECTED; //keep selected but deny recursive call.
			}
		}
		
		protected virtual void onSectionRelease(cuiButton sender)
		{
			//only reset menu/section
			ResetSectionPositions(SectionArea.getWindowByName("SectionRadioGroup").SubWindows.IndexOf (sender) / 2);
			// The released button's index among the radio group's children is halved with integer
			// division before it is passed on, so child index 5 gives 2.
			casSound openSingnal = soundManager.getSound("ProgressBar.Sound.Section.Open");
			openSingnal.play();
		}
		
		public virtual void togglePage(string sectionID, string pageID, bool toggleOn, bool sendEvent = true)
		{
			// Clears every section selection first. If no section matches sectionID, that release
			// is the only effect. When sendEvent is true, onSectionClick runs as if the button
			// were clicked, which raises the open events.
			ReleaseAll ();
			foreach (cuiWindow window in sectionGroup.SubWindows)
			{
				if (window is cuiRadioButton && ((window as cuiRadioButton).MessageText.Value == sectionID))
				{
					sectionGroup.CurrentSelection = (window as cuiRadioButton);
					//Open page if event is supposed to be sent, and if page isn't an error
					if (sendEvent) onSectionClick(sectionGroup, window as cuiRadioButton, sectionGroup.getButtonNumber(window as cuiRadioButton));
					
					if (pageID != string.Empty)
					{
						// Every cuiButton under the group whose raw text equals pageID is set to
						// SELECTED or NORMAL, not just the first match.
						IEnumerable<cuiButton> pages = sectionGroup.getAllSubWindowsByType<cuiButton>();
						foreach (cuiButton page in pages)
						{
							if (page.MessageText.RawValue == pageID)
							{
								if (toggleOn) page.State = cuiButton.ButtonState.SELECTED;
								else page.State = cuiButton.ButtonState.NORMAL;
							}
						}
					}
					
					return;
				}
			}
		}

		protected virtual void onPageClick(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonNum)
		{
			// Acts only on selection. It plays the page-open sound, reports the button's message
			// text through toggleButtonEvent, and hides the shared highlight if it currently sits
			// under this button.
			if (button.State == cuiButton.ButtonState.SELECTED)
			{
				casSound openSingnal = soundManager.getSound("ProgressBar.Sound.Page.Open");
				openSingnal.play();
				//sender for the toggling button event to be sent - the not null check is so 
				//we don't try to invoke the delegate if it's not being listened to.
				if (toggleButtonEvent != null)
					toggleButtonEvent(button.MessageText.RawValue.ToString());
					
				if (button.SubWindows.Contains(highlightWindow))
				{
					highlightWindow.Show = false;
				}
			}
		}

		/// <summary>
		/// Hides a page/subsection by its UID.
		/// Be sure to give unique UIDs to pages for this to work.
		/// </summary>
		/// <param name="UID">The UID of the page to hide.</param>
		private void HidePage(string UID)
		{
			// Sections are searched in list order, and only the first matching entry of the first
			// section containing the UID is changed. An unknown UID changes nothing, and only the
			// entry's Hidden flag is set.
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists(page => (page.UID == UID)))
				{
					sections[i].Entries.Find(page => page.UID == UID).Hidden = true;
					break;
				}
			}
		}
		
		/// <summary>
		/// Makes a page/subsection visible by its UID.
		/// Be sure to give unique UIDs to pages for this to work.
		/// </summary>
		/// <param name="UID">The UID of the page to show.</param>
		private void ShowPage(string UID)
		{
			// Same search as HidePage, clearing Hidden on the first matching entry.
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists(page => (page.UID == UID)))
				{
					sections[i].Entries.Find(page => page.UID == UID).Hidden = false;
					break;
				}
			}
		}
		
		/// <summary>
		/// Marks a page/subsection as complete.
		/// Be sure to give unique UIDs to pages for this to work.
		/// </summary>
		/// <param name="UID">The UID of the page to mark as complete.</param>
		private void MarkComplete(string UID)
		{
			// Same search as HidePage, setting Completed on the first matching entry.
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists(page => (page.UID == UID)))
				{ 
					sections[i].Entries.Find(page => page.UID == UID).Completed = true;
					break;
				}
			}
		}
		
		public virtual void HighlightButton(string UID, bool highlightOn = true)
		{
			Debug.Log ("Highlight string called");

			foreach (Section s in sections)
			{
				if (s.Entries.Exists(page => (page.UID == UID)))
				{
					break;
				}
			}
			//play a sound on highlight
			if (highlightOn){
				casSound openSingnal = soundManager.getSound("ProgressBar.Sound.Page.Highlight");
				openSingnal.play();
			}
		}

		public virtual void UnlockButton(string UID)
		{
			Debug.Log ("progressBar.UnlockButton");
			// The first section containing an entry with this UID has that entry unlocked and its
			// section button re-enabled through the section's UID. Each section checked before the
			// match logs a not-found line, and the unlock sound plays either way.
			for (int i = 0; i < sections.Count; i++)
			{
				Debug.Log ("section UID " + sections[i].UID);
				if (sections[i].Entries.Exists(page => (page.UID == UID)))
				{
					Debug.Log ("UnlockButton, found section");
					sections[i].Entries.Find(page => page.UID == UID).Locked = false;
					SetButtonDisabled (sectionButtonList.Find (cuiRadioButton => cuiRadioButton.MessageText.RawValue == sections[i].UID), false);
					break;
				}
				else
				{
					Debug.Log ("UnlockButton, UID not found: " + UID);
				}
			}
			casSound buttonOpen = soundManager.getSound("ProgressBar.Sound.Page.Unlock");
			buttonOpen.play();
		}
		
		public virtual void LockButton(string UID)
		{
			Debug.Log ("progressBar.LockButton");
			// Mirrors UnlockButton with Locked set to true and the section button disabled, but
			// plays no sound.
			for (int i = 0; i < sections.Count; i++)
			{
				Debug.Log ("section UID " + sections[i].UID);
				if (sections[i].Entries.Exists(page => (page.UID == UID)))
				{
					Debug.Log ("LockButton, found section");
					sections[i].Entries.Find(page => page.UID == UID).Locked = true;
					SetButtonDisabled (sectionButtonList.Find (cuiRadioButton => cuiRadioButton.MessageText.RawValue == sections[i].UID), true);
					break;
				}
				else
				{
					Debug.Log ("LockButton, UID not found: " + UID);
				}
			}
		}

		public virtual void DepressButton(string UID)
		{
			// Only direct children of the section group are searched, so buttons nested inside
			// entry groups are not found here. An unknown UID does nothing.
			cuiWindow button = sectionGroup.SubWindows.Find (sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);

			if (button != null)
			{
				(button as cuiButton).State = cuiButton.ButtonState.SELECTED;
			}
		}

		public virtual void ReleaseButton(string UID)
		{
			// Same direct-child lookup as DepressButton, setting the state back to NORMAL.
			cuiWindow button = sectionGroup.SubWindows.Find (sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);

			if (button != null)
			{
				(button as cuiButton).State = cuiButton.ButtonState.NORMAL;
			}
		}

		public virtual void ShowButton(string UID, bool show)
		{
			// Same direct-child lookup as DepressButton, toggling visibility.
			cuiWindow button = sectionGroup.SubWindows.Find (sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);
			
			if (button != null)
			{
				button.Show = show;
			}
		}

		public virtual void ReleaseAll()
		{
			foreach (cuiWindow window in sectionGroup.SubWindows)
			{
				if (window is cuiRadioButton)
				{
					(window as cuiRadioButton).release(false);
				}
			}
		}
		
		public virtual void ReleaseAllSectionEntries(string UID)
		{
			// Only direct children that are radio button groups are released; section buttons
			// themselves are left alone.
			foreach (cuiWindow window in sectionGroup.SubWindows)
			{
				if ((window as cuiRadioButtonGroup)!= null)
					(window as cuiRadioButtonGroup).release();
			}
		}
		
		protected void calculateScrollSize ()
		{
			progressBar.calculateScrollSize();
		}
		
		public virtual void UnfoldMenu(string UID)
		{
			
		}

		protected virtual void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0)
		{
			// The base version only records the unfolded section index and the expanded flag. It
			// recomputes the scroll size only in scrolling mode, since the non-scrolling window
			// has no scroll area.
			currentSelection = senderIndex;
			expanded = true;
			
			if (!DisableScrolling) progressBar.calculateScrollSize();
		}

		protected virtual void ResetSectionPositions(int senderIndex)
		{

			// Clearing expanded means the next section click unfolds directly, without a reset
			// first.
			expanded = false;
		}
		
		public void UnlockButton(cuiRadioButton toUnlock)
		{
			SetButtonDisabled (toUnlock, false);
		}

		protected virtual void SetButtonDisabled(cuiRadioButton toDisable, bool disable)
		{
			// Sets the button state and swaps the section title's font between the disabled and
			// normal keys. The font change is skipped when the button has no label.
			if (disable)
			{
				toDisable.State = cuiButton.ButtonState.DISABLED;
				cuiLabel sectionTitle = toDisable.getWindowByType<cuiLabel>();
				if (sectionTitle != null)
				{
					sectionTitle.Font = source.getFont("ProgressBar.SectionTitle.Disabled.Test");
				}
			}
			else
			{
				toDisable.State = cuiButton.ButtonState.NORMAL;
				cuiLabel sectionTitle = toDisable.getWindowByType<cuiLabel>();
				if (sectionTitle != null)
				{
					sectionTitle.Font = source.getFont("ProgressBar.SectionTitle.Test");
				}
			}
		}

		protected void AttachHighlight (cuiWindow parent)
		{
			// Moves the single shared highlight window under parent, so attaching it elsewhere
			// takes it off the previous button, then shows it at the parent's origin.
			highlightWindow.Parent = parent;
			highlightWindow.Show = true;
			highlightWindow.RelativePos = new Vector2f (0f, 1f);
			highlightWindow.RelativePos = new Vector2f (0f, 0f);
		}
	}
}
