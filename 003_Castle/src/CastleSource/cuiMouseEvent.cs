/*
 * Holds one mouse input event: a state per button plus a position. makeEvent is the usual way to
 * build one, because it fills all six button slots with UP. The button queries read buttonState by
 * index, so a slot must exist for the button asked about. isDoubleClick compares this event's
 * timestamp with another event's, using the shared static threshold.
 */
using System;
using System.Collections.Generic;

using Castle.Units;

using Castle.Serialization;

namespace Castle
{
	public class cuiMouseEvent : cuiInputEvent, iSerializable
	{
		public enum MouseState
		{
			UP,
			DOWN,
			PRESS,
			RELEASE,
			ERROR,
			// names other versions of the code use
			NONE = UP,
			/// <summary>
			/// These aliases share the numeric value of their target, so a test for IDLE also
			/// matches UP.
			/// </summary>
			IDLE = UP,
			LEFT_BUTTON = PRESS
		}
		
		public List<MouseState> buttonState;
		public static int DoubleClickThresholdMilliseconds = 250;
		
		protected Vector2i posValue = new Vector2i(0,0);
		
		#region Constructors
		public cuiMouseEvent ()
		{
			// Capacity is 6 but Count is 0, so indexing by button fails until makeEvent or a
			// caller adds entries.
			buttonState = new List<MouseState>(6);
		}
		
		public cuiMouseEvent(cuiMouseEvent copy)
		{
			buttonState = new List<MouseState>(copy.buttonState);
			posValue = new Vector2i(copy.posValue);
		}
		
		public cuiMouseEvent(List<MouseState> buttons, Vector2i pos)
		{
			if(buttons != null)
			{
				buttonState = buttons;
			}
			posValue = pos;
		}
		
		public cuiMouseEvent(List<MouseState> buttons, Vector2i pos, Vector2i rawPos)
		{
			if(buttons != null)
			{
				buttonState = buttons;
			}
			posValue = pos;
		}
		#endregion
		
		public static cuiMouseEvent makeEvent()
		{
			cuiMouseEvent ev = new cuiMouseEvent ();
			// Capacity is 6 here, so six UP entries are added.
			for(int i = 0; i < ev.buttonState.Capacity; i++)
			{
				ev.buttonState.Add(MouseState.UP);
			}
			return ev;
		}
		
		public override cuiInputEvent.InputEventType getInputEventType ()
		{
			return cuiInputEvent.InputEventType.Mouse;
		}
		
		public override string ToString ()
		{
			string state = string.Empty;
			for(int i = 0; i < buttonState.Count; i++)
			{
				state += buttonState[i];
			}
			return posValue.ToString ()+" -> "+state;
		}
		
		public bool isDoubleClick(int buttonNum, cuiMouseEvent compare)
		{
			// Reference equality: an event is never a double click with itself.
			if(this == compare)
			{
				return false;
			}
			else if(isButton(buttonNum, MouseState.PRESS) || compare.isButton(buttonNum, MouseState.PRESS))
			{
				// A PRESS on that button in either event is enough, and the gap is made absolute,
				// so order doesn't matter. Events 200 ms apart give true; at 250 ms the strict
				// comparison gives false.
				TimeSpan ts = TimeStamp.Subtract (compare.TimeStamp);
				double tsMillis = ts.TotalMilliseconds;
				if(tsMillis < 0) tsMillis *= -1;
				return tsMillis < DoubleClickThresholdMilliseconds;
			}
			else
			{
				return false;
			}
		}
		
		public bool buttonDown(int buttonNum)
		{
			// DOWN and PRESS both count as held.
			return isButton (buttonNum, MouseState.DOWN) || isButton (buttonNum, cuiMouseEvent.MouseState.PRESS);
		}
		
		public bool buttonRelease(int buttonNum)
		{
			return isButton (buttonNum, MouseState.RELEASE);
		}
		
		public bool isButton(int buttonNum, MouseState state)
		{
			return buttonState[buttonNum] == state;
		}
		
		public bool isAnyButton(MouseState state)
		{
			for (int i = 0; i < buttonState.Count; i++)
			{
				if (state == buttonState[i]) {return true;}
			}
			return false;
		}
		
		public MouseState button(int buttonNum)
		{
			return buttonState[buttonNum];			
		}
		
		public List<MouseState> getButtonState()
		{
			// Returns a copy, so changing the result leaves the event unchanged.
			return new List<MouseState>(buttonState);
		}
		
		public Vector2i Pos
		{
			get{return posValue;}
			set{posValue = value;}
		}
	}
}
