/*
 * Draws a multiline text field with Unity's immediate-mode GUI inside a scroll view, showing the
 * cursor as a '|' inserted into the displayed text. The scroll offset is kept in scrollPosition.
 * Each draw reads it back from GUI.BeginScrollView. When the cursor moves while focused,
 * calcScrollPosition updates it. When the left button is dragged, scrollByLine updates it. A
 * left-button release over the control moves the cursor to the clicked character and takes focus.
 * That character is found by hit-testing the displayed text and then correcting for the inserted
 * cursor glyph.
 */
using System;

using UnityEngine;

using Castle.Units;

namespace Castle
{
	/*!
			\brief 	Unity2D implementation for cuiTextArea.

			Unity2D text field input implementation.
	*/
	public class cuiTextArea_Unity: cuiTextArea
	{
		// Store old mouse position to determine scrolling
		private Vector2i	startMousePos;
		
		protected Vector2f	scrollPosition = new Vector2f(0, 0);

		protected bool		drawCursor = true;
        
        private		GUIStyle	defaultRenderStyle = GUIStyle.none;
		
		/// <summary>
		/// Gives each instance its own control name for GUI.SetNextControlName.
		/// </summary>
		private Guid guid = Guid.NewGuid();

		protected cuiTextArea_Unity(cuiWindow parent, String name)
			: base(parent, name)
		{
			multiline = true;
		}

		protected cuiTextArea_Unity(cuiWindow parent, String val, String name)
			: base(parent, val, name)
		{
			multiline = true;
		}
		
		protected cuiTextArea_Unity(cuiWindow parent, dtTextInterface text, String name)
			: base(parent, text, name)
		{
			multiline = true;
		}

		/*!	\brief	Global event handler that is called when new scroll values are set.
		*/
		public event Defines.BasicWindowDelegate OnScrollPosition;

		public static cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, String name = "")
		{
			cuiTextArea_Unity area  = new cuiTextArea_Unity(parent, name);
			return area;
		}

		public static cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, String val, String name)
		{
			cuiTextArea_Unity area  = new cuiTextArea_Unity(parent, val, name);
			return area;
		}
		
		public static cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, dtTextInterface text, String name)
		{
			cuiTextArea_Unity area = new cuiTextArea_Unity(parent, text, name);
			return area;
		}

		// Because of the internal text raw value offsetting, we need some special handling
		// when the cursor changes location we scroll if the cursor has left the screen.
		public override int CursorPosition
		{
			get
			{
				return base.CursorPosition;
			}
			set
			{
				// Scrolling is recomputed only when the value actually changes and the area has
				// focus.
				if(base.CursorPosition != value)
				{
					base.CursorPosition = value;
					if(Focused)
					{
						calcScrollPosition(getRenderStyle());
					}
				}
			}
		}
		
		public Vector2f ScrollPosition
		{
			get
			{
				return this.scrollPosition;
			}
			set
			{
				// Raises OnScrollPosition with this control; code that writes the scrollPosition
				// field directly does not raise it.
				scrollPosition = value;
				
				if(OnScrollPosition != null)
				{
					OnScrollPosition(this);
				}	
			}
		}

		public virtual void resetScroll()
		{
			scrollPosition = new Vector2f(0, 0);
		}
		
		//! Unity Draw Handler with scrolling.
		protected override void drawThis()
		{
			// store the base font as there may be multiple fonts attached
			// a stack is necessary for switching fonts but not for switching back
			// the stack would be too much overhead.
			defaultRenderStyle = new GUIStyle(GUI.skin.textField);
			

			Rect loc		= getDrawRect();

			// MUST end group or we have problems.
			GUI.BeginGroup(loc);
			
			GUIStyle hscroll	= new GUIStyle(GUI.skin.horizontalScrollbar);
			// Zero fixed sizes leave the scrollbars' sizes free rather than fixed.
			hscroll.fixedHeight	= 0;
            hscroll.fixedWidth	= 0;
			
			GUIStyle vscroll	= new GUIStyle(GUI.skin.verticalScrollbar);
			vscroll.fixedHeight	= 0;
            vscroll.fixedWidth	= 0;

			GUIStyle style		= getRenderStyle();
			
			GUIContent c = new GUIContent(getDrawValue());
			
			GUI.SetNextControlName(guid.ToString());
			
			Color cursorColor = GUI.skin.settings.cursorColor;
			// The cursor color is switched to the text color for this draw and restored before the
			// scroll view ends.
			GUI.skin.settings.cursorColor = style.normal.textColor;

			// Content height is the wrapped text height plus 10%, but never less than the control
			// height, so the scroll view always has at least one screen of content.
			float conHeight = (style.CalcHeight(c, Size.x) * 1.1f);
			conHeight		= conHeight	< Size.y ? Size.y : conHeight;
			Vector2 v		= new Vector2(scrollPosition.x, scrollPosition.y);
			// BeginScrollView returns the offset after user scrolling, and it is written straight
			// back into scrollPosition.
			v				= GUI.BeginScrollView(new Rect(0, 0, Size.x, Size.y), 
					v ,
					new Rect(0, 0, Size.x, conHeight), 
					hscroll,
					vscroll);
			
			scrollPosition.x = v.x;
			scrollPosition.y = v.y;
			
			GUI.Label(new Rect(0, 0, Size.x, Size.y * 10),
				c.text,
				style);
			
			GUI.skin.settings.cursorColor = cursorColor;
			
			GUI.EndScrollView();
			GUI.EndGroup();
		}

		//! Unity draw helper for implementing cursor position in rendering.
		protected virtual string getDrawValue()
		{
			if(Focused && (!ReadOnly) && drawCursor)
			{
				int pos = CursorPosition;
				// Clamps the cursor to the text end, e.g. "abc" with cursor 5 gives "abc|".
				if(pos > DrawValue.Length)
					pos = DrawValue.Length;
					
				return DrawValue.Insert(pos, '|'.ToString());
			}
			
			return DrawValue;
		}
		
		//! Unity font creation method.
		protected override GUIStyle getRenderStyle()
		{
			GUIStyle ret;
			if(this.Font == null)
			{	
				ret = defaultRenderStyle;
			}
			else
			{
				ret = this.Font.UnityStyle;
			}
			ret.wordWrap = true;
			ret.clipping = TextClipping.Clip;
			return ret;
		}
		
		//! Return the where we should actually draw the text, taking into account scrolling
		//! and any borders we may have.
		private Rect	getDrawRect()
		{
			Vector2i pos = getScreenPos();
			// Insets 2 pixels on each side, e.g. screen pos (10,20) and Size (100,50) give
			// Rect(12,22,96,46).
			return new Rect(pos.x + 2, pos.y + 2, Size.x - 4, Size.y - 4);
		}
		
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			if(readOnly)
			{
				return;
			}
			
			if ((!mouseEvent.Used) && containsScreenPos(mouseEvent.Pos))
			{
				if(mouseEvent.isButton(Defines.MOUSE_LEFT, cuiMouseEvent.MouseState.RELEASE))
				{
					jumpCursor(mouseEvent.Pos);
					mouseEvent.use();	
					startMousePos = mouseEvent.Pos;
					
					if(windowManager != null)
						windowManager.setWindowFocus(this);
				}
				else if (!mouseEvent.Used && mouseEvent.isButton(Defines.MOUSE_LEFT, cuiMouseEvent.MouseState.DOWN))
				{
					int deltaMousPosY = startMousePos.y - mouseEvent.Pos.y;
					// Half the height of one line of text, measured at width 50, is the drag
					// distance that triggers a scroll step.
					float lineHeight = getRenderStyle().CalcHeight(new GUIContent(" "), 50) / 2;
					if(deltaMousPosY >= lineHeight)
					{
						scrollByLine(1);
						// Resetting the start point means every further half line of drag scrolls
						// one more line.
						startMousePos = mouseEvent.Pos;
					}
					else if(deltaMousPosY <= lineHeight * -1)
					{
						scrollByLine(-1);
						startMousePos = mouseEvent.Pos;
					}
				}
			}
		}

		
		protected virtual void jumpCursor(Vector2i mousePoint)
		{
			CursorPosition = returnStringIndex(mousePoint);
		}
		
		protected override int returnStringIndex(Vector2i pt)
		{
            GUIStyle gs = getRenderStyle();
			Rect loc = getDrawRect();
			string drawn = getDrawValue();
			// The hit-test runs on the displayed text, which may include the cursor glyph, and the
			// rectangle is offset by the current scroll.
			int idx = gs.GetCursorStringIndex(new Rect(loc.x - scrollPosition.x, loc.y - scrollPosition.y, Size.x, Size.y * 10),
				new GUIContent(drawn), new UnityEngine.Vector2(pt.x, pt.y));
			// Undoes the inserted '|': for "abc" with cursor 1, the displayed text is "a|bc", a
			// click after 'b' gives 3, and this maps it to 2 in "abc".
			if(drawn.Length != DrawValue.Length && idx > Math.Min(CursorPosition, DrawValue.Length))
				idx--;
			return idx;
		}

		protected override void receiveKeyInput(cuiKeyEvent keyEvent)
		{
			if(!Focused)
				return;

			if(readOnly)
			{
				return;
			}
		}

		protected virtual void lineShiftCursor(int direction)
		{
			GUIStyle gs = getRenderStyle();
			float tH	= gs.CalcHeight(new GUIContent(" "),50);
			// Finds the cursor's pixel position, moves it one line height up or down, and then
			// converts it back to a string index; a position above the top is clamped to half a
			// line.
			Vector2 cPos = gs.GetCursorPixelPosition(new Rect(0, 0, Size.x, Size.y *10), new GUIContent(getDrawValue()), CursorPosition);
			cPos.y +=direction * tH;
			if(cPos.y < 0)
				cPos.y = tH/2;
			CursorPosition = gs.GetCursorStringIndex(new Rect(0,0, Size.x, Size.y * 10),
				new GUIContent(getDrawValue()), cPos);
		}
		
		private void calcScrollPosition(GUIStyle style)
		{
			string subText		= DrawValue;
			string lineTillCPos	= string.Empty;
			if(subText.Length != 0 && CursorPosition <= subText.Length)
			{
				lineTillCPos	= DrawValue.Substring(0, CursorPosition);
			}
			float lHeight		= style.lineHeight;
			// The wrapped height of the text before the cursor gives the cursor's bottom edge in
			// content coordinates.
			float bottomPos		= style.CalcHeight(new GUIContent(lineTillCPos), Size.x);
			
			if(bottomPos > scrollPosition.y + Size.y)
			{
				// Scrolls so the cursor is visible, with one extra line of margin. For example,
				// with Size.y 100, lineHeight 15, scroll 0 and bottomPos 130, this gives scroll
				// 45.
				scrollPosition.y = (bottomPos - Size.y) + lHeight;
			}
			else if(bottomPos < scrollPosition.y)
			{
				scrollPosition.y = bottomPos - lHeight;
			}
		}
		
		private void scrollByLine(int direction)
		{
			// Does nothing while the cursor is at or past the end of the text.
			if(CursorPosition < DrawValue.Length)
			{
				string lineTillCPos	= DrawValue.Substring(0, CursorPosition);
				float lHeight		= getRenderStyle().lineHeight;
				float bottomPos		= getRenderStyle().CalcHeight(new GUIContent(lineTillCPos), Size.x);
				
				// Moves by one line, then clamps with the same rules as calcScrollPosition so the
				// cursor line stays in view.
				scrollPosition.y += direction * lHeight;
				
				if(bottomPos > scrollPosition.y + Size.y)
				{
					scrollPosition.y = (bottomPos - Size.y) + lHeight;
				}
				else if(bottomPos < scrollPosition.y)
				{
					scrollPosition.y = bottomPos - lHeight;
				}
			}
		}

		public override System.Type getUnityType()
		{
			// Reports the base cuiTextArea type rather than this subclass.
			return typeof(cuiTextArea);
		}
	}
}
