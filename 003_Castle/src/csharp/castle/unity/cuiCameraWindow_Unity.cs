/*
 * Binds a window to a Unity Camera so the camera renders into the window's screen rectangle, one
 * depth below the window manager's CastleCameraDepth. Assigning a camera registers the window with
 * a cuiCameraWindowManager component on that camera's GameObject, adding the component when it is
 * missing. The registration is removed when the camera changes or the window is destroyed. Field
 * of view is synced both ways: an unset FOV is taken from the camera, and a set one is pushed to
 * it.
 */
using System;

using Castle.Units;

using UnityEngine;

using Or = Castle.Units.Orientation;

namespace Castle
{
	public class cuiCameraWindow_Unity : cuiCameraWindow
	{

		private Camera camera;

		protected cuiCameraWindow_Unity(cuiWindow parent, Camera camera, string name)
			: base (parent, name)
		{
            Camera = camera;
		}

		public static cuiCameraWindow_Unity makeCameraWindow_Unity(cuiWindow parent, string name = "")
		{
			var newCui = new cuiCameraWindow_Unity(parent, null, name);
			return newCui;
		}
		public static cuiCameraWindow_Unity makeCameraWindow_Unity(cuiWindow parent, Camera camera, string name = "")
		{
			var newCui = new cuiCameraWindow_Unity(parent, camera, name);
			return newCui;
		}

        protected override void destroyThis()
        {
            try
            {
                // The camera may already be gone while the window is torn down, so failures here
                // are swallowed; the base teardown in finally still runs, and then the camera
                // reference is dropped.
                camMan.RemoveCameraWindow(this);
            }
            catch (MissingReferenceException)
            {
            //actually want to ignore this particular error
            }
            catch (Exception)
            {
            }
            finally
            {
                base.destroyThis();
                Camera = null;
            }
        }

        public override void setCamera(string cameraName)
        {
            this.cameraName = cameraName;
            // GameObject.Find only finds active objects; when none matches, the name is stored but
            // the camera is left unchanged.
            var gameObject = GameObject.Find(cameraName);
            if (gameObject != null)
            {
                // An object without a Camera component yields null, which the Camera setter treats
                // as clearing the camera.
                Camera = gameObject.GetComponent<Camera>();
            }
        }

		protected override void updatePixelRect()
		{
			if (camera != null)
			{
				Vector2i screenPosition = getScreenPos ();
				// Unity's pixel rectangle counts y from the bottom while window positions count
				// from the top: on a 1080-high screen, a window at y 100 that is 200 high maps to
				// y 1080 - 300 = 780.
				camera.pixelRect = new Rect (screenPosition.x, WindowManager.getViewport().ScreenSize.y + (screenPosition.y + Size.y) * -1, Size.x, Size.y);
				// A lower depth renders earlier, so this camera draws beneath the UI camera.
				camera.depth  = WindowManager.CastleCameraDepth - 1;
				windowManager.notifyWindowOrderChange();
			}
		}

        protected override void updateShow()
        {
            // A hidden window leaves the camera's rectangle and FOV untouched.
            if(camera != null && WindowShow)
            {
                updatePixelRect();
                initFOV();
            }
        }

        public override object Camera
		{
			set
			{
				// Any value that is not a Camera, including null, is handled as clearing the
				// camera.
				if (value != camera)
				{
					//handling incoming camera
					if ((value as Camera) != null) 
					{
						if (camera != null)
						{
							// The window is unregistered from the old camera's manager before the
							// field changes, because camMan reads the current camera.
							camMan.RemoveCameraWindow (this);
						}
						camera = (Camera)value;
						//makes sure the internal name stay consistent with game object name... a necessity due to establishing window parent vis transform parenting
						if(camera != null)
						{
                            cameraName = camera.gameObject.name;

                            camMan.AddCameraWindow(this);

                            initFOV();
                        }
						distributeOnCameraChange ();
                        changeAll(null);
					}
					else
					{
						if (camera != null)
                        {
							camMan.RemoveCameraWindow (this);
						}
						camera = null;
                        cameraName = string.Empty;
                        distributeOnCameraChange();
                    }
				}
			}
			get
			{
				return camera;
			}
		}

        cuiCameraWindowManager camMan
        {
            get
            {
                if (camera != null)
                {
                    // Each access fetches the manager component, or adds it if absent, and calls
                    // its Start every time.
                    var compo = camera.GetComponent<cuiCameraWindowManager>();
                    if(compo == null)
                    {
                        compo = camera.gameObject.AddComponent<cuiCameraWindowManager>();
                    }
                    compo.Start();
                    return compo;
                }
                return null;
            }
        }

        public override Type getUnityType()
        {
            return typeof(cuiCameraWindow);
        }

        private void initFOV()
        {
            // A value of -1 marks that no FOV is stored yet, so the camera's own value is adopted;
            // otherwise the stored value overrides the camera.
            if (FOV == -1)
            {
                FOV = camera.fieldOfView;
            }
            else
            {
                camera.fieldOfView = FOV;
            }
        }

        public override float FOV
        {
            set
            {
                // The value is stored even without a camera and reaches the next camera through
                // initFOV.
                if (fov != value)
                {
                    fov = value;
                    if (camera != null)
                    {
                        camera.fieldOfView = value;
                    }
                }
            }
        }
    }
}
