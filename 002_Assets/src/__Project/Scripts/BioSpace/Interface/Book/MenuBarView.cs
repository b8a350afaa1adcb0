/*
 * Book menu bar view contract. Back, table-of-contents and quit requests arrive as events that
 * carry the sender. Auto-hide and show control visibility, and ContextButton picks one button from
 * MenuBarView_ContextButton.
 */
using Castle;
using System;
using UnityEngine;

namespace CyleTia.Book
{
	public interface MenuBarView : IDisposable
	{
		event MenuBarViewEvent RequestBack;
		event MenuBarViewEvent RequestTOC;
		event MenuBarViewEvent RequestQuit;
		bool AutoHide { get; set; }
		void show();

		MenuBarView_ContextButton ContextButton { get; set; }

		cuiWindow TopWindow { get; }
	}
	public delegate void MenuBarViewEvent(MenuBarView sender);

	/// <summary>
	/// Choices for ContextButton, where NONE is a value of its own beside TOC and BACK.
	/// </summary>
	public enum MenuBarView_ContextButton
	{
		TOC,
		BACK,
		NONE
	}
}
