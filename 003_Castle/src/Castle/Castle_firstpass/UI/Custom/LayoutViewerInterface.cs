/*
 * Declares what a layout viewer exposes: layout paths, its window manager, a dtManager and the top
 * window.
 */
using System.Collections.Generic;
using Castle;

namespace Castle {
	public interface LayoutViewerInterface {
		List<string> LayoutPaths { get; }
		cuiWindowManagerMulti_Unity3DOrtho WindowManager { get; }
		dtManager DtManager { get; set; }
		cuiWindow TopWindow { get; }
	}
}
