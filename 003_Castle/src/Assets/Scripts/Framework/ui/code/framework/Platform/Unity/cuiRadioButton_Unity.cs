/*
 * Draws a radio button with Unity's immediate-mode GUI, with an optional text label for its value
 * beside it. The static factories are the public way to build one, since every constructor is
 * protected. drawTexture picks a graphic for the current state and falls back to the Normal one;
 * it then draws a box over the button, which carries a mark character only when the current state
 * has no graphic of its own. Around each styled draw, the global skin cursor color is saved, set
 * to the font's text color and then restored, so other controls keep their own color.
 */
using System;

using UnityEngine;

using Castle.Units;

namespace Castle
{
	public class cuiRadioButton_Unity: cuiRadioButton
	{
		protected cuiRadioButton_Unity(cuiWindow parent, string name)
			: base(parent, name)
		{
			
		}

		protected cuiRadioButton_Unity(cuiWindow parent, String val, String name)
			: base(parent, val, name)
		{
			
		}
		
		protected cuiRadioButton_Unity(cuiWindow parent, dtTextInterface text, String name)
			: base(parent, text, name)
		{
			
		}
		public static cuiRadioButton_Unity makeRadioButton_Unity(cuiWindow parent, String val = "", String name = "")
		{
			cuiRadioButton_Unity button = null;
			button = new cuiRadioButton_Unity(parent, val, name);
		
			return button;	
		}
				
		public static cuiRadioButton_Unity makeRadioButton_Unity(cuiWindow parent, dtTextInterface text, String name = "")
		{
			cuiRadioButton_Unity button = null;
			button = new cuiRadioButton_Unity(parent, text, name);
			return button;	
		}
		
		protected override void drawTexture()
		{
			// we attempt to find a graphics object for the given state,
			// if we fail, we fall back to looking for a normal state graphic.
			cuiGraphicControl graphic = graphics[State];
			// A state with no graphic of its own uses the Normal graphic instead; if neither
			// exists, only the box below is drawn.
			if(graphic == null)
			{
				graphic = graphics[cuiButton.ButtonState.Normal];
			}
			
			if(graphic != null)
			{
				// The graphic is shown only while its own draw call runs and is hidden again
				// straight after.
				graphic.Show = true;
				graphic.draw();
				graphic.Show = false;
			}

			dtFontInterface font = fontForState();			
			
			Vector2i pos = getScreenPos();
			Rect r = new Rect(pos.x, pos.y, Size.x, Size.y);
			
			
			// This tests the current state's own graphic, not the fallback, so a state that
			// borrows the Normal graphic still gets the marked box drawn over it.
			if(graphics[State] != null)
			{
				GUIStyle style = GUIStyle.none;
				
				if(font != null)
				{
					style = dtFactory.makeGUIStyle(font);	
				}

				GUI.Box(r, string.Empty, style);
			}
			else
			{
				// The mark is "X" when depressed, "-" when disabled, and empty for any other
				// state.
				string mark = string.Empty;
				if(State == cuiButton.ButtonState.Depressed)
				{
					mark = "X";	
				}
				else if(State == cuiButton.ButtonState.Disabled)
				{
					mark = "-";
				}
				if(font != null)
				{
					Color cursorColor = GUI.skin.settings.cursorColor;
					GUIStyle style = font.UnityStyle;
					GUI.skin.settings.cursorColor = style.normal.textColor;

					GUI.Box(r, mark, style);
					GUI.skin.settings.cursorColor = cursorColor;
				}
				else
				{
					GUI.Box(r, mark);
				}
			}
		}
		
		protected override void drawValue()
		{
			if(Value != string.Empty && ShowValueLabel)
			{
				Vector2i pos = getScreenPos();
				// This is messy, but can't think of a way to get the size of teh text.I suspect that it isn't possible.
				Rect r = new Rect(pos.x + (int)(Size.x * 1.1f), pos.y, Size.x, Size.y);
				
				dtFontInterface font = fontForState();
				if(font != null)
				{
					Color cursorColor = GUI.skin.settings.cursorColor;
					GUIStyle style = font.UnityStyle;
					GUI.skin.settings.cursorColor = style.normal.textColor;
					GUI.Label(r, Value, style);
					GUI.skin.settings.cursorColor = cursorColor;
				}
				else
				{
					GUI.Label(r, Value);
				}
			}
		}

		public override Type getUnityType()
		{
			// Reports the base cuiRadioButton type, not this Unity subclass.
			return typeof(cuiRadioButton);
		}
	}
}
