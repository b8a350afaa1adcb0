using System.Collections.Generic;
using Castle.Serialization;

namespace Castle
{
	/*
	 * Description: A cuiInputEvent with a specialized overhead.
	 */
	public class cuiKeyEvent : cuiInputEvent, iSerializable
	{
		/*
		 * enum for KeyState transitions
		 */
		public enum KeyState {UP, DOWN, PRESS, RELEASE, ERROR, Down = PRESS, Up = RELEASE, KEY_DOWN = PRESS} // Down, Up, KEY_DOWN: names other versions of the code use, for the frame a key goes down or up
		
		/*
		 * A list of KeyCodes with state
		 */
		public List<KeyState> keyState;
		public string rawValue;
		
		/*
		 * Ctor
		 */
		public cuiKeyEvent()
		{
			keyState = new List<KeyState>();
		}
		public cuiKeyEvent(cuiKeyEvent ev)
		{
			this.keyState = new List<KeyState>(ev.keyState);
			rawValue = ev.rawValue;
		}
		public cuiKeyEvent(List<KeyState> keys, string raw)
		{
			if( keys != null ) {
				keyState = keys;
			}
			else {
				keyState = new List<KeyState>();
			}
			
			this.rawValue = raw;
		}
		
		/*
		 * Static cuiKeyEvent maker
		 */
		public static cuiKeyEvent makeEvent()
		{
			cuiKeyEvent ev = new cuiKeyEvent();
			
			for (int i = 0; i < cuiInputCollector_Unity.keyCodeValues.Length; ++i) {
				ev.keyState.Add(KeyState.UP);
			}

			
			return ev;
		}
		
		/*
		 * Get the InputEventType to check what is being done with this event
		 */
		public override InputEventType getInputEventType()
		{
			return InputEventType.Key;
		}
		
		/*
		 * Get the toString of this event. Essentially is the raw value of the event from system
		 */
		public override string ToString()
		{
			return rawValue;
		}
		
		/*
		 * Overload KeyStates and change how you would prefer things
		 */
		public bool keyDown(Defines.Keycode code)
		{
			return (isKey(code, KeyState.DOWN) || isKey(code, KeyState.PRESS));
		}
		
		public bool anyKeysDown(List<Defines.Keycode> codes)
		{
			for(int enumer=0; enumer<codes.Count; ++enumer) {
				if( isKey(codes[enumer], KeyState.DOWN) || isKey(codes[enumer], KeyState.PRESS) ){
					return true;
				}
			}
			return false;
		}
		
		public bool isKey(Defines.Keycode code, KeyState state)
		{
			return (key(code) == state);
		}
		
		public KeyState key(Defines.Keycode code)
		{
			return keyState[(int)code];
		}
		
		/*
		 * Context-specific keypresses
		 */
		public bool anyKey()
		{
			for(int i=0; i<cuiInputCollector_Unity.keyCodeValues.Length; ++i) {
				if( isKey(cuiInputCollector_Unity.keyCodeValues[i], KeyState.DOWN) ||
				  isKey(cuiInputCollector_Unity.keyCodeValues[i], KeyState.PRESS) ) {
					return true;
				}
			}
			return false;
		}
		
		public List<KeyState> getKeyStates()
		{
			return new List<KeyState>(keyState);
		}

	}
}
