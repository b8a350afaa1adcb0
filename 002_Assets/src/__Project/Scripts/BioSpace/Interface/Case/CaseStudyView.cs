/*
 * Case-study view contract for a top window and content area that show the current case and page.
 * Guide, glossary and progress-bar controls can be toggled, shown or enabled. Clicks come back as
 * events, and a page-change click carries the target page UID as a string.
 */
using Castle;
using ProgressBar;
using System;
using UnityEngine;

namespace CyleTia.Case
{
	public interface CaseStudyView : IDisposable
	{
		event CaseStudyViewEvent onGuideClick;
		event CaseStudyViewEvent onGlossaryClick;
		event CaseStudyProgressEvent onPageChangeClick;

		cuiWindow TopWindow { get; }

		cuiWindow ContentArea { get; }

		iCase CurrentCase { get; set; }

		iPage CurrentPage { get; set; }

		bool ShowGlossaryButton { get; set; }
		bool ShowGuideButton { get; set; }
		bool ToggleGlossaryButton { get; set; }
		bool TogglePeriodicTableButton { get; set; }
		bool ToggleGuideButton { get; set; }

		bool GuideButtonEnabled { get;  set; }
		bool DestroyPageWindowOnEnd { get; set; }

		bool ShowProgressBar { get; set; }

		/// <summary>
		/// Pages and buttons here are addressed by string UID for highlighting, showing, locking,
		/// unlocking and reordering.
		/// </summary>
		void HighlightAndUnlockPage(string pageUID);

		void HighlightGuideButton();
		void HighlightButton(string uid, bool highlightOn);
		void ShowButton(string uid, bool showButton);

		void LockPage(string pageUID);

		/// <summary>
		/// Takes the same page UID and index pair as iCase.tryReorderPageInSection.
		/// </summary>
		void ChangePageOrder(string pageUID, int newIndex);

		ProgressBarController ProgressBar { get; }
	}

	public delegate void CaseStudyViewEvent(CaseStudyView view);
	
	public delegate void CaseStudyProgressEvent(CaseStudyView sender, string pageUID);
}
