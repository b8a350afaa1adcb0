using UnityEngine;
using System.Collections.Generic;
namespace Castle
{
	/// <summary>
	/// Generic enums and delegates that are required by some Castle UI classes.
	/// </summary>
	public class Defines
	{
		public static KeyCode ToUnityKeyCode( Keycode castleKeyCode )
		{
			switch( castleKeyCode )
			{
				case Keycode.A: 				return KeyCode.A;
				case Keycode.B: 				return KeyCode.B;
				case Keycode.C: 				return KeyCode.C;
				case Keycode.D: 				return KeyCode.D;
				case Keycode.E: 				return KeyCode.E;
				case Keycode.F: 				return KeyCode.F;
				case Keycode.G: 				return KeyCode.G;
				case Keycode.H: 				return KeyCode.H;
				case Keycode.J: 				return KeyCode.J;
				case Keycode.K: 				return KeyCode.K;
				case Keycode.L: 				return KeyCode.L;
				case Keycode.M: 				return KeyCode.M;
				case Keycode.N: 				return KeyCode.N;
				case Keycode.O: 				return KeyCode.O;
				case Keycode.P: 				return KeyCode.P;
				case Keycode.Q: 				return KeyCode.Q;
				case Keycode.R: 				return KeyCode.R;
				case Keycode.S: 				return KeyCode.S;
				case Keycode.T: 				return KeyCode.T;
				case Keycode.U: 				return KeyCode.U;
				case Keycode.V: 				return KeyCode.V;
				case Keycode.W: 				return KeyCode.W;
				case Keycode.X: 				return KeyCode.X;
				case Keycode.Y: 				return KeyCode.Y;
				case Keycode.Z: 				return KeyCode.Z;

				case Keycode.Alpha0: 			return KeyCode.Alpha0;
				case Keycode.Alpha1: 			return KeyCode.Alpha1;
				case Keycode.Alpha2: 			return KeyCode.Alpha2;
				case Keycode.Alpha3: 			return KeyCode.Alpha3;
				case Keycode.Alpha4: 			return KeyCode.Alpha4;
				case Keycode.Alpha5: 			return KeyCode.Alpha5;
				case Keycode.Alpha6: 			return KeyCode.Alpha6;
				case Keycode.Alpha7: 			return KeyCode.Alpha7;
				case Keycode.Alpha8: 			return KeyCode.Alpha8;
				case Keycode.Alpha9: 			return KeyCode.Alpha9;

				case Keycode.NumPad0: 			return KeyCode.Keypad0;
				case Keycode.NumPad1: 			return KeyCode.Keypad1;
				case Keycode.NumPad2: 			return KeyCode.Keypad2;
				case Keycode.NumPad3: 			return KeyCode.Keypad3;
				case Keycode.NumPad4: 			return KeyCode.Keypad4;
				case Keycode.NumPad5: 			return KeyCode.Keypad5;
				case Keycode.NumPad6: 			return KeyCode.Keypad6;
				case Keycode.NumPad7: 			return KeyCode.Keypad7;
				case Keycode.NumPad8: 			return KeyCode.Keypad8;
				case Keycode.NumPad9: 			return KeyCode.Keypad9;

				case Keycode.NumPadEnter: 		return KeyCode.KeypadEnter;


				case Keycode.ENTER: 			return KeyCode.Return;
				case Keycode.SPACE: 			return KeyCode.Space;
				case Keycode.DELETE: 			return KeyCode.Delete;
				case Keycode.BACKSPACE: 		return KeyCode.Backspace;

				case Keycode.CTRL_LEFT: 		return KeyCode.LeftControl;
				case Keycode.CTRL_RIGHT: 		return KeyCode.RightControl;

				case Keycode.ALT_LEFT: 			return KeyCode.LeftAlt;
				case Keycode.ALT_RIGHT: 		return KeyCode.RightAlt;

				case Keycode.COMMAND_LEFT: 		return KeyCode.LeftCommand;
				case Keycode.COMMAND_RIGHT: 	return KeyCode.RightCommand;

				case Keycode.ESC: 				return KeyCode.Escape;

				case Keycode.LEFT: 				return KeyCode.LeftArrow;
				case Keycode.RIGHT: 			return KeyCode.RightArrow;
				case Keycode.UP: 				return KeyCode.UpArrow;
				case Keycode.DOWN: 				return KeyCode.DownArrow;

				case Keycode.TAB: 				return KeyCode.Tab;

				case Keycode.SHIFT_LEFT: 		return KeyCode.LeftShift;
				case Keycode.SHIFT_RIGHT: 		return KeyCode.RightShift;

				case Keycode.F1: 				return KeyCode.F1;
				case Keycode.F2: 				return KeyCode.F2;
				case Keycode.F3: 				return KeyCode.F3;
				case Keycode.F4: 				return KeyCode.F4;
				case Keycode.F5: 				return KeyCode.F5;
				case Keycode.F6: 				return KeyCode.F6;
				case Keycode.F7: 				return KeyCode.F7;
				case Keycode.F8: 				return KeyCode.F8;
				case Keycode.F9: 				return KeyCode.F9;
				case Keycode.F10: 				return KeyCode.F10;
				case Keycode.F11: 				return KeyCode.F11;
				case Keycode.F12: 				return KeyCode.F12;
				case Keycode.F13: 				return KeyCode.F13;
				case Keycode.F14: 				return KeyCode.F14;
				case Keycode.F15: 				return KeyCode.F15;

				case Keycode.Tab: 				return KeyCode.Tab;
				case Keycode.Return: 			return KeyCode.Return;
				case Keycode.Space: 			return KeyCode.Space;
				case Keycode.Backspace: 		return KeyCode.Backspace;
				case Keycode.LeftArrow: 		return KeyCode.LeftArrow;
				case Keycode.RightArrow: 		return KeyCode.RightArrow;
				case Keycode.LeftShift: 		return KeyCode.LeftShift;
				case Keycode.RightShift: 		return KeyCode.RightShift;
				case Keycode.KeypadPlus: 		return KeyCode.KeypadPlus;
				case Keycode.I: 				return KeyCode.I;
			}

			return KeyCode.None;
		}

		/**
		 * The implementation to use. Unity 3D is the default but Unity3d may be set to UNITY_GUI.
		 * Change this value in the Castle.Defines class.
		 */
		public static CastleImplementation UseCastleImpl = CastleImplementation.UNITY3D;
		
		public static bool ShowDebugWindowBorders;

		/// <summary>
		/// Mouse button index of the left button (as in Input.GetMouseButton).
		/// </summary>
		public const int MOUSE_LEFT = 0;
		
		/// <summary>
		/// The UI implementation in use.
		/// </summary>
		public enum CastleImplementation
		{
			/**
			 * User Unity's GUI as the UI implementation.
			 */
			UNITY_GUI,
			/**
			 * Use a Unity Camera.
			 */
			UNITY3D,
			// names other versions of the code use
			CASTLE,
			CASTLE3D,
			UNITY = UNITY_GUI,
			UNITY2D = UNITY_GUI,
			Unity3D = UNITY3D
		};

		/**
		 * Horizontal alignment.
		 */
		public enum AlignmentHorizontal
		{
			NONE,
			LEFT,
			CENTER,
			RIGHT,
			CUSTOM,
			// names other versions of the code use
			Left = LEFT,
			Center = CENTER,
			Right = RIGHT
		};

		/**
		 * Vertical alignment.
		 */
		public enum AlignmentVertical
		{
			NONE,
			TOP,
			MIDDLE,
			BOTTOM,
			CUSTOM,
			// names other versions of the code use
			Top = TOP,
			Center = MIDDLE,
			CENTER = MIDDLE,
			Bottom = BOTTOM,
			Below = BOTTOM
		};

		/**
		 * Resolution targets available for some displays.
		 */
		public enum ResolutionType
		{
			/**
			 * Allow any resolution with no regard to aspect ratio.
			 */
			ANY,
			
			/**
			 * Force a 16:10 resolution. No special consideration to the resolution type.
			 */
			RATIO_16_10,
			
			/**
			 * Force a 16:9 resolution. No special consideration to the resolution type.
			 */
			RATIO_16_9,
			
			/**
			 * Force a 3:2 resolution. No special consideration to the resolution type.
			 */
			RATIO_3_2,
			
			/**
			 * Force a 4:3 resolution. No special consideration to the resolution type.
			 */
			RATIO_4_3,
			
			/**
			 * Force a 5:4 resolution. No special consideration to the resolution type.
			 */
			RATIO_5_4,
			
			/**
			 * Allow any aspect ratio. Respect the resolution type.
			 */
			RATIO_FREE,
			
			/**
			 * Force a 3:2 resolution. Use iPhone resolutions by default when setting fullscreen.
			 */
			RATIO_IPHONE1,
			
			/**
			 * Force a 5:2.94 resolution. Use iPhone resolutions by default when setting fullscreen.
			 */
			RATIO_IPHONE4,
			
			/**
			 * Force a 8:4.8 resolution. Use iPhone resolutions by default when setting fullscreen.
			 */
			RATIO_IPHONE5,
			
			/**
			 * Force a 4:3 resolution. Use iPad1 resolutions by default when setting fullscreen.
			 */
			RATIO_IPAD1,
			
			/**
			 * Force a 4:3 resolution. Use iPad1 resolutions by default when setting fullscreen.
			 */
			RATIO_IPAD3
		};
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void SetDtTextDelegate( dtTextInterface text );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void SetDtFontDelegate( dtFontInterface font );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void SetObjectDelegate( object obj );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void SetStringDelegate( string str );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate string GetStringDelegate();
		
		public delegate void BasicDelegate( object sender );
		
		public delegate void OnLoopStateChangeDelegate( cuiWindow sender, bool loop );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void BasicObjectDelegate( cuiManagedObject sender );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void BasicWindowDelegate( cuiWindow sender = null );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void KeyEventDelegate( cuiKeyEvent ev );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void InputEventDelegate( List<cuiInputEvent> ev );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void MouseEventDelegate( cuiMouseEvent ev );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void TouchEventDelegate( cuiTouchEvent ev );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void TouchGroupEventDelegate( cuiTouchGroupEvent ev );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void VectorDelegate( object sender, Castle.Units.Vector2i vec );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void GameObjectWindowDelegate( cuiWindow sender, GameObject gameObject );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void AlignmentDelegate( AlignmentHorizontal horz, AlignmentVertical vert );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void PasteWindowDelegate( cuiWindow sender, bool cut );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void ChildWindowDelegate( cuiWindow sender, cuiWindow child );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate bool BasicValidateDelegate( object sender );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnAnimationStateChangedDelegate( cuiAnimatedTexturedWindow sender, cuiAnimatedTexturedWindow.AnimationState state );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnWindowFocus( cuiWindow sender, bool focused );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnWindowShow( cuiWindow sender, bool show );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnWindowUpdate();
		
		public delegate bool ValidateRadioStateSource( cuiRadioButton sender, cuiButton.ButtonState state );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnRadioButtonEvent( cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnButtonEvent( cuiButton sender );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnButtonActionEvent( cuiButton sender, string message );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnRegionDelegate( Castle.Units.Regioni pos );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnPositionDelegate( Castle.Units.Vector2i pos );

		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnDialogEvent( cuiDialog sender, cuiDialog.DialogResponse response );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnTextEdit( cuiTextControl sender, string newValue );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void TextPickDelegate( cuiTextControl sender, int index, string phrase );
		
		/**
		 * Abstraction delegate for Castle.Serialization reflection and parsing
		 */
		public delegate void OnLineSelected();
		
		public enum WindowDimension
		{
			HEIGHT,
			WIDTH,
			NONE
		}

		/**
		 * A representation of input keycodes.
		 */
		public enum Keycode
		{
			A,
			B,
			C,
			D,
			E,
			F,
			G,
			H,
			J,
			K,
			L,
			M,
			N,
			O,
			P,
			Q,
			R,
			S,
			T,
			U,
			V,
			W,
			X,
			Y,
			Z,
			Alpha0,
			Alpha1,
			Alpha2,
			Alpha3,
			Alpha4,
			Alpha5,
			Alpha6,
			Alpha7,
			Alpha8,
			Alpha9,
			NumPad0,
			NumPad1,
			NumPad2,
			NumPad3,
			NumPad4,
			NumPad5,
			NumPad6,
			NumPad7,
			NumPad8,
			NumPad9,
			NumPadEnter,
			ENTER,
			SPACE,
			DELETE,
			BACKSPACE,
			CTRL_RIGHT,
			CTRL_LEFT,
			ALT_RIGHT,
			ALT_LEFT,
			COMMAND_RIGHT,
			COMMAND_LEFT,
			ESC,
			LEFT,
			RIGHT,
			UP,
			DOWN,
			NONE,
			TAB,
			SHIFT_LEFT,
			SHIFT_RIGHT,
			F1,
			F2,
			F3,
			F4,
			F5,
			F6,
			F7,
			F8,
			F9,
			F10,
			F11,
			F12,
			F13,
			F14,
			F15,
			// Unity's names that other versions of the code use: own values (not aliases), so that the
			// input collectors, which walk Enum.GetValues(Keycode), keep one state per value
			Tab,
			Return,
			Space,
			Backspace,
			LeftArrow,
			RightArrow,
			LeftShift,
			RightShift,
			KeypadPlus,
			I // missing between H and J; added last so that the other values stay
		};
	}
}
