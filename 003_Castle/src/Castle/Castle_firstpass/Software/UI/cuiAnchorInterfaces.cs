using System.Collections.Generic;
using UnityEngine;
using static Castle.Defines;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// A Window Anchor holds an Anchored Window abstract class.  The anchor is used to orient the window
	/// within the correct window manager and is the main presence of the window inside the scene.
	/// </summary>
	public interface cuiWindowAnchor {
	    /**
	     * This method intentionally hides setWindow(), which should have been private in the first place.
	     * it was moved to be a protected member of BaseCuiWindowAnchor.  If you need to associate an
	     * anchor to a window use that object's setAnchor() method.
	     */
        cuiAnchoredWindow Target{ get; set; }
		
		void setParentTransform(UnityEngine.Transform transform);

		void addSubAnchor(cuiWindowAnchor anchor);
		
		void removeSubAnchor(cuiWindowAnchor anchor);

		void removeFromParentAnchor();
		
		LinkedList<cuiWindowAnchor> getSubAnchor();
		
		void destroyAnchor();
		
		void setRenderQueueOverride(bool set, int renderQueue);

		cuiWindowAnchor Parent { get; set; }

		GameObject WindowObject { get; }
	
		/*
		 * Recursively updates
		 */
		void updateWindowActiveRec(bool parentActive);
		
		void update();

		Vector3 getCorner(int corner);

		int Layer { get; set; }
		
		float Depth { get; set; }

        cuiWindowManagerCamera WindowManagerCamera { get; set; }
	}
}
