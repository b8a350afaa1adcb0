using UnityEngine;
using Castle;
using static Castle.Defines;
using Castle.Units;

namespace Castle {
	/**
	 * This interfaces defines anything that needs to know about the layer assignment
	 * of the window/Anchor
	 */
	public interface cuiWindowLayer {
		//the layer of the window.  Not all windows have layers.  
		int Layer { get; }

		int LayerCullingMask { get; }
	}
}
