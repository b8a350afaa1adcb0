using UnityEngine;
using Castle.Units;

namespace Castle {
	public interface cuiCameraWindowInteface {
		event BasicWindowDelegate onCameraChange;

		object Camera { get; }
	}
}
