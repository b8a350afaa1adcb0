/*
 * View contract for a paged book, with previous and next page-turn events, a top window and a
 * settable current page.
 */
using Castle;
using System;
using UnityEngine;

namespace CyleTia.Book
{
	public interface BookView : IDisposable
	{
		event BookViewEvent onPreviousPageTurn;
		event BookViewEvent onNextPageTurn;

		cuiWindow TopWindow { get; }

		Page CurrentPage { get; set; }
	}
	public delegate void BookViewEvent(BookView view);
}
