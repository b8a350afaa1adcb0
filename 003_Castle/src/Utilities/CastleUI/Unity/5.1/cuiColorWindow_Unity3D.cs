/*
 * Shows a solid colour as a textured window. applyResourcePath looks up a texture in
 * caResourcePool using the resource path as the key. If the pool has none, it builds a 1 by 1
 * texture filled with the colour that dtFactory.makeColor32 parses from ResourcePath and adds it
 * to the pool, so later windows with the same path can withdraw it. The factory creates the anchor
 * after the constructor returns, then hands it any texture loaded during construction. destroyThis
 * returns the texture to the pool.
 */
using UnityEngine;
using Castle.Colors;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public class cuiColorWindow_Unity3D : cuiColorWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Withdrawn from or contributed to caResourcePool, and deposited back whenever it is
		/// replaced or the window is destroyed.
		/// </summary>
		Texture2D texture;
		protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

		protected cuiColorWindow_Unity3D(cuiWindow parent, string name, string color) : base(parent, name, color)
		{
		}

		/// <summary>
		/// Note the argument order: colour comes before name here but after name in the
		/// constructor.
		/// </summary>
		public static cuiColorWindow_Unity3D makeColorWindow_Unity3D(cuiWindow parent, string color, string name = "")
		{
			cuiColorWindow_Unity3D window = new cuiColorWindow_Unity3D(parent, name, color);
			// The anchor is created only after construction has finished, so code run during
			// construction must not touch it.
			window.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(window);

			// If a texture was already loaded during construction, it is given to the new anchor
			// here.
			if (window.texture != null)
			{
				window.anchor.setTexture(window.texture);
			}

			return window;
		}

		protected override void applyResourcePath(string path)
		{
			// While delayApplyResource is set, the call does nothing and the current texture is
			// kept.
			if (delayApplyResource)
			{
				return;
			}

			if (texture != null)
			{
				// The old texture is returned to the pool before a new one is taken, so this
				// window holds at most one pooled texture.
				caResourcePool.deposit<Texture2D>(ref texture);
			}

			// An empty path falls back to the key "black".
			if (path == string.Empty)
			{
				path = "black";
			}

			texture = caResourcePool.withdraw<Texture2D>(path, false, true);

			// On a miss a texture is built by hand; its name is the colour's string form, and it
			// is stored under the path key rather than that name.
			if (texture == null)
			{
				texture = new Texture2D(1, 1);

				Color32 color = dtFactory.makeColor32(ResourcePath);
				texture.name = color.ToString();

				// With a 1 by 1 texture these loops set the single pixel.
				for (int i = 0; i < texture.width; i++)
				{
					for (int j = 0; j < texture.height; j++)
					{
						texture.SetPixel(i, j, color);
					}
				}

				// Apply pushes the SetPixel change to the GPU copy before the texture is shared.
				texture.Apply();
				caResourcePool.contribute(path, texture);
			}

			// Raised after every change, including when the texture came from the pool, so
			// listeners can pick up the new texture.
			distributeOnChangeTexture();
		}

		public Texture getTexture()
		{
			return texture;
		}

		public bool getFlipHorizontal()
		{
			return false;
		}

		public bool getFlipVertical()
		{
			return false;
		}

		#region cuiAnchoredWindow
		/// <summary>
		/// Returns null when the parent does not implement cuiAnchoredWindow, including when there
		/// is no parent.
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
		/// Reports the platform-neutral cuiColorWindow type rather than this subclass.
		/// </summary>
		public override System.Type getUnityType()
		{
			return typeof(cuiColorWindow);
		}

		public cuiWindow getWindow()
		{
			return this;
		}

		/// <summary>
		/// The texture is deposited last, after the base and anchor teardown.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();
			anchor.destroyAnchor();

			if (texture != null)
			{
				caResourcePool.deposit(ref texture);
			}
		}

		/// <summary>
		/// This and the following explicit members forward interface calls to the inherited member
		/// of the same name, so handlers added through an interface reference land on the class's
		/// own events.
		/// </summary>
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
