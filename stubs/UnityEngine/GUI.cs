// A plain stand-in for Unity's immediate-mode GUI: nothing is drawn. Button reports a click (mouse down and up inside
// its rect, in the coordinates of the current groups, scroll views and GUI.matrix) during the OnGUI pass of the mouse-up event.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		// One open group or scroll view: where its (0,0) lies and what it clips, in GUI.matrix space.
		struct Clip
		{
			public float offsetX, offsetY;
			public float xMin, yMin, xMax, yMax;
		}

		static readonly Stack<Clip> s_Clips = new Stack<Clip>();
		static GUISkin s_Skin;
		static Color s_Color = Color.white;
		static Matrix4x4 s_Matrix = Matrix4x4.identity;

		public static GUISkin skin
		{
			get
			{
				if ((object)s_Skin == null)
					s_Skin = new GUISkin();
				return s_Skin;
			}
		}

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_Matrix; }
			set { s_Matrix = value; }
		}

		// Unity starts each script's OnGUI with a fresh GUI state.
		internal static void BeginOnGUI()
		{
			s_Clips.Clear();
			s_Color = Color.white;
			s_Matrix = Matrix4x4.identity;
		}

		internal static void Reset()
		{
			BeginOnGUI();
			s_Skin = null;
		}

		static void Push(Rect position, float scrollX, float scrollY)
		{
			Clip parent = s_Clips.Count > 0 ? s_Clips.Peek() : new Clip { xMin = float.MinValue, yMin = float.MinValue, xMax = float.MaxValue, yMax = float.MaxValue };
			Clip c = new Clip();
			c.offsetX = parent.offsetX + position.x;
			c.offsetY = parent.offsetY + position.y;
			c.xMin = System.Math.Max(parent.xMin, c.offsetX);
			c.yMin = System.Math.Max(parent.yMin, c.offsetY);
			c.xMax = System.Math.Min(parent.xMax, c.offsetX + position.width);
			c.yMax = System.Math.Min(parent.yMax, c.offsetY + position.height);
			c.offsetX -= scrollX;
			c.offsetY -= scrollY;
			s_Clips.Push(c);
		}

		static void Pop()
		{
			if (s_Clips.Count > 0)
				s_Clips.Pop();
		}

		// Whether a GUI point (screen pixels, origin top-left) falls in the rect and inside every open group.
		static bool HitTest(Rect position, Vector2 point)
		{
			float x = s_Matrix.m00 != 0f ? (point.x - s_Matrix.m03) / s_Matrix.m00 : point.x;
			float y = s_Matrix.m11 != 0f ? (point.y - s_Matrix.m13) / s_Matrix.m11 : point.y;
			if (s_Clips.Count > 0)
			{
				Clip c = s_Clips.Peek();
				if (x < c.xMin || x >= c.xMax || y < c.yMin || y >= c.yMax)
					return false;
				x -= c.offsetX;
				y -= c.offsetY;
			}
			return x >= position.x && x < position.x + position.width && y >= position.y && y < position.y + position.height;
		}

		public static bool Button(Rect position, string text)
		{
			Event e = Event.current;
			if (e == null)
				return false;
			if (e.type == EventType.MouseDown && HitTest(position, e.mousePosition))
			{
				e.type = EventType.Used;
				return false;
			}
			if (e.type == EventType.MouseUp && HitTest(position, e.mousePosition) && HitTest(position, Host.s_MouseDownGUI[e.button]))
			{
				e.type = EventType.Used;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static void Box(Rect position, string text)
		{
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void SetNextControlName(string name)
		{
		}

		public static void BeginGroup(Rect position)
		{
			Push(position, 0f, 0f);
		}

		public static void EndGroup()
		{
			Pop();
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Push(position, scrollPosition.x - viewRect.x, scrollPosition.y - viewRect.y);
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			return BeginScrollView(position, scrollPosition, viewRect);
		}

		public static void EndScrollView()
		{
			Pop();
		}
	}
}
