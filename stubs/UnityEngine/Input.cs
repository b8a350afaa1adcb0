// A plain stand-in for Unity's Input: mouse, keys and typed text as fed by the host (Host.MouseDown, Host.KeyDown, Host.TypeText...).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// Screen pixels, origin bottom-left (Unity's convention).
		internal static Vector3 s_MousePosition;
		internal static readonly bool[] s_Buttons = new bool[7];
		internal static readonly bool[] s_ButtonsDown = new bool[7];
		internal static readonly bool[] s_ButtonsUp = new bool[7];
		internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static string s_InputString = "";

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < s_Buttons.Length && s_Buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < s_ButtonsDown.Length && s_ButtonsDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < s_ButtonsUp.Length && s_ButtonsUp[button];
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static string inputString
		{
			get { return s_InputString; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		// Called by the host at the end of each frame: "down", "up" and typed text last one frame.
		internal static void EndFrame()
		{
			for (int i = 0; i < s_ButtonsDown.Length; i++)
			{
				s_ButtonsDown[i] = false;
				s_ButtonsUp[i] = false;
			}
			s_KeysDown.Clear();
			s_InputString = "";
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < s_Buttons.Length; i++)
				s_Buttons[i] = false;
			s_Keys.Clear();
			s_MousePosition = Vector3.zero;
		}
	}
}
