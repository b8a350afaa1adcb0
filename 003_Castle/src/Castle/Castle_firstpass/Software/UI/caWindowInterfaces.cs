/*
 * Declares a window that exposes its camera and raises an event when that camera changes.
 */
using UnityEngine;
using Castle.Units;

namespace Castle {
	public interface cuiCameraWindowInteface {
		event Defines.BasicWindowDelegate onCameraChange;

		object Camera { get; }
	}
}
