/*
 * Converts positions between screen space and a window's local space by offsetting by the parent's
 * screen position; a null or parentless window keeps coordinates unchanged.
 */
using Castle;
using Castle.Units;

namespace Castle.Units
{
	/**
	 * Class for converting window positions
	 * 
	 */ 
	public class Conversions
	{
		public static Vector2i convertToLocalPosition(cuiWindow window, Vector2i screenPos)
		{
			if(window != null && window.Parent != null)
			{
				// For example, a parent at (100,50) and a screen position of (120,70) give a local
				// position of (20,20).
				return screenPos - window.Parent.ScreenPos;
			}
			return screenPos;
		}
		
		public static Vector2i convertToScreenPosition(cuiWindow window, Vector2i localPos)
		{
		
			if(window != null && window.Parent != null)
			{
				return window.Parent.ScreenPos + localPos;
			}
			return localPos;
		}
	}
}
