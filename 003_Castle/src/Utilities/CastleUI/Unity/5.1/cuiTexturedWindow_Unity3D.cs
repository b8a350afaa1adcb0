/*
 * Builds a textured window whose drawing is handed to a separate orthographic anchor object. The
 * two factory methods create the window, attach a new cuiTexturedWindowAnchor_Unity3DOrtho that
 * takes the window as its argument, and pass the anchor the window's texture when there is one.
 * drawThis is empty, so the window draws nothing itself, and destroying the window also destroys
 * the anchor. The remaining members are explicit implementations of cuiAnchoredWindow and
 * cuiAnchoredTexturedWindow. Each one forwards to the base window's member of the same name, so
 * code that holds the window through those interfaces reaches the base window's state.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public class cuiTexturedWindow_Unity3D : cuiTexturedWindow_Unity, cuiAnchoredTexturedWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Only the factory methods set this. destroyThis calls it without a null check, so a
		/// window built another way must set it before it is destroyed.
		/// </summary>
		protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

		protected cuiTexturedWindow_Unity3D(cuiWindow parent, string name, string path) : base(parent, name, path)
		{
		}

		protected cuiTexturedWindow_Unity3D(cuiWindow parent, Texture texture, string name) : base(parent, texture, name)
		{
		}

		/// <summary>
		/// The base constructor loads the texture from texturePath. The anchor is made only after
		/// the window exists, because it takes the window as its argument. It receives a texture
		/// only if the load produced one, so a path that fails to load leaves the anchor without a
		/// texture.
		/// </summary>
		public static cuiTexturedWindow_Unity3D makeTexturedWindow_Unity3D(cuiWindow parent, string texturePath, string name)
		{
			cuiTexturedWindow_Unity3D window = new cuiTexturedWindow_Unity3D(parent, name, texturePath);
			window.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(window);

			if (window.texture != null)
			{
				window.anchor.setTexture(window.texture);
			}

			return window;
		}

		/// <summary>
		/// Same steps as the path overload, but it starts from an existing Texture. The null check
		/// also covers a null texture passed in.
		/// </summary>
		public static cuiTexturedWindow_Unity3D makeTexturedWindow_Unity3D(cuiWindow parent, Texture texture, string name)
		{
			cuiTexturedWindow_Unity3D window = new cuiTexturedWindow_Unity3D(parent, texture, name);
			window.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(window);

			if (window.texture != null)
			{
				window.anchor.setTexture(window.texture);
			}

			return window;
		}

		/// <summary>
		/// Overrides the base drawing with nothing, so this class does no drawing of its own.
		/// </summary>
		protected override void drawThis()
		{
		}

		#region cuiAnchoredWindow
		/// <summary>
		/// Returns the parent only when it also implements cuiAnchoredWindow, otherwise null. Code
		/// walking up through this property stops at the first parent that is not anchored.
		/// </summary>
		cuiAnchoredWindow cuiAnchoredWindow.Parent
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

		/// <summary>
		/// Exposes the anchor as the general cuiWindowAnchor type. It is null only if no factory
		/// method set it.
		/// </summary>
		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}

		public cuiWindow getWindow()
		{
			return this;
		}

		/// <summary>
		/// The base teardown runs first, and then the anchor is destroyed.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();
			anchor.destroyAnchor();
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

		/// <summary>
		/// Add and remove go to the base window's event of the same name. A handler subscribed
		/// through the interface is stored on that event and can be removed either way.
		/// </summary>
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
		/// Calls the inherited getScreenPos. An explicit implementation cannot be reached by its
		/// simple name, so this does not recurse.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		/// <summary>
		/// The setter replaces the base window's ObservableEvent object itself, not only its
		/// handlers.
		/// </summary>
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
