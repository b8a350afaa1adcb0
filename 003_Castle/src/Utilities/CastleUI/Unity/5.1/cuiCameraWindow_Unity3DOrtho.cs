/*
 * Shows a camera's output as a UI window. Outside play mode the constructor subscribes
 * updateRender to the window's update event and uses a textured anchor. On each update,
 * updateRender keeps a render texture at twice the window size, points the camera at it, renders
 * once by hand and gives the texture to the anchor. In play mode a plain anchor is used and no
 * render texture is made, so getTexture returns null there. destroyThis detaches and releases the
 * texture before the base and anchor teardown.
 */
using UnityEngine;
using System;
using System.IO;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiCameraWindow_Unity3DOrtho : cuiCameraWindow_Unity, cuiAnchoredTexturedWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Declared as the base anchor type because the constructor picks either subclass; the
		/// casts to cuiTexturedWindowAnchor_Unity3DOrtho in updateRender hold because updateRender
		/// is only subscribed when that subclass was created.
		/// </summary>
		protected cuiWindowAnchor_Unity3DOrtho anchor;
		/// <summary>
		/// Owned by this window; it is created and released only in updateRender and destroyThis.
		/// </summary>
		protected RenderTexture renderTexture;

		/// <summary>
		/// Raised each time a new render texture is allocated, so a replacement gets a different
		/// name from the one it replaces.
		/// </summary>
		int textureCounter = 0; // increment for unique names

		/// <summary>
		/// The Application.isPlaying check runs once, here; a window built in play mode never gets
		/// updateRender attached.
		/// </summary>
		protected cuiCameraWindow_Unity3DOrtho(cuiWindow parent, Camera camera, string name) : base(parent, camera, name)
		{
			if (!Application.isPlaying)
			{
				OnUpdateEvent += updateRender;
				anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(this);
			}
			else
			{
				anchor = new cuiWindowAnchor_Unity3DOrtho(this);
			}
		}

		public event Defines.OnWindowUpdate OnChangeTexture;
		public event Defines.BasicWindowDelegate OnAlphaBlend;

		/// <summary>
		/// Passes a null camera, so updateRender takes its null-camera branch and clears the
		/// anchor's texture until a camera is set.
		/// </summary>
		public static cuiCameraWindow_Unity3DOrtho makeCameraWindow_Unity3DOrtho(cuiWindow parent, string name = "")
		{
			cuiCameraWindow_Unity3DOrtho win = new cuiCameraWindow_Unity3DOrtho(parent, null, name);
			return win;
		}

		public static cuiCameraWindow_Unity3DOrtho makeCameraWindow_Unity3DOrtho(cuiWindow parent, Camera camera, string name = "")
		{
			cuiCameraWindow_Unity3DOrtho win = new cuiCameraWindow_Unity3DOrtho(parent, camera, name);
			return win;
		}

		#region cuiAnchoredWindow
		public cuiAnchoredWindow Parent
		{
			get
			{
				if (parent is cuiAnchoredWindow)
				{
					return (cuiAnchoredWindow)parent;
				}
				return null;
			}
		}

		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}

		/// <summary>
		/// Reports the platform-neutral cuiCameraWindow type rather than this subclass.
		/// </summary>
		public override Type getUnityType()
		{
			return typeof(cuiCameraWindow);
		}

		public cuiWindow getWindow()
		{
			return this;
		}

		string cuiAnchoredTexturedWindow.TexturePath
		{
			get
			{
				return TexturePath;
			}
		}

		float cuiAnchoredTexturedWindow.AlphaBlend
		{
			get
			{
				return AlphaBlend;
			}
			set
			{
				AlphaBlend = value;
			}
		}

		bool cuiAnchoredTexturedWindow.EnableAlpha
		{
			get
			{
				return EnableAlpha;
			}
		}

		event Defines.OnWindowUpdate cuiAnchoredTexturedWindow.OnChangeTexture
		{
			add
			{
				this.OnChangeTexture += value;
			}
			remove
			{
				this.OnChangeTexture -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredTexturedWindow.OnAlphaBlend
		{
			add
			{
				this.OnAlphaBlend += value;
			}
			remove
			{
				this.OnAlphaBlend -= value;
			}
		}

		/// <summary>
		/// The camera's targetTexture is cleared before Release so the camera is not left pointing
		/// at a freed texture; the null check on the camera covers a camera that was already
		/// removed.
		/// </summary>
		protected override void destroyThis()
		{
			if (renderTexture != null)
			{
				if ((UnityEngine.Camera)Camera != null)
				{
					((UnityEngine.Camera)Camera).targetTexture = null;
				}
				renderTexture.Release();
				renderTexture = null;
			}
			base.destroyThis();
			anchor.destroyAnchor();
		}

		/// <summary>
		/// Only does work outside play mode, while the window is shown and both sides of Size are
		/// above zero. For a 200 by 100 window the texture is 400 by 200; resizing to 201 wide
		/// makes 402 differ from 400, so the old texture is detached from camera and anchor,
		/// released and replaced.
		/// </summary>
		private void updateRender()
		{
			try
			{
				if (!Application.isPlaying && WindowShow)
				{
					if (Size.x > 0)
					{
						if (Size.y > 0)
						{
							if (Camera != null)
							{
								if (renderTexture == null ||
									renderTexture.width != Size.x * 2 || renderTexture.height != Size.y * 2)
								{

									if (renderTexture != null)
									{
										((UnityEngine.Camera)Camera).targetTexture = null;
										((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(null);
										renderTexture.Release();
										renderTexture = null;
									}

									// Always true at this point, because the block above just
									// nulled any texture it found.
									if (renderTexture == null)
									{
										renderTexture = new RenderTexture((int)(Size.x * 2.0f), (int)(Size.y * 2.0f), 0, RenderTextureFormat.Default);
										++textureCounter;
									}

									// The name combines the camera's instance id with the counter,
									// e.g. a second allocation for one camera ends in ".2".
									renderTexture.name = "RenderTexture." + ((UnityEngine.Camera)Camera).GetInstanceID().ToString() + "." + textureCounter;

									// The depth buffer size is set before Create, which allocates
									// the texture with the settings made so far.
									renderTexture.depth = 24;
									renderTexture.Create();

									((UnityEngine.Camera)Camera).targetTexture = renderTexture;

									((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(renderTexture);
								}

								UnityEngine.Camera camera = (UnityEngine.Camera)Camera;

								// A camera set to clear only depth is switched for this render to
								// clear to transparent, then switched back to depth-only
								// afterwards; backgroundColor stays transparent.
								bool flag = false;
								if (camera.clearFlags == CameraClearFlags.Depth)
								{
									flag = true;
									camera.clearFlags = CameraClearFlags.SolidColor;
									camera.backgroundColor = Color.clear;
								}

								((UnityEngine.Camera)Camera).rect = new Rect(0, 0, 1, 1);

								// Marks the old contents as not needed before the manual Render
								// call fills the texture again.
								renderTexture.DiscardContents();
								((UnityEngine.Camera)Camera).Render();

								if (flag)
								{
									camera.clearFlags = CameraClearFlags.Depth;
								}
							}
							else
							{
								// Reached when the camera is missing; the anchor is given no
								// texture so it stops showing the last frame.
								if (Camera == null)
								{
									((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(null);
								}
							}
						}
					}
				}
			}
			catch (MissingReferenceException e)
			{
				// Thrown when the Unity camera behind the reference has been destroyed; dropping
				// the reference sends later updates into the null-camera branch.
				Debug.LogError(e);
				Camera = null;
			}
		}

		/// <summary>
		/// Null in play mode and before the first successful updateRender.
		/// </summary>
		public Texture getTexture()
		{
			return renderTexture;
		}

		/// <summary>
		/// The render texture is never flipped on either axis.
		/// </summary>
		public bool getFlipVertical()
		{
			return false;
		}

		public bool getFlipHorizontal()
		{
			return false;
		}

		/// <summary>
		/// The camera window has no texture path and reports alpha blending as off; both setters
		/// ignore the value passed in.
		/// </summary>
		public string TexturePath
		{
			get
			{
				return string.Empty;
			}
		}

		public float AlphaBlend
		{
			get
			{
				return 0.0f;
			}
			set
			{
			}
		}

		public bool EnableAlpha
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// These explicit cuiAnchoredWindow members forward to the inherited member of the same
		/// name, keeping interface and class views of the window in sync.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return onWindowShowEvent;
			}
			set
			{
				onWindowShowEvent = value;
			}
		}

		string cuiAnchoredWindow.Name
		{
			get
			{
				return Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return WindowShow;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add
			{
				this.OnParentEvent += value;
			}
			remove
			{
				this.OnParentEvent -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add
			{
				this.OnSizeEvent += value;
			}
			remove
			{
				this.OnSizeEvent -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add
			{
				this.OnPosEvent += value;
			}
			remove
			{
				this.OnPosEvent -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add
			{
				this.OnScreenPosEvent += value;
			}
			remove
			{
				this.OnScreenPosEvent -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add
			{
				this.OnRotEvent += value;
			}
			remove
			{
				this.OnRotEvent -= value;
			}
		}

		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add
			{
				this.OnShowEvent += value;
			}
			remove
			{
				this.OnShowEvent -= value;
			}
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add
			{
				this.OnWindowOrderChange += value;
			}
			remove
			{
				this.OnWindowOrderChange -= value;
			}
		}

		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add
			{
				this.OnUpdateEvent += value;
			}
			remove
			{
				this.OnUpdateEvent -= value;
			}
		}

		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add
			{
				this.OnNameEvent += value;
			}
			remove
			{
				this.OnNameEvent -= value;
			}
		}

		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add
			{
				this.onWindowFocus += value;
			}
			remove
			{
				this.onWindowFocus -= value;
			}
		}

		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add
			{
				this.OnWindowManagerChange += value;
			}
			remove
			{
				this.OnWindowManagerChange -= value;
			}
		}
		#endregion
	}
}
