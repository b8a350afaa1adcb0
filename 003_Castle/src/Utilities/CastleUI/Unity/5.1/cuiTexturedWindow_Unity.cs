/*
 * Holds a Unity texture in mainTexture and draws it with the immediate-mode GUI at the window's
 * screen position and render size. The texture either comes from caResourcePool by path through
 * applyResourcePath or is passed in directly, and each change is announced with
 * distributeOnChangeTexture. getRenderSize can keep the texture's aspect ratio by fixing one side
 * of Size according to Fit.
 */
using UnityEngine;
using Castle.Colors;
using Castle.Units;

namespace Castle
{
	public class cuiTexturedWindow_Unity : cuiTexturedWindow
	{
		protected Texture mainTexture;

		protected cuiTexturedWindow_Unity(cuiWindow parent, string name, string path) : base(parent, name, path)
		{
		}

		/// <summary>
		/// With an empty path the texture's own name is used as the pool key. applyResourcePath
		/// first deposits the texture just stored, then withdraws by that key, so mainTexture ends
		/// up as whatever the pool returns.
		/// </summary>
		protected cuiTexturedWindow_Unity(cuiWindow parent, Texture texture, string name, string path = "") : base(parent, name, path)
		{
			if (texture != null)
			{
				this.mainTexture = texture;

				if (path == string.Empty)
				{
					applyResourcePath(texture.name);
				}
				else
				{
					applyResourcePath(path);
				}

				// The window is resized to the texture's pixel size.
				Size = new Vector2i(texture.width, texture.height);
			}
		}

		public static cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent, string name = "")
		{
			cuiTexturedWindow_Unity window = new cuiTexturedWindow_Unity(parent, name, string.Empty);
			return window;
		}

		public static cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent, Texture texture, string name = "")
		{
			cuiTexturedWindow_Unity window = new cuiTexturedWindow_Unity(parent, texture, name, string.Empty);
			return window;
		}

		public static cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent, string texturePath, string name)
		{
			cuiTexturedWindow_Unity window = new cuiTexturedWindow_Unity(parent, name, texturePath);
			return window;
		}

		protected override void destroyThis()
		{
			// Returns the texture to the pool before the base teardown runs.
			if (mainTexture != null)
			{
				caResourcePool.deposit(ref mainTexture);
			}

			mainTexture = null;
			base.destroyThis();
		}

		protected override void drawThis()
		{
			// Falls back to a labelled box when there is no texture, so a missing asset is still
			// visible on screen.
			if (texture != null)
			{
				GUI.DrawTexture(getRect(), texture);
			}
			else
			{
				GUI.Box(getRect(), "Missing Texture");
			}
		}

		protected override void applyResourcePath(string path)
		{
			if (mainTexture != null)
			{
				caResourcePool.deposit(ref mainTexture);
			}

			// With an empty path nothing is withdrawn, yet listeners are still notified.
			if (path != string.Empty)
			{
				mainTexture = caResourcePool.withdraw<Texture>(path, true, true);

				if (mainTexture == null)
				{
					Debug.Log("cuiTexturedWindow.setResourcePath: texture not found. " + path);
				}
			}

			distributeOnChangeTexture();
		}

		public override void setTexture(Texture texture)
		{
			mainTexture = texture;

			if (texture != null)
			{
				applyResourcePath(texture.name);
				Size = new Vector2i(texture.width, texture.height);
			}

			distributeOnChangeTexture();
		}

		public override Vector2i getNativeSize()
		{
			if (texture != null)
			{
				return new Vector2i(texture.width, texture.height);
			}
			else
			{
				return base.getNativeSize();
			}
		}

		/// <summary>
		/// With Fit set to NEVER, Size is returned unchanged. Otherwise one side of Size is kept
		/// and the other is scaled by the native aspect: a native size of 200 by 100 and a Size
		/// height of 50 under CONSTRAIN_BY_HEIGHT gives scale 0.5 and a width of 100.
		/// </summary>
		public override Vector2i getRenderSize()
		{
			Vector2i ret = getNativeSize();
			Vector2i size = Size;

			if (Fit == FitStyle.NEVER)
			{
			}
			else if (Fit == FitStyle.CONSTRAIN_BY_HEIGHT)
			{
				float scale = (float)size.y / (float)ret.y;
				size.x = (int)(ret.x * scale);
			}
			else if (Fit == FitStyle.CONSTRAIN_BY_WIDTH)
			{
				float scale = (float)size.x / (float)ret.x;
				size.y = (int)(ret.y * scale);
			}

			return size;
		}

		protected Rect getRect()
		{
			// The rectangle is built from the screen position and the fitted size, not from Size.
			Vector2i pos = getScreenPos();
			Vector2i size = getRenderSize();
			Rect ret = new Rect(pos.x, pos.y, size.x, size.y);
			return ret;
		}

		protected Texture texture
		{
			get { return mainTexture; }
		}

		public Texture getTexture()
		{
			return texture;
		}

		public bool getFlipHorizontal()
		{
			return flipHor;
		}

		public bool getFlipVertical()
		{
			return flipVert;
		}

		public override System.Type getUnityType()
		{
			return typeof(cuiTexturedWindow);
		}
	}
}
