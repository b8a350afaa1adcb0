/*
 * Attaches a component that follows a GameObject on screen. Each frame it projects the object's
 * world position through a chosen camera into pixel coordinates measured from the top-left, stores
 * them, moves an optional target window to that point plus an offset, and raises onScreenPosEvent.
 * The makeTracker factories add the component and pick either a given camera or Camera.main. The
 * offset is either fixed pixels or a fraction of the window's size, and setting either one
 * switches the mode and refreshes the position at once.
 */
namespace Castle {
	using UnityEngine;
	using Castle.Units;
	
	public class cauGameObjectTracker_Mono : MonoBehaviour, Castle.Utilities.cauGameObjectTracker {
		public event Defines.OnPositionDelegate onScreenPosEvent;

		public static Castle.Utilities.cauGameObjectTracker makeTracker(GameObject sourceGameObject, Camera camera = null, cuiWindow targetWindow = null) {
			if (sourceGameObject != null) {
				// AddComponent adds a fresh tracker on each call, so calling makeTracker twice on
				// one object gives it two trackers.
				cauGameObjectTracker_Mono cauTracker = (cauGameObjectTracker_Mono)sourceGameObject.AddComponent(typeof(cauGameObjectTracker_Mono));
				cauTracker.TargetWindow = targetWindow;
				
				if (camera != null) {
					cauTracker.FromCamera = camera; } 
				else {
					cauTracker.useCameraMain = true; }
				
				Debug.Log("UseCameraMain: " + cauTracker.useCameraMain);
				return cauTracker;
			}
			return null;
		}
		// this function doesn't allow the client to specify an actual camera to use
		public static Castle.Utilities.cauGameObjectTracker makeTracker(GameObject sourceGameObject, bool useCameraMain, cuiWindow targetWindow = null) {
			if (sourceGameObject != null) {
				cauGameObjectTracker_Mono cauTracker = (cauGameObjectTracker_Mono)sourceGameObject.AddComponent(typeof(cauGameObjectTracker_Mono));
				cauTracker.useCameraMain = true;
				cauTracker.TargetWindow = targetWindow;
				return cauTracker;
			}
			return null;
		}
		
		/* Pure Tracker Stuff */
		private Vector2i screenPos;
		public Vector2i ScreenPos { get { return screenPos; } }
		private void updateScreenPos(Vector2i pos) {
			screenPos = pos;
			if (TargetWindow != null) { TargetWindow.Pos = pos + AppliableOffset; }
			if (onScreenPosEvent != null) { onScreenPosEvent(screenPos); }
		}
		
		/* Camera Reference Stuff */
		public GameObject SourceGameObject { get { return this.gameObject; } }
		public bool useCameraMain = false;
		public Camera fromCamera = null;
		/// <summary>
		/// When useCameraMain is set it wins over fromCamera, and Camera.main is read on each
		/// access, so a change of main camera is picked up.
		/// </summary>
		public Camera FromCamera { get { if (this.useCameraMain) return Camera.main; return fromCamera; } set { fromCamera = value; } }
		
		/* Target Window Stuff */
		cuiWindow targetWindow = null;
		public cuiWindow TargetWindow { get { return targetWindow; } set { targetWindow = value; } }
		
		/* Offset of the thing */
		bool useRelativeOffset = false;
		Vector2i offset = new Vector2i(0, 0);
		/// <summary>
		/// Calling Update here moves the window right away instead of waiting for the next frame.
		/// </summary>
		public Vector2i Offset { get { return this.offset; } set { this.offset = value; this.useRelativeOffset = false; Update(); } }
		Vector2f relativeOffset;
		public Vector2f RelativeOffset { get { return this.relativeOffset; } set { this.relativeOffset = value; this.useRelativeOffset = true; Update(); } }
		/// <summary>
		/// Relative mode scales by the window's size: a 200x100 window with relativeOffset (0.5,
		/// -1) gives (100, -100). Without a window it falls back to zero.
		/// </summary>
		protected Vector2i AppliableOffset { get { if (this.useRelativeOffset == true) { if (this.TargetWindow != null && this.SourceGameObject != null) { return new Vector2i(TargetWindow.Size.x * relativeOffset.x, TargetWindow.Size.y * relativeOffset.y); } return new Vector2i(0, 0); } return this.offset; } }
		

		
		/* Control Stuff */
		void Update( ) {
			if (this.FromCamera != null) {
				Vector3 viewportPos = FromCamera.WorldToViewportPoint( this.gameObject.transform.position );
				Vector2i camResolution = new Vector2i(FromCamera.pixelWidth, FromCamera.pixelHeight);
				camResolution.x = (int)((float)camResolution.x * viewportPos.x);
				// Viewport y grows upward, so it is flipped. On an 800x600 camera, viewport (0.25,
				// 0.75) becomes pixel (200, 150).
				camResolution.y = camResolution.y - (int)((float)camResolution.y * viewportPos.y);
				
				updateScreenPos( camResolution ); }
		}
	}
}
