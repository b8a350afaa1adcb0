using System.Collections.Generic;
using Castle;

namespace CyleTia
{
	/// <summary>
	/// A widget with windows (views) of its own: the unit that holds it parents its top windows into the page
	/// window on start, takes them out on end, and destroys them with its own.
	/// </summary>
	public interface WidgetWithViews
	{
		IList<cuiWindow> TopWindows { get; }

		IList<Castle.Layouts.LayoutModel> Views { get; }

		void destroyTopWindows();
	}
}
