/*
 * Widget container that starts under a parent window and later ends.
 */
using System.Collections.Generic;

namespace CyleTia
{
	public interface iWidgetContainer : iContainer
	{
        IList<Widget> iwidgets { get; }

		void start(Castle.cuiWindow parent);
		void end();
	}
}
