/*
 * Table-of-contents view contract. Chapter and page choices are reported as integer indices
 * through its events, and the view can be told to open a Chapter or focus a Page.
 */
using Castle;
using System;
using UnityEngine;

namespace CyleTia.Book
{
	public interface TOCView : IDisposable
	{
		event TOC_ChaptersEvent onChangeChapter;
		event TOC_ChapterPageEvent onChangePage;

		cuiWindow TopWindow { get; }
		cuiWindow Content { get; set; }

		void openChapter(Chapter ch);

		void focusPage(Page page);
	}

	public delegate void TOC_ChaptersEvent(TOCView sender, int chapter);

	public delegate void TOC_ChapterPageEvent(TOCView sender, int chapter, int page);
}
