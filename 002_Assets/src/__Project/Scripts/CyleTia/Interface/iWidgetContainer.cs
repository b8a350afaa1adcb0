using System.Collections.Generic;

namespace CyleTia
{
	public interface iWidgetContainer
	{
        IList<Widget> iwidgets { get; }

		void start(Castle.cuiWindow parent);
		void end();
	}
}
