/*
 * Exposes a base movie window, backed by a 3D orthographic anchor, through the anchored, animated
 * and textured window interfaces. The constructor builds the anchor around this window and clears
 * its texture. Public factories pass empty strings for any path or name they don't take. Drawing
 * only checks resource state, and teardown runs the base destruction before destroying the anchor.
 * Every explicit interface member forwards to the matching base member, so interface callers see
 * the base behaviour.
 */
using UnityEngine;

using Castle;
using Castle.Commons;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;

using cuiDefines = Castle.Defines;

namespace Castle
{
	public class cuiMovieTexturedWindow_Unity3D : cuiMovieTexturedWindow_Unity, cuiAnchoredAnimatedTexturedWindow
	{
		/// <summary>
		/// Created in the constructor and destroyed in destroyThis; the Anchor property hands it
		/// out as a plain cuiWindowAnchor.
		/// </summary>
		protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// Protected, so outside code goes through the static factories. The path and name go to
		/// the base window untouched.
		/// </summary>
		protected cuiMovieTexturedWindow_Unity3D(cuiWindow parent, string path, string name) : base(parent, path, name)
		{
			anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(this, false);
			// The anchor starts with no texture; nothing in this class sets one later.
			anchor.setTexture(null);
		}

		/// <summary>
		/// The resource path and name both default to string.Empty.
		/// </summary>
		public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent)
		{
			cuiMovieTexturedWindow_Unity3D m = new cuiMovieTexturedWindow_Unity3D(parent, string.Empty, string.Empty);
			return m;
		}

		/// <summary>
		/// Only the path defaults to string.Empty; the name is passed on.
		/// </summary>
		public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string name)
		{
			cuiMovieTexturedWindow_Unity3D m = new cuiMovieTexturedWindow_Unity3D(parent, string.Empty, name);
			return m;
		}

		/// <summary>
		/// The movieTexture argument becomes the base constructor's path.
		/// </summary>
		public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string movieTexture, string name)
		{
			cuiMovieTexturedWindow_Unity3D m = new cuiMovieTexturedWindow_Unity3D(parent, movieTexture, name);
			return m;
		}

		/// <summary>
		/// Always null, so interface callers that read a texture here must cope with null.
		/// </summary>
		public Texture getTexture()
		{
			return null;
		}

		/// <summary>
		/// Both flip queries always return false.
		/// </summary>
		public bool getFlipHorizontal()
		{
			return false;
		}

		public bool getFlipVertical()
		{
			return false;
		}

		/// <summary>
		/// Does nothing beyond drawCheckResourceState.
		/// </summary>
		public override void draw()
		{
			drawCheckResourceState();
		}

		/// <summary>
		/// The base teardown runs first, and the anchor is destroyed only after it finishes.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();

			anchor.destroyAnchor();
		}

		/// <summary>
		/// Reads and writes through the interface go straight to the base ResourcePath.
		/// </summary>
		string cuiAnchoredAnimatedTexturedWindow.ResourcePath
		{
			get
			{
				return base.ResourcePath;
			}
			set
			{
				base.ResourcePath = value;
			}
		}

		/// <summary>
		/// Handlers added or removed through the interface go onto the base event, so both routes
		/// share one list.
		/// </summary>
		event cuiDefines.OnLoopStateChangeDelegate cuiAnchoredAnimatedTexturedWindow.OnLoopStateChange
		{
			add
			{
				base.OnLoopStateChange += value;
			}
			remove
			{
				base.OnLoopStateChange -= value;
			}
		}

		/// <summary>
		/// Null when the parent is not a cuiAnchoredWindow, which includes a null parent, because
		/// `is` is false for null.
		/// </summary>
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
		/// Returns this object, so interface code can reach the full cuiWindow.
		/// </summary>
		public cuiWindow getWindow()
		{
			return this;
		}

		/// <summary>
		/// Through this interface the path is read-only; the getter returns the base value.
		/// </summary>
		string cuiAnchoredTexturedWindow.TexturePath
		{
			get
			{
				return base.TexturePath;
			}
		}

		/// <summary>
		/// Reads and writes go to the base AlphaBlend, so both views share one value.
		/// </summary>
		float cuiAnchoredTexturedWindow.AlphaBlend
		{
			get
			{
				return base.AlphaBlend;
			}
			set
			{
				base.AlphaBlend = value;
			}
		}

		bool cuiAnchoredTexturedWindow.EnableAlpha
		{
			get
			{
				return base.EnableAlpha;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredTexturedWindow.OnChangeTexture
		{
			add
			{
				base.OnChangeTexture += value;
			}
			remove
			{
				base.OnChangeTexture -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredTexturedWindow.OnAlphaBlend
		{
			add
			{
				base.OnAlphaBlend += value;
			}
			remove
			{
				base.OnAlphaBlend -= value;
			}
		}

		event cuiDefines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add
			{
				base.OnShowEvent += value;
			}
			remove
			{
				base.OnShowEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add
			{
				base.OnParentEvent += value;
			}
			remove
			{
				base.OnParentEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add
			{
				base.OnSizeEvent += value;
			}
			remove
			{
				base.OnSizeEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add
			{
				base.OnPosEvent += value;
			}
			remove
			{
				base.OnPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add
			{
				base.OnScreenPosEvent += value;
			}
			remove
			{
				base.OnScreenPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add
			{
				base.OnWindowOrderChange += value;
			}
			remove
			{
				base.OnWindowOrderChange -= value;
			}
		}

		/// <summary>
		/// The inner call binds to the class's own getScreenPos, not to this explicit member, so it
		/// does not recurse.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		/// <summary>
		/// The interface reads and replaces the same base observable, not a copy of it.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return base.onWindowShowEvent;
			}
			set
			{
				base.onWindowShowEvent = value;
			}
		}

		/// <summary>
		/// Name, Show and WindowShow are read-only through this interface and return the base
		/// values.
		/// </summary>
		string cuiAnchoredWindow.Name
		{
			get
			{
				return base.Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return base.Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return base.WindowShow;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add
			{
				base.OnRotEvent += value;
			}
			remove
			{
				base.OnRotEvent -= value;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add
			{
				base.OnUpdateEvent += value;
			}
			remove
			{
				base.OnUpdateEvent -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add
			{
				base.OnNameEvent += value;
			}
			remove
			{
				base.OnNameEvent -= value;
			}
		}

		event cuiDefines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add
			{
				base.onWindowFocus += value;
			}
			remove
			{
				base.onWindowFocus -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add
			{
				base.OnWindowManagerChange += value;
			}
			remove
			{
				base.OnWindowManagerChange -= value;
			}
		}
	}
}
