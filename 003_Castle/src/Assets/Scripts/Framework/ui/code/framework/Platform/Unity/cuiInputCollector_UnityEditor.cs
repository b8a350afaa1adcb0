/*
 * Gathers Unity GUI key and mouse events and turns them, once per update, into key-state and
 * button-state snapshots. Events are copied into two queues by addUnityEvent or collectOnGUIEvent.
 * update() then folds each queue into a new cuiKeyEvent or cuiMouseEvent_Editor and empties it.
 * Each key and button steps through UP, PRESS, DOWN and RELEASE, and the two edge states, PRESS
 * and RELEASE, last a single update. The getters hand back the latest snapshot.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Castle.Units;

namespace Castle
{
	public class cuiInputCollector_UnityEditor: cuiInputCollector
	{
		/// <summary>
		/// Queues of copied Unity events waiting for the next update(); the copies keep them from
		/// changing after the GUI pass that made them.
		/// </summary>
		private List<Event> 						unityMouseEvent = new List<Event >();
		private List<Event> 						unityKeyEvent	= new List<Event >();
		
		private cuiKeyEvent							keyEvent	= null;
		/// <summary>
		/// One state per Defines.Keycode value, changed in place by makeKeyEvent and updateKey.
		/// </summary>
		private List<cuiKeyEvent.KeyState>			keys		= new List<cuiKeyEvent.KeyState>();
		
		private cuiMouseEvent_Editor					mouseEvent	= null; 
		/// <summary>
		/// The capacity of 6 sets the number of tracked mouse buttons, since the constructor adds
		/// one UP entry per slot.
		/// </summary>
		private List<cuiMouseEvent.MouseState>		buttons		= new List<cuiMouseEvent.MouseState>(6); 
		
		private cuiViewport							viewport	= null;

		private static Defines.Keycode[]				keyCodeValues;

		public cuiInputCollector_UnityEditor(cuiViewport viewport)
		{
			this.viewport = viewport;
			for(int i = 0; i < buttons.Capacity; i++)
			{
				buttons.Add(cuiMouseEvent.MouseState.UP);
			}
			
			Array tmp = Enum.GetValues(typeof(Defines.Keycode));
			keyCodeValues = new Defines.Keycode[tmp.Length];
			Array.Copy(tmp, keyCodeValues, tmp.Length);
			
			foreach(Defines.Keycode key in keyCodeValues)
			{
				keys.Add(cuiKeyEvent.KeyState.UP);
				// Maps each Unity KeyCode back to its Defines.Keycode; key events whose keyCode is
				// not in this map are ignored.
				keyMap[Defines.ToUnityKeyCode(key)] = key;
			}
			
			keyEvent		= new cuiKeyEvent(keys, string.Empty);
			
			mouseEvent		= new cuiMouseEvent_Editor(buttons, new Vector2i(0,0));
		}


		/// <summary>
		/// Static, so it is shared by every instance and refilled with the same entries by each
		/// constructor.
		/// </summary>
		private static Dictionary<KeyCode, Defines.Keycode>	keyMap = new Dictionary<KeyCode, Defines.Keycode>();

		public void addUnityEvent(Event ev)
		{
			if(ev.isKey)	unityKeyEvent.Add(new Event(ev));
			
			if(ev.isMouse)
	       		unityMouseEvent.Add(new Event(ev));
		}
		
		public void collect()
		{
		}
		public void collectOnGUIEvent(cuiViewport viewport)
		{
			if ( Event.current.isKey)      
				unityKeyEvent.Add(new Event(Event.current));	
			
			if(Event.current.isMouse)
			{
				// Only the vertical position is tested against the viewport region, with both ends
				// inclusive; the x coordinate is not checked.
				if((viewport.ViewportRegion.y <= Event.current.mousePosition.y) && 
					Event.current.mousePosition.y <= viewport.ViewportRegion.y + viewport.ViewportRegion.height	)
	       			unityMouseEvent.Add(new Event(Event.current));	
			}
		}
		
		private Event handleMouseEventViewportOffset(Event unmodifiedEvent, cuiViewport viewport)
		{
			// Works on a copy, so the queued event keeps its raw window position for RawPos.
			Event modifiedEvent = new Event(unmodifiedEvent);
			Vector2i coords = viewport.transformUnityWindowToCastleSpace(
				new Vector2i(unmodifiedEvent.mousePosition.x, unmodifiedEvent.mousePosition.y));
			modifiedEvent.mousePosition = new Vector2(coords.x, coords.y);
			return modifiedEvent;
		}
		
		public void update()
		{
			keyEvent = makeKeyEvent(unityKeyEvent, keyEvent);
			// The queue is cleared right after folding, so each event is applied exactly once.
			unityKeyEvent.Clear();
				
			mouseEvent = makeMouseEvent(unityMouseEvent, mouseEvent);
			unityMouseEvent.Clear();
		}
		public void clearUnityEvents()
		{
			unityKeyEvent.Clear();
			unityMouseEvent.Clear();
		}
		
		public List<cuiKeyEvent.KeyState>	getKeyEvents()
		{
			if(keyEvent != null)
				return keyEvent.getKeyStates();
				
			return keys;
		}
		
		public string	getRawKeyStroke()
		{
			if(keyEvent != null)
				return keyEvent.ToString();
			
			return string.Empty;
		}
		
		public List<cuiMouseEvent.MouseState>	getMouseEvents()
		{
			if(mouseEvent != null)
				return mouseEvent.getButtonState();
				
			return buttons;
		}
		
		public Vector2i getMousePos(cuiViewport viewport)
		{
			if(mouseEvent != null)
			{
				return mouseEvent.Pos;
			}
			
			return new Vector2i(0,0);
		}

		public cuiTouchGroupEvent	getTouchEvents()
		{
			return new cuiTouchGroupEvent(null);
		}

		private cuiMouseEvent_Editor	makeMouseEvent(List<Event > eves, cuiMouseEvent_Editor prev = null)
		{
			List<cuiMouseEvent.MouseState>	buttonStates = new List<cuiMouseEvent.MouseState>(6);
			// Carries the last states forward and ages the edge states: a button at RELEASE
			// becomes UP and one at PRESS becomes DOWN, unless an event below changes it again.
			for(int i = 0; i < 6; i++)
			{
				if(prev != null)
				{
					buttonStates.Add(prev.button(i));
					if(prev.isButton(i, cuiMouseEvent.MouseState.RELEASE))
					{
						buttonStates[i] = cuiMouseEvent.MouseState.UP;
					}
					if(prev.isButton(i, cuiMouseEvent.MouseState.PRESS))
					{
						buttonStates[i] = cuiMouseEvent.MouseState.DOWN;
					}
				}
				else
					buttonStates.Add(cuiMouseEvent.MouseState.UP);
			}
			
			Vector2i 						mousePos	= prev.Pos;
			Vector2i						rawMousPos	= prev.RawPos;
			
			foreach(Event unmodifiedEvent in eves)
			{
				Event ev = handleMouseEventViewportOffset(unmodifiedEvent, viewport);
				if(ev.isMouse)
				{
					// ev.button selects one of the six slots.
					cuiMouseEvent.MouseState	prevState = buttonStates[ev.button];

					if(ev.type == EventType.mouseUp)
					{
						if(prev != null)
						{
							// A button that was held turns RELEASE for one update, then UP at the
							// next update.
							if(prevState == cuiMouseEvent.MouseState.DOWN || prevState == cuiMouseEvent.MouseState.PRESS)
								buttonStates[ev.button] = cuiMouseEvent.MouseState.RELEASE;
							else
								buttonStates[ev.button] = cuiMouseEvent.MouseState.UP;
						}
						else
							buttonStates[ev.button] = cuiMouseEvent.MouseState.UP;
					}
					else if(ev.type == EventType.mouseDown)
					{
						if(prev != null)
						{
							// A button that was up turns PRESS for one update, then DOWN at the
							// next update.
							if(prevState == cuiMouseEvent.MouseState.RELEASE || prevState == cuiMouseEvent.MouseState.UP)
								buttonStates[ev.button] = cuiMouseEvent.MouseState.PRESS;
							else
								buttonStates[ev.button] = cuiMouseEvent.MouseState.DOWN;
						}
						else
							buttonStates[ev.button] = cuiMouseEvent.MouseState.DOWN;
					}
					// The last mouse event in the queue sets both positions; with no events, the
					// previous positions carry over.
					mousePos 	= new Castle.Units.Vector2i(ev.mousePosition.x, ev.mousePosition.y);
					rawMousPos	= new Castle.Units.Vector2i(unmodifiedEvent.mousePosition.x, unmodifiedEvent.mousePosition.y);
				}	

			}

			return new cuiMouseEvent_Editor(buttonStates, mousePos, rawMousPos);
				
		}
		
		private cuiKeyEvent makeKeyEvent(List<Event > eves, cuiKeyEvent prev = null)
		{
			// Ages the previous update's edge states before any new events are applied, the same
			// way makeMouseEvent does.
			for(int i = 0; i < keys.Count; i++)
			{
				if(keys[i] == cuiKeyEvent.KeyState.PRESS)
				{
					keys[i] = cuiKeyEvent.KeyState.DOWN;
				}
				if(keys[i] == cuiKeyEvent.KeyState.RELEASE)
				{
					keys[i] = cuiKeyEvent.KeyState.UP;
				}
			}

			string input = string.Empty;
			bool shift = false;
			bool anyKey = false;

			foreach(Event ev in eves)
			{
				if(ev.isKey && keyMap.ContainsKey(ev.keyCode))
				{
					// Applies the event to the key's state and appends its character to the raw
					// keystroke text.
					updateKey( keyMap[ev.keyCode], (ev.type == EventType.keyDown) );
					shift |= ev.shift;
					anyKey = true;
					input += ev.character.ToString();
				}
			}

			if(shift)
				Debug.Log("shift down");
			if(anyKey)
			{
				// Whenever any mapped key event arrived, both shift keys are set from whether any
				// of those events had shift held.
				updateKey(Defines.Keycode.SHIFT_LEFT, shift);
				updateKey(Defines.Keycode.SHIFT_RIGHT, shift);
			}

			return new cuiKeyEvent(keys, input);
		}

		protected void updateKey(Defines.Keycode code, bool down)
		{
			// The enum's numeric value is used as the index into keys; an index outside the list
			// throws, and the catch logs it and leaves every state unchanged.
			int index = (int)code;
			try
			{
				cuiKeyEvent.KeyState prevState = keys[index];
				if(down == false)
				{
					// On key up: DOWN or PRESS becomes RELEASE, RELEASE becomes UP, and UP stays
					// UP.
					if(prevState == cuiKeyEvent.KeyState.DOWN)
						keys[index] = cuiKeyEvent.KeyState.RELEASE;
					else if(prevState == cuiKeyEvent.KeyState.PRESS)
						keys[index] = cuiKeyEvent.KeyState.RELEASE;
					else if (prevState == cuiKeyEvent.KeyState.RELEASE)
						keys[index] = cuiKeyEvent.KeyState.UP;
				}
				else if(down == true)
				{
					// On key down: UP or RELEASE becomes PRESS, PRESS becomes DOWN, and DOWN stays
					// DOWN.
					if(prevState == cuiKeyEvent.KeyState.PRESS)
						keys[index] = cuiKeyEvent.KeyState.DOWN;
					else if(prevState == cuiKeyEvent.KeyState.RELEASE)
						keys[index] = cuiKeyEvent.KeyState.PRESS;
					else if(prevState == cuiKeyEvent.KeyState.UP)
						keys[index] = cuiKeyEvent.KeyState.PRESS;
				}
			}
			catch(Exception e)
			{
				Debug.Log("keys.count: " + keys.Count + " index: " + index + " " + e.Message );
			}
		}
	}
}
