/*
 * Wraps a camera in a GUI window and turns size, position, visibility and window-manager changes
 * into refreshes of the camera's pixel rectangle and visibility. A change that arrives outside the
 * window manager's update loop is queued on the manager's one-shot update event. A change that
 * arrives inside the loop runs at once. The base refresh methods and the Camera property do
 * nothing, so the platform subclass picked by the factory supplies the behavior. FOV and camera
 * name are saved to and read from attribute pairs using invariant culture.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Units;
using Castle.IO;
using Castle.Generics;
using System.Globalization;

namespace Castle
{
 /// <summary>
 /// A camera window.
 /// </summary>
 public class cuiCameraWindow : cuiWindow, cuiCameraWindowInteface
	{
		#region data
		//----------------------------------------------------------------------
		// DATA
		//----------------------------------------------------------------------

		public event Defines.BasicWindowDelegate onCameraChange;

		/// <summary>
		/// Stays -1 until FOV is assigned, and is serialized as -1 if never set.
		/// </summary>
		protected float fov = -1;
		protected string cameraName = string.Empty;
		
		#endregion

		#region make

		//----------------------------------------------------------------------
		// make
		//----------------------------------------------------------------------

		protected cuiCameraWindow(cuiWindow parent, string name) : base (parent, name) {
			// Size and screen-position changes only refresh the pixel rectangle, show changes only
			// refresh visibility, and a window-manager change refreshes both.
			this.OnSizeEvent += changePose;
			this.OnScreenPosEvent += changePose;
			this.onWindowShowEvent += changeShow;
			this.OnWindowManagerChange += changeAll;
		}
		
		public static cuiCameraWindow makeCameraWindow(cuiWindow parent, string name = "") {
			// Only UNITY3D selects the orthographic subclass; every other implementation setting
			// falls back to cuiCameraWindow_Unity.
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				return cuiCameraWindow_Unity3DOrtho.makeCameraWindow_Unity3DOrtho(parent, null, name);
			}
			return cuiCameraWindow_Unity.makeCameraWindow_Unity(parent, null, name);
		}
		
		public static cuiCameraWindow makeCameraWindow(cuiWindow parent, Camera camera, string name = "") {
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				return cuiCameraWindow_Unity3DOrtho.makeCameraWindow_Unity3DOrtho(parent, camera, name);
			}
			return cuiCameraWindow_Unity.makeCameraWindow_Unity(parent, camera, name);
		}

		#endregion

		#region functions

		//----------------------------------------------------------------------
		// functions
		//----------------------------------------------------------------------
		public virtual void setCamera(string cameraName) {
			// (unity) (1 to 1 impl)
			this.cameraName = cameraName;
		}

		protected void changeAll(cuiManagedObject sender) {
			// With no window manager nothing is queued or run, so no refresh happens until a
			// manager is attached and raises OnWindowManagerChange.
			if (this.WindowManager != null) {
				if (!WindowManager.isInUpdateLoop()) {
					// Outside the update loop the refresh waits for the manager's next one-shot
					// update; inside the loop it runs immediately instead of being queued.
					WindowManager.OnUpdateOnce += updatePixelRect;
				} else {
					updatePixelRect();
				}
				if (!WindowManager.isInUpdateLoop()) {
					WindowManager.OnUpdateOnce += updateShow;
				} else {
					updateShow();
				}
			}
		}
		protected void changePose(cuiWindow sender = null) {
			if (this.WindowManager != null) {
				if (!WindowManager.isInUpdateLoop()) {
					WindowManager.OnUpdateOnce += updatePixelRect;
				} else {
					updatePixelRect();
				}
			}
		}
		protected void changeShow(cuiWindow sender = null, bool show = false) {
			if (this.WindowManager != null) {
				if (!WindowManager.isInUpdateLoop()) {
					WindowManager.OnUpdateOnce += updateShow;
				} else {
					updateShow();
				}
			}
		}

		/// <summary>
		/// Empty here; subclasses override these two to apply the rectangle and visibility to the
		/// real camera.
		/// </summary>
		protected virtual void updatePixelRect() {
		}
		protected virtual void updateShow() {
		}

		#endregion

		#region properties

		//----------------------------------------------------------------------
		// properties
		//----------------------------------------------------------------------

		public virtual object Camera {	// (unity) (1 to 1 impl)
			get {
				return null;
			}

			set {
			}
		}
		
		protected void distributeOnCameraChange() {
			if (onCameraChange != null) {
				onCameraChange (this);
			}
		}

		/// <summary>
		/// Gets or sets the FOV.
		/// </summary>
		/// <value>The FOV.</value>
		public virtual float FOV {
			get {
				return this.fov;
			}
			set {
				// Only stores the value; it neither raises onCameraChange nor refreshes anything.
				if (this.fov != value) {
					this.fov = value;
				}
			}
		}

		public string CameraName
		{
			get { return cameraName;}
			// Goes through the virtual setCamera so subclass overrides also see names set through
			// this property.
			set { setCamera(value); }
		}

		#endregion

		#region serialization

		//----------------------------------------------------------------------
		// serialization
		//----------------------------------------------------------------------

		/// <summary>
		/// Gets the window data attributes.  (Serialization Support)
		/// </summary>
		/// <returns>The window data attributes.</returns>
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> retval = base.getWindowDataAttributes ();
			// Invariant culture keeps a decimal point in the output, so 60.5 is written as "60.5"
			// even under a locale that uses a decimal comma.
			retval.Add (new cuiAttributePair ("FOV", this.FOV.ToString (CultureInfo.InvariantCulture)));
			retval.Add (new cuiAttributePair ("Camera", this.cameraName));
			return retval;
		}
		
		/// <summary>
		/// Sets the window data attributes.  (Object Deserialization)
		/// </summary>
		/// <param name="attributes">Attributes.</param>
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair tAttr = null;
			for (int i = 0; i < attributes.Count; i++) {
				tAttr = attributes [i];
				switch (tAttr.Key) {
					case "FOV":
						float tFov;
						// Invariant parsing is tried first, and if it fails the current culture is
						// used. For example, "60,5" fails invariant parsing but becomes 60.5 under
						// a comma-decimal culture. Text neither can read makes float.Parse throw.
						if (!float.TryParse (tAttr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tFov)) {
							tFov = float.Parse (tAttr.Value);
						}
						FOV = tFov;
						break;
					case "Camera":
						// Uses setCamera directly, so an empty name is passed through unchanged.
						setCamera(tAttr.Value);
						break;
					default:
						break;
				}
			}
		}

		#endregion
	}
}
