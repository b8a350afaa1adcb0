/*
 * Renders a single-line text field through GUI.Label, drawing a '|' into the displayed text as the
 * cursor when the field is focused, editable and drawCursor is set. A left-button release inside
 * the field sets the cursor to the character under the mouse and asks the window manager for
 * focus; any event still unused then goes to the base handler. The same style from getRenderStyle
 * is used for drawing, size queries and hit-testing. Without a Font, that style is the default
 * rebuilt at the start of each draw, so before the first draw it is GUIStyle.none.
 */
using System;

using UnityEngine;

using Castle.Units;

namespace Castle
{
	/*!	\brief	UnityEngine (GUI) implementation of cuiTextField.
	*/	
	public class cuiTextField_Unity: cuiTextField
	{
		protected bool		drawCursor = true;

		private GUIStyle	defaultRenderStyle = GUIStyle.none;
		/// <summary>
		/// Gives each field a unique control name for GUI.SetNextControlName.
		/// </summary>
		private Guid		guid = Guid.NewGuid();
		
		
		private Vector2	scrollPosition = new Vector2(0, 0);
		
		protected cuiTextField_Unity(cuiWindow parent, String name)
			: base(parent, name)
		{
			multiline = false;
		}

		protected cuiTextField_Unity(cuiWindow parent, String val, String name)
			: base(parent, val, name)
		{
			multiline = false;
		}
		
		protected cuiTextField_Unity(cuiWindow parent, dtTextInterface text, String name)
			: base(parent, text, name)
		{
			multiline = false;
		}
		
		public static cuiTextField_Unity makeTextField_Unity(cuiWindow parent, String name = "")
		{
			cuiTextField_Unity field  = new cuiTextField_Unity(parent, name);
			return field;
		}

		public static cuiTextField_Unity makeTextField_Unity(cuiWindow parent, String val, String name)
		{
			cuiTextField_Unity field  = new cuiTextField_Unity(parent, val, name);
			return field;
		}
		
		public static cuiTextField_Unity makeTextField_Unity(cuiWindow parent, dtTextInterface text, String name)
		{
			cuiTextField_Unity field = new cuiTextField_Unity(parent, text, name);
			return field;
		}
		
		// not sure about using the current location to determine what the requested height
		// should be. It could be beneficial to have a static font size that works exceptionally
		// well with the given font.
		public override Int32 getRequiredHeight()
		{
			// Height is measured by laying out Value within the current width, so it depends on
			// the present Size.x.
			return (int)getRenderStyle().CalcHeight(new GUIContent(Value), Size.x);
		}
		
		public override Int32 getRequiredWidth()
		{
			float min, max;
			getRenderStyle().CalcMinMaxWidth(new GUIContent(Value), out min, out max);
			// Returns the minimum width Unity reports, truncated to an int; the maximum is not
			// used.
			return (int)min;
		}


		//! Unity Draw Handler.
		protected override void drawThis()
		{
			
			// This is a copy of the skin's textField style, rebuilt every draw, so later changes
			// to the skin show up here.
			defaultRenderStyle = new GUIStyle(GUI.skin.textField);
			
			Rect loc		= getDrawRect();
			
			Color cursorColor		= GUI.skin.settings.cursorColor;
			GUIStyle style			= getRenderStyle();
			
			// The cursor color is only changed when a Font is set, but it is restored after the
			// label either way.
			if(Font != null)
			{
				GUI.skin.settings.cursorColor = style.normal.textColor;
			}
			
			GUI.SetNextControlName(guid.ToString());
			// A Label is used rather than a TextField, so the visible cursor is only the '|' that
			// getDrawValue inserts.
			GUI.Label(loc, getDrawValue(), style);
			
			GUI.skin.settings.cursorColor = cursorColor;
		}
		//! Unity draw helper for implementing cursor position in rendering.
		protected virtual string getDrawValue()
		{
			if(Focused && (!ReadOnly) && drawCursor)
			{
				int pos = CursorPosition;
				// Clamps the cursor to the text length; with CursorPosition 7 and DrawValue "abc",
				// the result is "abc|".
				if(pos > DrawValue.Length)
					pos = DrawValue.Length;
					
				return DrawValue.Insert(pos, '|'.ToString());
			}
			
			return DrawValue;
		}

		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			if(!mouseEvent.Used && containsScreenPos(mouseEvent.Pos))
			{
				if(mouseEvent.button(Defines.MOUSE_LEFT) == cuiMouseEvent.MouseState.RELEASE)
				{
					jumpCursor(mouseEvent.Pos);
					mouseEvent.use();
					if(windowManager != null)
						windowManager.setWindowFocus(this);
				}
			}
			// Checked again because the click branch above may already have consumed the event.
			if(!mouseEvent.Used)
			{
				base.receiveMouseInput(mouseEvent);
			}
		}
		
		protected  virtual void jumpCursor(Vector2i mousePoint)
		{
			CursorPosition = returnStringIndex(mousePoint);
		}
		
		protected override int returnStringIndex(Vector2i pt)
		{
			// Hit-testing uses the drawn rect and the displayed string, '|' included, so the index
			// it returns counts against that text.
			return getRenderStyle().GetCursorStringIndex(getDrawRect(), new GUIContent(getDrawValue()), new UnityEngine.Vector2(pt.x, pt.y));
		}
		
		//! Unity font creation method.
		protected override GUIStyle getRenderStyle()
		{
			if(this.Font == null)
				return defaultRenderStyle;
				
			GUIStyle style = dtFactory.makeGUIStyle(Font);
			// Word wrap is turned off so a styled field lays out as one line.
			style.wordWrap = false;
			return style;
		}
		
		//! Return the where we should actually draw the text, taking into account scrolling
		//! and any borders we may have.
		private Rect	getDrawRect()
		{
			Vector2i pos = getScreenPos();
			// The text rect is inset from Size by 4 px in width and 2 px in height; a 100x20 field
			// draws into 96x18 at its screen position.
			return new Rect(pos.x, pos.y, Size.x - 4, Size.y - 2);
		}
		
		private void calcScrollPosition(GUIStyle style)
		{
			TextEditor	editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
			if(editor != null)
			{
				if(editor.graphicalCursorPos.x >= Size.x)
				{
					scrollPosition.x = editor.graphicalCursorPos.x - Size.x;
				}
			}
		}
		
		public override System.Type getUnityType()
		{
			return typeof(cuiTextField);
		}
	}
}
