/*
 * Guide view contract. Guide, glossary, previous and next clicks arrive as events, and page-change
 * requests carry the target page UID. It holds the current guide and page, and flags disable
 * navigation and the return-to-case button or open the progress bar.
 */
using System;
using Castle;
using UnityEngine;

namespace CyleTia.Guide
{
	public interface GuideView : IDisposable
	{
		event GuideViewEvent onGuideClick;
		event GuideViewEvent onGlossaryClick;
		event GuideProgressEvent onPageChangeClick;
		event GuideViewEvent onNextButtonClick;
		event GuideViewEvent onPrevButtonClick;

		cuiWindow TopWindow { get; }

		iGuide CurrentGuide { get; set; }

		iPage CurrentPage { get; set; }

		bool DisablePrevButton { get; set; }

		bool DisableNextButton { get; set; }

		bool OpenProgressBar { get; set; }

		bool DisableReturnToCaseButton { get; set; }

		/// <summary>
		/// Buttons are unlocked by their string UID.
		/// </summary>
		void UnlockButtonByID(string UID);

		void HighlightGuideButton();
	}

	public delegate void GuideViewEvent(GuideView view);

	public delegate void GuideProgressEvent(GuideView sender, string pageUID);
}
