/*
 * Builds a case-study page view from an XML layout and keeps a slide-in progress bar in step with
 * the case and the current page. Setting CurrentCase disposes any previous bar and builds a new
 * one from the case's visible sections, then moves the glossary/guide button group onto the new
 * bar. A page change presses that page's bar button and releases the one pressed before it. Clicks
 * on bar entries become onPageChangeClick, and clicks on the guide or glossary tabs become
 * onGuideClick or onGlossaryClick. Showing or hiding those two tabs changes the bar's relative
 * height.
 */
namespace CyleTia.Case
{
	using System;
	using Castle;
	using Castle.Generics;
	using Castle.Units;
	using ProgressBar;
	using UnityEngine;

	public class SimpleCaseStudyView : PageView_Base, IDisposable, CaseStudyView
	{
		#region --- CaseStudyView event ---

		public event CaseStudyViewEvent onGuideClick;
		public event CaseStudyViewEvent onGlossaryClick;
		public event CaseStudyProgressEvent onPageChangeClick;

		#endregion --- CaseStudyView event ---

		#region --- cuiWindows ---

		private Castle.cuiWindow topWindow;
		private Castle.cuiWindow contentArea;

		private Castle.cuiWindow progressBarArea;

		private Castle.cuiWindow glossaryManualGroup;
		private cuiRadioButton guideButton;
		private cuiRadioButton glossaryButton;
		private cuiRadioButton periodicTableButton;

		private Castle.cuiColorWindow background;
		private cuiWindow glossaryGuideHighlightWindow;

		#endregion --- cuiWindows ---

		#region --- CaseStudy Controls ---

		private iCase currentCase;
		private ProgressBarController progressBar;

		#endregion --- CaseStudy Controls ---

		private string handlePageChange_prevPageID = string.Empty;

		#region --- public methods ---

		/// <summary>
		/// Looks up every named window once and keeps it in a field, so the layout must contain
		/// these names. The guide and glossary tabs are subscribed on both click and release, so
		/// clickToggleManualGlossary can run twice for one press.
		/// </summary>
		public SimpleCaseStudyView()
		{
			// need to load else the paths aren't initiated...
			dtManager.loadSourceFromResource("Libraries/ProgressBar/ProgressBar/Resources/ProgressBar/Layouts/ProgressBar/PrefabPaths.xml");

			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
			layoutReader.loadFromResource("BookEditor/Resources/Layouts/SimpleCaseStudyView.xml", null);

			topWindow = layoutReader.getTopWindow();
			contentArea = topWindow.getWindowByName("ContentPane");

			progressBarArea = topWindow.getWindowByName("ProgressBarArea");//progressbar moved with scroll
			background = topWindow.getWindowByName("PageBackgroundWindow") as cuiColorWindow;

			glossaryManualGroup = topWindow.getWindowByName("GlossaryManualRadioGroup");
			glossaryButton = glossaryManualGroup.getWindowByName("GlossaryTab") as cuiRadioButton;
			guideButton = glossaryManualGroup.getWindowByName("ManualTab") as cuiRadioButton;
			periodicTableButton = topWindow.getWindowByName("PeriodicTableTab") as cuiRadioButton;
			guideButton.ActivationStyle = cuiMouseEvent.MouseState.LEFT_BUTTON;
			glossaryButton.ActivationStyle = cuiMouseEvent.MouseState.LEFT_BUTTON;
      // off by default
			ShowGlossaryButton = false;
			ShowGuideButton = false;

			glossaryGuideHighlightWindow = glossaryManualGroup.getWindowByName("GlossaryManualHighlight");

			guideButton.onClickDelegate += clickToggleManualGlossary;
			guideButton.onReleaseDelegate += clickToggleManualGlossary;
			glossaryButton.onClickDelegate += clickToggleManualGlossary;
			glossaryButton.onReleaseDelegate += clickToggleManualGlossary;
		}

		#region --- System.IDisposable members ---

		/// <summary>
		/// Destroys the window tree first, then disposes the progress bar created by the last
		/// CurrentCase assignment.
		/// </summary>
		public virtual void Dispose()
		{
			TopWindow.destroy();
			progressBar.Dispose();
		}

		#endregion --- System.IDisposable members ---

		#region --- PageModule_Base overrides ---

		public override cuiWindow TopWindow
		{
			get { return this.topWindow; }
		}

		public override Castle.cuiWindow ContentArea
		{
			get { return contentArea; }
		}

		protected override cuiColorWindow BackgroundColor
		{
			get { return background; }
		}

		/// <summary>
		/// Assigning null stores null but leaves the existing progress bar in place, because
		/// setupProgressBar ignores a null case.
		/// </summary>
		public iCase CurrentCase
		{
			get { return currentCase; }
			set
			{
				currentCase = value;
				setupProgressBar(currentCase);
			}
		}

		/// <summary>
		/// Presses and unfolds the new page's button, then releases the previous page's button if
		/// it differs. The empty-string start value means nothing is released on the first call.
		/// For example, with the previous page "A" and the new page "B", B is pressed, A is
		/// released, and "B" is stored. Showing the same page again releases nothing.
		/// </summary>
		protected override void handlePageChange(iPage currentPage)
		{
			if (currentPage != null && progressBar != null)
			{
				this.progressBar.DepressButton(currentPage.UID);
        // Only in a build run does the button's visibility follow the page's ShowInProgressBar
        // flag.
        if(CyviNia.RunAsBuild)
        {
          progressBar.ShowButton(currentPage.UID, currentPage.ShowInProgressBar);
        }

				this.progressBar.UnfoldMenu(currentPage.UID);
				if (currentPage.UID != handlePageChange_prevPageID && handlePageChange_prevPageID != string.Empty)
				{
					this.progressBar.ReleaseButton(handlePageChange_prevPageID);
				}

				handlePageChange_prevPageID = currentPage.UID;
			}
		}

		#endregion --- PageModule_Base overrides ---

		/// <summary>
		/// Rebuilds the bar from scratch on each call. The glossary group is detached before the
		/// old bar is disposed, so it is not left attached to that bar's section area.
		/// </summary>
		protected void setupProgressBar(iCase _case)
		{
			if (_case != null)
			{
				if (progressBar != null)
				{
					glossaryManualGroup.Parent = null;// detach from last progress bar
					progressBar.Dispose();
				}
				progressBar = null;

				SectionList sectionList = generateSectionList(_case);

				progressBar = new global::ProgressBar.SlideInProgressBarController(sectionList.Sections);

				progressBar.SectionArea.Parent = progressBarArea;

				progressBar.RelativeWidth = 0.1f;
				progressBar.SideAlignment = global::ProgressBar.ProgressBarController.SIDE_ALIGNMENT.RIGHT;
				progressBar.VerticalRelativePosition = 0f;
				progressBar.PreventSectionDeselect = true;
				progressBar.SectionButtonHeight = 0.08f;
				(progressBar as SlideInProgressBarController).DefaultEntryRelativeHeight = 0.2f;
				(progressBar as SlideInProgressBarController).EntryGroupRelativeSize = new Vector2f(1f, 1f - (progressBar.SectionButtonHeight * sectionList.Sections.Count));
				progressBar.toggleButtonEvent += new global::ProgressBar.ProgressBarController.ProgressBarController_ButtonEvent(openEntry);



        // In a build run, the buttons of pages flagged not to show in the progress bar are hidden
        // right after creation.
        if(CyviNia.RunAsBuild)
        {
          for(int x=0; x<_case.iPages.Count; x++)
          {
            if(!_case.iPages[x].ShowInProgressBar)
            {
              Debug.Log("<color=orange>progressBar.ShowButton(_case.iPages[x].UID, false) " + _case.iPages[x].UID + "</color>");
              progressBar.ShowButton(_case.iPages[x].UID, false);
            }
          }
        }

				// The height can only be applied now that a bar exists. The group is then
				// reattached to the new section area, and Show is cycled false then true so it is
				// shown again there.
				updateProgressBarHeight();
				glossaryManualGroup.Parent = progressBar.SectionArea;
				glossaryManualGroup.Show = false;
				glossaryManualGroup.Show = true;
        Debug.Log("glossaryManualGroup.Show");

			}
		}

    /// <summary>
    /// The getter copes with a missing button, but the setter does not check for one.
    /// </summary>
    public bool ShowGlossaryButton
    {
      get
      {
        if (glossaryButton == null)
          return false;
        return glossaryButton.Show;
      }
      set
      {
        glossaryButton.Show = value;
        this.updateProgressBarHeight();
      }
    }

    public bool ShowGuideButton
    {
      get
      {
        if (guideButton == null)
          return false;
        return guideButton.Show;
      }
      set
      {
        guideButton.Show = value;
        this.updateProgressBarHeight();
      }
    }

		/// <summary>
		/// Reads true only in the ON_RELEASE state, so DISABLED or ON_NEUTRAL both read as false.
		/// Writing false sets ON_NEUTRAL, which also clears DISABLED.
		/// </summary>
		public bool ToggleGlossaryButton
		{
			get { return glossaryButton.State == cuiRadioButton.ButtonState.ON_RELEASE; }
			set
			{
				if (value)
					glossaryButton.State = cuiRadioButton.ButtonState.ON_RELEASE;
				else
					glossaryButton.State = cuiRadioButton.ButtonState.ON_NEUTRAL;
			}
		}

		public bool TogglePeriodicTableButton
		{
			get { return periodicTableButton.State == cuiRadioButton.ButtonState.ON_RELEASE; }
			set
			{
				if (value)
					periodicTableButton.State = cuiRadioButton.ButtonState.ON_RELEASE;
				else
					periodicTableButton.State = cuiRadioButton.ButtonState.ON_NEUTRAL;
			}
		}

		public bool ToggleGuideButton
		{
			get { return guideButton.State == cuiRadioButton.ButtonState.ON_RELEASE; }
			set
			{
				if (value)
					guideButton.State = cuiRadioButton.ButtonState.ON_RELEASE;
				else
					guideButton.State = cuiRadioButton.ButtonState.ON_NEUTRAL;
			}
		}

		/// <summary>
		/// Writing true sets ON_NEUTRAL even on an enabled button, which clears any pressed
		/// ON_RELEASE state.
		/// </summary>
		public bool GuideButtonEnabled
		{
			get
			{
				if (guideButton.State == cuiRadioButton.ButtonState.DISABLED)
					return false;
				else
					return true;
			}
			set
			{
				if (value)
					guideButton.State = cuiRadioButton.ButtonState.ON_NEUTRAL;
				else
					guideButton.State = cuiRadioButton.ButtonState.DISABLED;
			}
		}

		/// <summary>
		/// Unlocks the page before highlighting it and unfolding its menu, so the page becomes
		/// reachable and visible in the bar together.
		/// </summary>
		public void HighlightAndUnlockPage(string pageUID)
		{
      Debug.Log("HighlightAndUnlockPage: " + pageUID);
      progressBar.UnlockButton(pageUID);
			progressBar.HighlightButton(pageUID, true);
			progressBar.UnfoldMenu(pageUID);
		}
		/// <summary>
		/// Reparents the shared highlight window onto the guide tab. clickToggleManualGlossary
		/// hides it again once that tab is clicked.
		/// </summary>
		public void HighlightGuideButton()
		{
			glossaryGuideHighlightWindow.Parent = guideButton;
			glossaryGuideHighlightWindow.RelativePos = new Vector2f(0.0f, 1);

			// trigger on repositioned
			glossaryGuideHighlightWindow.RelativePos = new Vector2f(0f, 0f);
			glossaryGuideHighlightWindow.Show = true;
		}

		public void HighlightButton(string uid, bool highlightOn)
		{
      Debug.Log("HighlightButton: " + uid + " highlightOn:" + highlightOn);
      progressBar.HighlightButton(uid, highlightOn);
      progressBar.UnfoldMenu(uid);
		}

    public void ShowButton(string uid, bool showButton)
    {
      progressBar.ShowButton(uid, showButton);
    }

		public void LockPage(string pageUID)
		{
			progressBar.LockButton(pageUID);
		}

		#endregion --- public methods ---

		#region --- privateMethods ---

		/// <summary>
		/// The glossary tab takes priority: glossary shown gives 0.856, only the guide shown gives
		/// 0.926, and neither shown gives the full 1.
		/// </summary>
		private void updateProgressBarHeight()
		{
			if (progressBar == null)
				return;
			if (ShowGlossaryButton)
				progressBar.RelativeHeight = 0.856f;
			else if (ShowGuideButton)
				progressBar.RelativeHeight = .926f;
			else
				progressBar.RelativeHeight = 1f;
		}

		/// <summary>
		/// Raises onPageChangeClick only when there is a subscriber and the current case holds a
		/// page with this UID. Unknown UIDs are dropped silently.
		/// </summary>
		private void openEntry(string entryUID)
		{
			if (onPageChangeClick != null)
			{   
				iPage page = null;
				if (currentCase.tryGetPageByUID(entryUID, out page))
				{
					onPageChangeClick(this, entryUID);
				}
				else
					return;
			}
			else
				return;
		}

		/// <summary>
		/// The highlight window is hidden only when it currently sits under the clicked tab, so
		/// clicking the other tab leaves it visible.
		/// </summary>
		private void clickToggleManualGlossary(cuiButton button)
		{
			// remove highlight window (if available)
			if (button == guideButton)
			{
				if (onGuideClick != null)
					onGuideClick(this);
			}
			else if (button == glossaryButton)
			{
				if (onGlossaryClick != null)
					onGlossaryClick(this);
			}

			if (button.SubWindows.Contains(glossaryGuideHighlightWindow))
			{
				glossaryGuideHighlightWindow.Show = false;

			}
		}

		#endregion --- privateMethods ---

		#region --- public interface ---

		public ProgressBarController ProgressBar
		{
			get { return progressBar; }
		}

		public bool ShowProgressBar
		{
			get { return progressBarArea.Show; }
			set { progressBarArea.Show = value; }
		}
		/// <summary>
		/// Sections with HIDDEN access are skipped, and every page of a kept section becomes one
		/// entry in page order. Entry lock state comes from the page only in a build run; otherwise
		/// every entry is unlocked.
		/// </summary>
		public static SectionList generateSectionList(iCase _case)
		{
			global::ProgressBar.SectionList sectionList = new SectionList();
			foreach (iSection section in _case.iSections)
			{
				if (section.AccessLevel != AccessLevelRight.HIDDEN)
				{
					global::ProgressBar.Section sectionInList = new global::ProgressBar.Section(section.UID, section.TOC_Color, section.Title, true, false, false);
					foreach (iPage entry in section.iPages)
					{
            if (CyviNia.RunAsBuild)
            {
              sectionInList.Entries.Add(new Entry(entry.UID, entry.GetType().ToString(), entry.Name, entry.isCompleted, false, entry.locked, section.Entry_Color, string.Empty));
            }else
            {
              sectionInList.Entries.Add(new Entry(entry.UID, entry.GetType().ToString(), entry.Name, entry.isCompleted, false, false, section.Entry_Color, string.Empty));
            }
					}
					sectionList.Sections.Add(sectionInList);
				}
			}

			return sectionList;
		}

		/// <summary>
		/// Delegates to the current progress bar, so a case must have been set first.
		/// </summary>
		public void ChangePageOrder(string pageUID, int newIndex)
		{
			this.ProgressBar.ChangePageOrder(pageUID, newIndex);
		}

		#endregion --- public interface ---

    #region --- IPageView explicit interface members ---
    //When you explicitly define members in an interface, you need to specify the name of the interface followed by the name of the member:
    iPage CaseStudyView.CurrentPage
    {
      get { return CurrentPage; }
      set { CurrentPage = value; }
    }

    bool CaseStudyView.DestroyPageWindowOnEnd
    {
      get { return DestroyPageWindowOnEnd; }
      set { DestroyPageWindowOnEnd = value; }
    }

    #endregion --- IPageView explicit interface members ---
  }
}
