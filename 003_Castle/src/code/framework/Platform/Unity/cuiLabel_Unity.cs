/*
 * Draws a label's Value with GUI.Label in a rect at its screen position and size. It uses a style
 * built from its Font through dtFactory, or else the skin's label style. The skin cursor color is
 * set to the style's text color for the draw and then put back.
 */
using System;

using UnityEngine;

using Castle.Units;

namespace Castle
{
	/*! \brief cuiLabel implementation for Unity.
			This label renders text on the screen.
	*/
	public class cuiLabel_Unity: cuiLabel
	{
		// store default style
		private		GUIStyle	defaultStyle = GUIStyle.none;
		
		protected cuiLabel_Unity(cuiWindow parent, String name)
			: base(parent, name)
		{			
		}
		protected cuiLabel_Unity(cuiWindow parent, String val, String name)
			: base(parent, val, name)
		{			
		}
		
		protected cuiLabel_Unity(cuiWindow parent, dtTextInterface text, String name)
			: base(parent, text, name)
		{
		}
		/*!	\brief	Construction method.
		*/
		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent)
		{
			return new cuiLabel_Unity(parent, String.Empty);
		}
		/*! \brief	Construction method.
		*/
		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, String name)
		{
			return new cuiLabel_Unity(parent, name);	
		}
		/*! \brief	Construction method.
		*/	
		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, String val, String name)
		{
			cuiLabel_Unity l  = new cuiLabel_Unity(parent, val, name);	
			return l;
		}
		/*! \brief	Construction method.
		*/	
		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, dtTextInterface text, String name)
		{
			cuiLabel_Unity l = new cuiLabel_Unity(parent, text, name);	
			return l;
		}

		//!	Unity draw handler.
		protected override void drawThis()
		{
			// Taken from the skin at the start of every draw; before the first draw,
			// getRenderStyle returns GUIStyle.none when no Font is set.
			defaultStyle = GUI.skin.label;

			Vector2i pos = getScreenPos();
			Rect r = new Rect(pos.x, pos.y, Size.x, Size.y);
			
			Color cursorColor = GUI.skin.settings.cursorColor;
			GUIStyle style = getRenderStyle();
			// Unlike the text field, the color is always set here from whichever style was chosen.
			GUI.skin.settings.cursorColor = style.normal.textColor;

			GUI.Label(r, Value, style);
			GUI.skin.settings.cursorColor = cursorColor;
		}

		//!	Unity font creation method.
		protected override GUIStyle getRenderStyle()
		{
			if(this.Font == null)
				return defaultStyle;

			// Builds a new style from the Font on every call.
			return dtFactory.makeGUIStyle(Font);
		}

		public override Type getUnityType()
		{
			return typeof(cuiLabel);
		}
	}
}
