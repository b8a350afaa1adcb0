/*
 * Shows a flat color as a textured window by keeping the color as a hex string in ResourcePath, so
 * the base window's resource-path handling carries it. The static makers hand off to
 * cuiColorWindow_Unity3D, and setColor, ColorResource and Color all go through setResourcePath,
 * with Color read back through dtFactory.makeColor. On deserialization, delayApplyResource stays
 * raised while attributes are read, and the final color is applied once at the end.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Units;
using Castle.IO;
using Castle.Generics;

namespace Castle
{
 /// <summary>
 /// A color window.
 /// </summary>
 public class cuiColorWindow : cuiTexturedWindow
	{
		#region make

		//----------------------------------------------------------------------
		// make
		//----------------------------------------------------------------------

		protected cuiColorWindow(cuiWindow parent, string name, string color = "") : base (parent, name, string.Empty) {
			// Alpha is enabled only when the string has exactly 8 characters, so the default empty
			// string leaves it off; the base is built with an empty path and the color is stored
			// afterwards.
			this.enableAlpha = (color.Length == 8);
			this.ResourcePath = color;
		}

		/// <summary>
		/// Set only while setWindowDataAttributes runs, between reading the attributes and the
		/// single applyResourcePath call at its end.
		/// </summary>
		protected bool delayApplyResource = false;
		
		public static cuiColorWindow makeColorWindow(cuiWindow parent) {
			cuiColorWindow retval = null;
			retval = cuiColorWindow_Unity3D.makeColorWindow_Unity3D(parent, string.Empty, string.Empty);
			return retval;
		}
		
		public static cuiColorWindow makeColorWindow(cuiWindow parent, string color, string name = "") {
			cuiColorWindow retval = null;
			retval = cuiColorWindow_Unity3D.makeColorWindow_Unity3D(parent, color, name);
			return retval;
		}

		#endregion

		#region functions

		//----------------------------------------------------------------------
		// functions
		//----------------------------------------------------------------------

		public void setColor(Color color)
		{
			this.setResourcePath (ColorToHex (color));
		}

		public void setColor(string color) {
			this.setResourcePath (color);
		}

		#endregion

		#region properties

		//----------------------------------------------------------------------
		// properties
		//----------------------------------------------------------------------

		public string ColorResource
		{
			get { return this.ResourcePath; }
			set { setResourcePath(value); }
		}

		public Color Color
		{
			get { return dtFactory.makeColor(this.ResourcePath); }
			set { setColor (value); }
		}

		#endregion

		#region helper functions

		//----------------------------------------------------------------------
		// helper functions
		//----------------------------------------------------------------------

		/// <summary>
		/// Converts a color to a hexadecimal represented string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="color">Color.</param>
		public string ColorToHex(Color color)
		{
			// Each channel is scaled to 0–255, truncated, and written as two uppercase hex digits
			// in RGBA order; e.g. Color(1, 0.5, 0, 1) gives 255, 127 (127.5 truncated), 0, 255, so
			// "#FF7F00FF".
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(color.r*255), (int)(color.g*255), (int)(color.b*255), (int)(color.a*255));
		}

		#endregion

		#region serialization

		//----------------------------------------------------------------------
		// serialization
		//----------------------------------------------------------------------
		/// <summary>
		/// Gets the size of the native.
		/// </summary>
		/// <returns>The native size.</returns>
		public override Vector2i getNativeSize() {
			// Reports the window's current Size as its native size instead of any texture
			// dimensions.
			return this.Size;
		}

		/// <summary>
		/// Gets the window data attributes.  (Serialization Support)
		/// </summary>
		/// <returns>The window data attributes.</returns>
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> retval = base.getWindowDataAttributes ();
			return retval;
		}
		/// <summary>
		/// Sets the window data attributes.  (Object Deserialization)
		/// </summary>
		/// <param name="attributes">Attributes.</param>
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			this.delayApplyResource = true;
			base.setWindowDataAttributes (attributes);
			cuiAttributePair tAttr = null;
			// Each Color entry overwrites ResourcePath, so when there are duplicates the last one
			// wins; all other keys are left to the base call above.
			for (int i = 0; i < attributes.Count; i++) {
				tAttr = attributes [i];
				switch (tAttr.Key) {
					case "Color":
						this.ResourcePath = tAttr.Value;
						break;
					default:
						break;
				}
			}
			this.delayApplyResource = false;
			// Because the flag is cleared first and this runs once, the color ends as whatever
			// ResourcePath holds after both the base call and the loop.
			applyResourcePath (this.ResourcePath);
		}

		#endregion
	}
}
