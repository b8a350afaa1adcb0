/*
 * Static helpers that compute or set a window's Pos so it sits centered inside its parent's Size.
 * They center either on both axes or horizontally with a given vertical position. Each falls back
 * to (0,0) when the window has no parent.
 */
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiSizer : cuiObject
	{
		public cuiSizer()
		{
		}
		public static void centerOnParent(cuiWindow window)
		{
            window.Pos = getCenterOnParent(window);
		}
		public static Vector2i getCenterOnParent(cuiWindow window)
		{
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				return getCenterOnParent(parent.Size , window.Size);
			}
			return new Vector2i( 0 , 0);
		}
		public static Vector2i getCenterOnParent(Vector2i parent , Vector2i child)
		{
			Vector2i pos = new Vector2i(0,0);
			// Each half is truncated separately, so a parent of 101 and a child of 50 give 50 - 25
			// = 25 on this axis. A child larger than the parent gives a negative offset.
			pos.x = (int) ( (float) (parent.x) * 0.5f ) - (int) ((float) (child.x) * 0.5f);
			pos.y = (int) ( (float) (parent.y) * 0.5f ) - (int) ((float) (child.y) * 0.5f);
			return pos;
		}
		public static void centerHorizontalOnParent(cuiWindow window , int vertical)
		{
			 Vector2i pos = new Vector2i(0,0);
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				pos.x = (int) ( (float) (parent.Size.x) * 0.5f ) - (int) ((float) (window.Size.x) * 0.5f);
				// Here vertical is used as an absolute y, unlike the float overload.
				pos.y = vertical;
			}
			window.Pos = pos;
		}
		
		public static void centerHorizontalOnParent(cuiWindow window , float vertical)
		{
			 Vector2i pos = new Vector2i(0,0);
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				pos.x = (int) ( (float) (parent.Size.x) * 0.5f ) - (int) ((float) (window.Size.x) * 0.5f);
				// Here vertical is a fraction of the parent's height, so 0.25 with a height of 400
				// gives y = 100.
				pos.y = (int) ((float) (parent.Size.y) * vertical);
			}
			window.Pos = pos;
		}
		
		
	}
}
