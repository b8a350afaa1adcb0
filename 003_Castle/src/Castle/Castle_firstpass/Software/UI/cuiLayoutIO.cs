/*
 * A reader returns a layout's top window and all its windows, either as live cuiWindow objects or
 * as data types. A writer saves one top window's data, a list of window data, or a list of live
 * windows.
 */
using System.Collections.Generic;

namespace Castle {
	public interface cuiLayoutReader {
		cuiWindow getTopWindow();

		cuiWindowDataType getTopWindowDataType();

		List<cuiWindow> getWindows();

		List<cuiWindowDataType> getWindowsDataType();
	}

	public interface cuiLayoutWriter {
		void write(cuiWindowDataType topWindow);

		void write(List<cuiWindowDataType> windows);
		
		void write(List<cuiWindow> windows);
	}
}
