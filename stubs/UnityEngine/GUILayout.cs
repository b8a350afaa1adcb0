// A plain stand-in for Unity's GUILayout: an area stacks its buttons from the top, each 21 pixels high with 4 between.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayout
	{
		static readonly Stack<Rect> s_Areas = new Stack<Rect>();

		public static void BeginArea(Rect screenRect)
		{
			GUI.BeginGroup(screenRect);
			s_Areas.Push(new Rect(0f, 0f, screenRect.width, 0f));
		}

		public static void EndArea()
		{
			if (s_Areas.Count > 0)
				s_Areas.Pop();
			GUI.EndGroup();
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			float width = Screen.width;
			float y = 0f;
			if (s_Areas.Count > 0)
			{
				Rect area = s_Areas.Pop();
				width = area.width;
				y = area.height;
				area.height = y + 21f + 4f;
				s_Areas.Push(area);
			}
			return GUI.Button(new Rect(0f, y, width, 21f), text);
		}
	}
}
