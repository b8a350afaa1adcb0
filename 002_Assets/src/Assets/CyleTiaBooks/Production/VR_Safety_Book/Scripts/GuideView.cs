/*
 * Builds a guide page view from an XML layout and turns clicks and key presses into events for a
 * controller. The constructor picks the layout from a platform configuration and an aspect ratio,
 * then finds the named windows and buttons in it. Setting CurrentGuide builds a slide-in progress
 * bar from the guide's sections, and in full-screen layouts it moves the glossary/case tab group
 * into that bar. handlePageChange then keeps the bar's open, unlocked and pressed state in step
 * with the shown page. The progress bar and the glossary group are shared state; setting another
 * guide disposes the old bar and reparents the same group onto the new one.
 */
using System;
using dtTools.Input;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using CyleTia;
using CyleTia.Guide;
using static Castle.Defines;
using Castle.Units;
using CyleTia.Configuration;
using System.Linq;
using UnityEngine;
using dtTools.Parsing;
using ProgressBar;

namespace CyleTia.Guide
{
	public class SimpleGuideView : PageView_Base, IDisposable, GuideView
	{
		#region Fields
		private Dictionary<iPage, cuiWindow> pageWindowCache = new Dictionary<iPage, cuiWindow>();
		private iPage previousPage;
		private cuiWindow topWindow;
		protected cuiColorWindow pageBackgroundWindow;
		protected cuiWindow contentArea;
		protected cuiWindow guideArea;
		private cuiButton nextButton;
		private cuiButton prevButton;
		protected Page currentPage;
		protected ProgressBar.ProgressBarController progressBar;
		#endregion
		#region GuideView Specific Components
		protected cuiWindow glossaryCaseGroup;
		protected cuiButton glossaryButton;
		protected cuiButton returnToCaseButton;
		bool openProgressBar = false;
		bool disableNextButton = false;
		bool disablePrevButton = false;
		bool disableReturnToCase = false;
		cuiWindow glossaryGuideHighlightWindow;
		#endregion
		#region Constructors
		/// <summary>
		/// The layout is picked in two steps. First it looks for the configuration listing the
		/// current platform, falling back to the one whose Platforms array is empty. The `as` cast
		/// also gives null when the first platform match is another configuration type, which leads
		/// to the same fallback.
		/// </summary>
		public SimpleGuideView(SupportedAspectRatio ratio = SupportedAspectRatio.Native) : base()
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();

			List<ProjectConfiguration> configs = EditorProjectController.CurrentProject.getConfigs<ProjectConfiguration>();
			RuntimePlatform current_Platform = Application.platform;
			GuideViewConfiguration config = configs.Find( x => x.Platforms.Contains(current_Platform)) as GuideViewConfiguration;
			if(config == null)
			{
				Debug.Log(Application.platform + "<- config is null");
				config = configs.Find(x => x.Platforms.Length == 0) as GuideViewConfiguration;
			}
			// Each SupportedAspectRatio value maps to its own layout resource on the chosen
			// configuration.
			if(ratio == SupportedAspectRatio.Native)
			{
				reader.loadFromResource(config.NativeLayout);
			}
			else if(ratio == SupportedAspectRatio.AspectRatio16x9)
			{
				reader.loadFromResource(config.Aspect16x9Layout);
			}
			else if(ratio == SupportedAspectRatio.LayoutCreator_11x10)
			{
                Debug.Log("GuideView load: config.LayoutCreator_11x10Layout: " + config.LayoutCreator_11x10Layout);
                reader.loadFromResource(config.LayoutCreator_11x10Layout);
			}
            else if (ratio == SupportedAspectRatio.FullScreen)
            {
                Debug.Log("GuideView load: config.FullScreenLayout: " + config.FullScreenLayout);
                reader.loadFromResource(config.FullScreenLayout);
            }

			// Every later lookup goes through the top window of the loaded layout, so the windows
			// named here must exist in each layout resource.
			topWindow = reader.getTopWindow();
			pageBackgroundWindow = topWindow.getWindowByName("PageBackgroundWindow") as cuiColorWindow;

			contentArea = topWindow.getWindowByName("ContentPane");
			guideArea = topWindow.getWindowByName("ManualContentParent");
			nextButton = topWindow.getWindowByName("NextPage.cuiButton")as cuiButton;
			prevButton = topWindow.getWindowByName("PreviousPage.cuiButton")as cuiButton;

			// Arrow keys on the top window reach onKeyStroke, which reuses the same request path
			// as the buttons.
			topWindow.OnKeyEvent += onKeyStroke;

			if(nextButton != null)
				nextButton.onClickDelegate += nextButton_OnRelease;
			else
				Debug.LogWarning("Warning: SimpleGuideView could not find NextButton in supplied layout. Expect Button name 'NextButton'");

			if(prevButton != null)
				prevButton.onClickDelegate += prevButton_OnRelease;
			else
				Debug.LogWarning("Warning: SimpleGuideView could not find PrevButton in supplied layout. Expect Button name 'PrevButton'");

			DestroyPageWindowOnEnd = true;


		}
		#endregion

		#region Events

		/// <summary>
		/// None of these is raised by this class on its own; they are raised from button, key and
		/// progress bar handlers for a listening controller to act on.
		/// </summary>
		public event GuideViewEvent onGuideClick;
		public event GuideViewEvent onGlossaryClick;
		public event GuideViewEvent onNextButtonClick;
		public event GuideViewEvent onPrevButtonClick;

		public event GuideProgressEvent onPageChangeClick;

		#endregion

		#region Destructor
		/// <summary>
		/// Destroys the whole layout tree, then the progress bar, which is only present once
		/// CurrentGuide has been set to a non-null guide.
		/// </summary>
		public virtual void Dispose()
		{
			TopWindow.destroy();

			if(progressBar != null)
				progressBar.Dispose();
		}
		#endregion

		#region PageView_Base Specific Overrides

		public override cuiWindow TopWindow
		{
			get 
			{
				return topWindow;
			}

		}
		/// <summary>
		/// Pages are placed under the "ManualContentParent" window. The contentArea field is only
		/// used to size the progress bar.
		/// </summary>
		public override cuiWindow ContentArea
		{
			get { return guideArea;}
		}
		protected override cuiColorWindow BackgroundColor
		{
			get { return pageBackgroundWindow;}
		}

		public enum SupportedAspectRatio
		{
			Native,
			LayoutCreator_11x10,
			AspectRatio16x9,
            FullScreen
		}

		iGuide currentGuide;
		/// <summary>
		/// Every assignment rebuilds the progress bar, even when the same guide is set again; null
		/// keeps the old bar.
		/// </summary>
		public iGuide CurrentGuide {
			get{ return currentGuide; }
			set{ 
				currentGuide = value;
				setupProgressBar(currentGuide);
			}
		}

		/// <summary>
		/// For a subsection, the bar opens the parent section after releasing its entries. For a
		/// top-level section it opens that section directly. Either way, the page's own section UID
		/// is unlocked and pressed, so a page in subsection "s2" under "s1" opens "s1" and presses
		/// "s2".
		/// </summary>
		protected override void handlePageChange(iPage currentPage)
		{
			if(null != progressBar && null != currentPage)
			{
				iSection iSection = currentPage.Section;
				if(iSection.Subsection)
				{
					iSection superSection = null;
					if(currentGuide.tryGetSuperSection(iSection, out superSection))
					{
						progressBar.ReleaseAllSectionEntries(superSection.UID);
						progressBar.openSection(superSection.UID);
					}
				}
				else
					progressBar.openSection(currentPage.Section.UID);

				//Always Unlock the current entry
				progressBar.UnlockButton(currentPage.Section.UID);

				//Depress the current section
				progressBar.DepressButton(currentPage.Section.UID);
			}
		}


		#endregion

		/// <summary>
		/// Keystroke Event Handler (triggered by the top window)
		/// </summary>
		/// <param name="ev">the event from the CS library</param>
		protected void onKeyStroke(cuiKeyEvent ev)
		{
			// Hidden navigation buttons also block the matching arrow key, so DisableNextButton
			// and DisablePrevButton cover the keyboard too.
			if(TopWindow.Show)
			{
				if(ev.isKey(Keycode.RightArrow,cuiKeyEvent.KeyState.Down))
				{
					if(nextButton.Show)
						send_RequestNext();
				}
				else if(ev.isKey(Keycode.LeftArrow,cuiKeyEvent.KeyState.Down))
				{
					if(prevButton.Show)
						send_RequestPrev();
				}
			}
		}

		/// <summary>
		/// Safe to call repeatedly; each non-null guide replaces the previous bar and its event
		/// hooks along with it.
		/// </summary>
		protected virtual void setupProgressBar(iGuide _guide)
		{
			if(_guide != null)
			{
				//Ensure that subwindows are removed if this function is called more than once.
				if(progressBar != null)
				{
					//Empty the GlossaryCaseGroup window if it is filled from another progressBar instance
					if(glossaryCaseGroup != null) glossaryCaseGroup.Parent = null;
					progressBar.Dispose();
				}

				progressBar = null;

				//Create the SectionList
                ProgressBar.SectionList sections = SimpleGuideView.generateSectionList(_guide);

                // The layout's "ProgressBarParent" window hosts the bar's section area.
                progressBar = new ProgressBar.SlideInProgressBarController(sections.Sections);
				(progressBar as ProgressBar.SlideInProgressBarController).setAutoScrollSize(true);
				(progressBar as ProgressBar.SlideInProgressBarController).expandSectionOnClick(true);
				progressBar.SectionArea.Parent = topWindow.getWindowByName("ProgressBarParent");
				// The bar takes the width the content pane leaves, e.g. a content pane of relative
				// width 0.75 gives 0.25.
				progressBar.RelativeWidth = 1.0f - contentArea.RelativeSize.x;

				progressBar.SideAlignment = ProgressBar.ProgressBarController.SIDE_ALIGNMENT.RIGHT;
				progressBar.VerticalRelativePosition = 0.0f;

				progressBar.PreventSectionDeselect = true;
				
				progressBar.SectionButtonHeight = 0.08f;
				
				(progressBar as ProgressBar.SlideInProgressBarController).DefaultEntryRelativeHeight = 0.16f;
				(progressBar as ProgressBar.SlideInProgressBarController).EntryGroupRelativeSize = new Vector2f(1.0f, 1.0f - progressBar.SectionButtonHeight * sections.Sections.Count);
				progressBar.DisableScrolling = true;

				// Section clicks go through request_openSectionID and entry toggles through
				// openEntry; both end in onPageChangeClick.
				progressBar.ProgressBarSectionOpenByUID += request_openSectionID;
				progressBar.toggleButtonEvent += openEntry;

                // Full-screen guides also reserve the glossary group's height, e.g. 0.1 more takes
                // 0.68 to 0.58. If the group was not found, glossaryCaseGroup is null, the
                // exception is swallowed and the earlier size stays.
                if(_guide.PreferredAspectRatio == SupportedAspectRatio.FullScreen)
                {
                    //If we're dealing with a full-screen layout
                    //We assume that we're using a GlossaryCaseGroup
                    SetUpGlossaryCaseWindow();
                    try
                    {
                        (progressBar as ProgressBar.SlideInProgressBarController).EntryGroupRelativeSize = new Vector2f(1.0f, 1.0f - glossaryCaseGroup.RelativeSize.y - progressBar.SectionButtonHeight * sections.Sections.Count);
                    }
                    catch(Exception)
                    {}
                }
			}
		}

		/// <summary>
		/// Only the first call looks up the group and hooks its two tab buttons, so handlers are
		/// not added twice. Later calls only reparent it into the new bar's section area, because
		/// setupProgressBar detaches it before disposing the old bar.
		/// </summary>
		private void SetUpGlossaryCaseWindow()
		{
			if(glossaryCaseGroup == null)
			{
				glossaryCaseGroup = topWindow.getWindowByName("GlossaryManualGroup");
				if(glossaryCaseGroup != null)
				{
					glossaryCaseGroup.Parent = progressBar.SectionArea;
					glossaryButton = glossaryCaseGroup.getWindowByName("GlossaryTab") as cuiButton;
					returnToCaseButton = glossaryCaseGroup.getWindowByName("ManualTab") as cuiButton;


					glossaryButton.onReleaseDelegate += onGlossaryButtonClick;
					returnToCaseButton.onReleaseDelegate += onReturnToCaseButtonClick;

					// Places the group flush against the far corner of the section area on both
					// axes, e.g. size (0.3, 0.1) gives position (0.7, 0.9).
					glossaryCaseGroup.RelativePos = new Vector2f(1.0f - glossaryCaseGroup.RelativeSize.x, 1.0f - glossaryCaseGroup.RelativeSize.y);
					Debug.Log("glossaryCaseGroup.RelativePos: " + glossaryCaseGroup.RelativePos);
					// Stylers are reapplied after reparenting so the group's styling matches its
					// new parent.
					foreach(cuiStyler styler in glossaryCaseGroup.getStylersByType<cuiStyler>())
					{
						styler.apply();
					}

					glossaryGuideHighlightWindow = glossaryCaseGroup.getWindowByName("GlossaryManualHighlight");
				}
				else
				{
					Debug.Log ("GlossaryManualGroup not found");
				}
			}
			else
			{
				glossaryCaseGroup.Parent = progressBar.SectionArea;
				foreach(cuiStyler styler in glossaryCaseGroup.getStylersByType<cuiStyler>())
				{
					styler.apply();
				}

			}
		}

		private void onGlossaryButtonClick(cuiButton sender)
		{
			onGlossaryClick(this);
		}

		private void onReturnToCaseButtonClick(cuiButton sender)
		{
			// The highlight is hidden only while HighlightGuideButton has it parented under this
			// button.
			if(sender.SubWindows.Contains(glossaryGuideHighlightWindow))
			{
				glossaryGuideHighlightWindow.Show = false;
			}
			if(onGuideClick != null) {onGuideClick(this);}
		}

		/// <summary>
		/// UnlockButtonByID: A pass-thru call to Unlock a progressBar section button by UID
		/// </summary>
		/// <param name="UID">the UID for the unlock call to the progressBar</param>
		public void UnlockButtonByID(string UID)
		{
			progressBar.UnlockButton(UID);
		}
		/// <summary>
		/// Resolves the clicked section. If that section has no pages it walks forward with
		/// tryGetNextSection until one has pages or none is left. It then requests that section's
		/// first page only if the page is unlocked. For sections A (0 pages), B (0), C (3), a click
		/// on A opens C's first page. With no listener it throws instead.
		/// </summary>
		private void request_openSectionID(ProgressBarController sender, string sectionID)
		{
            Debug.LogError ("request_openSectionID " + sectionID);
			if(onPageChangeClick != null)
			{
				iSection section = null;
				if(!currentGuide.tryGetSectionByUID(sectionID, out section))
				{
					Debug.LogError ("Cannot request_openSectionID. sectionID canot be found " + sectionID);
					return;
				}

				//If I choose a progress bar with no pages, jump down until a page is found, or you hit the end
				while(section != null && section.iPages.Count == 0)
				{
					currentGuide.tryGetNextSection(section, out section);
				}

				if(section != null && section.iPages.Count > 0)
				{
					iPage ipage = section.iPages[0];
					if(!ipage.locked)
						onPageChangeClick(this, ipage.UID);
					else
						Debug.Log (ipage.UID + " is not unlocked");
				}
				else
				{
					Debug.LogError ("failed to find a first page in section: " + (section != null ? section.Name : sectionID));
				}
			}
			else
			{
				throw new Exception("SimpleGuideView.onPageChangeClick is undefined. Warning: Cannot delegate ProgressBar OpenSection request to controller");
			}
		}
		/// <summary>
		/// Unlike section clicks, entry clicks neither skip empty sections nor check locks. Unknown
		/// UIDs and a missing listener are ignored silently.
		/// </summary>
		private void openEntry(string entryUID)
		{
			if(onPageChangeClick != null)
			{
				iSection section = null;
				if(!currentGuide.tryGetSectionByUID(entryUID, out section))
				{
					return;
				}

				if(section.iPages.Count > 0)
					onPageChangeClick(this, section.iPages[0].UID);
			}
		}
		#region GuideView Specific Interface Overrides

		/// <summary>
		/// Needs the progress bar, so set CurrentGuide first. True opens the section with UID
		/// "guide"; false passes string.Empty instead.
		/// </summary>
		public bool OpenProgressBar
		{
			get{ return openProgressBar;}
			set{ 
				openProgressBar = value;
				if(openProgressBar)
				{
					progressBar.openSection("guide");
				}
				else
				{
					progressBar.openSection(string.Empty);
				}
			}
		}

		/// <summary>
		/// Sets both state and visibility, and the hidden state also stops RightArrow in
		/// onKeyStroke.
		/// </summary>
		public bool DisableNextButton
		{
			get{ return disableNextButton;   }
			set{  
				disableNextButton = value;
				if(disableNextButton)
				{
					nextButton.State = cuiButton.ButtonState.Disabled;
					nextButton.Show = false;
				}
				else
				{
					nextButton.State = cuiButton.ButtonState.Active;
					nextButton.Show = true;
				}
			}
		}
		public bool DisablePrevButton
		{
			get{ return disablePrevButton;   }
			set{ 
				disablePrevButton = value;
				if(disablePrevButton)
				{
					prevButton.State = cuiButton.ButtonState.Disabled;
					prevButton.Show = false;
				}
				else
				{
					prevButton.State = cuiButton.ButtonState.Active;
					prevButton.Show = true;
				}
			}
		}

		/// <summary>
		/// Does nothing to the button until the full-screen setup has found it, though the flag is
		/// still stored. Re-enabling only acts on a button that is currently Disabled; it swaps the
		/// label font back along with the state.
		/// </summary>
		public bool DisableReturnToCaseButton
		{
			get{ return disableReturnToCase;   }
			set
			{ 
				disableReturnToCase = value;
				if(returnToCaseButton  != null)
				{
					if(disableReturnToCase)
					{
						returnToCaseButton.State = cuiButton.ButtonState.Disabled;
						cuiLabel textLabel = returnToCaseButton.getWindowByType<cuiLabel>();
						if(textLabel != null)
						{
							textLabel.Font = dtManager.getDTManager().getFont("ProgressBar.SectionTitle.Disabled.Test"); 
						}
					}
					else if(returnToCaseButton.State == cuiButton.ButtonState.Disabled)
					{
						returnToCaseButton.State = cuiButton.ButtonState.Active;
						cuiLabel textLabel = returnToCaseButton.getWindowByType<cuiLabel>();
						if(textLabel != null)
						{
							textLabel.Font = dtManager.getDTManager().getFont("ProgressBar.SectionTitle.Test"); 
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the single highlight window onto the return-to-case button;
		/// onReturnToCaseButtonClick hides it again.
		/// </summary>
		public void HighlightGuideButton()
		{
			if(glossaryGuideHighlightWindow != null)
			{
				glossaryGuideHighlightWindow.Parent = returnToCaseButton;
				//force update the position
				glossaryGuideHighlightWindow.RelativePos = new Vector2f(0, 1);
				glossaryGuideHighlightWindow.RelativePos = new Vector2f(0, 0);
				glossaryGuideHighlightWindow.Show = true;
			}
		}



		#endregion


		#region Next/Prev
		void nextButton_OnRelease(cuiButton sender)
		{
			send_RequestNext();
		}
		void prevButton_OnRelease(cuiButton sender)
		{
			send_RequestPrev();
		}
		void send_RequestNext()
		{
			if(onNextButtonClick != null)
				onNextButtonClick(this);
		}
		void send_RequestPrev()
		{
			if(onPrevButtonClick != null)
				onPrevButtonClick(this);
		}
		#endregion
		/// <summary>
		/// Generates the section list.
		/// </summary>
		/// <returns>The section list.</returns>
		/// <param name="_guide">Guide.</param>
		public static ProgressBar.SectionList generateSectionList(iGuide _guide)
		{
			ProgressBar.SectionList sections = new ProgressBar.SectionList();

			bool lightGrey = false;
			ProgressBar.Section progBarSection = null;
			foreach(iSection iSection in _guide.iSections)
			{
				if(iSection.AccessLevel != AccessLevelRight.HIDDEN)
				{
					string TOC_Color = iSection.TOC_Color;
					if(TOC_Color == string.Empty)
					{
						lightGrey = !lightGrey;
						TOC_Color = "NewProgressBar.ProgressBarSection.LightGrey";
						if(lightGrey)
							TOC_Color = "NewProgressBar.ProgressBarSection.MediumGrey";
					}

					if(iSection.Subsection == false || progBarSection == null)
					{
						progBarSection = new ProgressBar.Section(iSection.UID, TOC_Color, iSection.Name, true, false, iSection.locked);
						sections.Sections.Add(progBarSection);
					}
					else
					{
						progBarSection.Entries.Add(new ProgressBar.Entry(iSection.UID, iSection.GetType().ToString(), 
							iSection.Name, true, false, iSection.locked, iSection.Entry_Color, string.Empty));
					}
				}
			}

			return sections;
		}

		/// <summary>
		/// The interface's CurrentPage forwards to the base class property, so both names read and
		/// write the same page.
		/// </summary>
		iPage GuideView.CurrentPage 
		{ 
			get{  return CurrentPage; } 
			set{  CurrentPage = value; } 
		}

	}
}
