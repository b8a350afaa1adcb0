using System;

namespace Castle.Units
{
	/// <summary>
	/// A snapshot of a window's geometry that stylers edit: the position and size in every representation
	/// (local pixels, screen pixels, fractions of the parent's size) and which representation is the source.
	/// The calculate functions take the window only for reference (its parent's size and its screen offset).
	/// </summary>
	public class WindowRegion
	{
		public Vector2i Pos = new Vector2i(0, 0);
		public Vector2i Size = new Vector2i(0, 0);
		public Vector2i ScreenPos = new Vector2i(0, 0);
		public Vector2f RelativePos = new Vector2f(0f, 0f);
		public Vector2f RelativeSize = new Vector2f(0f, 0f);
		public cuiWindow.Coordinates PositionCoordinates = cuiWindow.Coordinates.Local;
		public cuiWindow.Coordinates SizeCoordinates = cuiWindow.Coordinates.Local;

		public WindowRegion()
		{
		}

		public WindowRegion(WindowRegion copy)
		{
			Pos = new Vector2i(copy.Pos);
			Size = new Vector2i(copy.Size);
			ScreenPos = new Vector2i(copy.ScreenPos);
			RelativePos = new Vector2f(copy.RelativePos);
			RelativeSize = new Vector2f(copy.RelativeSize);
			PositionCoordinates = copy.PositionCoordinates;
			SizeCoordinates = copy.SizeCoordinates;
		}

		/// <summary>
		/// Makes the named representation the source of the size and recalculates the others from it.
		/// </summary>
		public void calculateSizeFromWindow(cuiWindow window, cuiWindow.Coordinates from)
		{
			SizeCoordinates = from;
			calculateSizeFromWindow(window);
		}

		/// <summary>
		/// Recalculates the size from its source representation (SizeCoordinates).
		/// </summary>
		public void calculateSizeFromWindow(cuiWindow window)
		{
			Vector2i parentSize = getParentSize(window);
			if (parentSize == null)
				return;

			if (SizeCoordinates == cuiWindow.Coordinates.LocalRelative)
				Size = toPixels(RelativeSize, parentSize);
			else
				RelativeSize = toRelative(Size, parentSize);
		}

		/// <summary>
		/// Recalculates the position from its source representation (PositionCoordinates).
		/// </summary>
		public void calculatePositionFromWindow(cuiWindow window)
		{
			// screen position of the point the window's Pos is measured from
			Vector2i origin = window.ScreenPos - window.Pos;
			Vector2i parentSize = getParentSize(window);

			if (PositionCoordinates == cuiWindow.Coordinates.Screen)
				Pos = ScreenPos - origin;
			else if (PositionCoordinates == cuiWindow.Coordinates.LocalRelative && parentSize != null)
				Pos = toPixels(RelativePos, parentSize);

			if (PositionCoordinates != cuiWindow.Coordinates.Screen)
				ScreenPos = Pos + origin;
			if (PositionCoordinates != cuiWindow.Coordinates.LocalRelative && parentSize != null)
				RelativePos = toRelative(Pos, parentSize);
		}

		/// <summary>
		/// Gives the window this position and size, each through its source representation, and those coordinate modes.
		/// </summary>
		public void applyToWindow(cuiWindow window)
		{
			if (SizeCoordinates == cuiWindow.Coordinates.LocalRelative)
				window.RelativeSize = new Vector2f(RelativeSize);
			else
				window.Size = new Vector2i(Size);

			if (PositionCoordinates == cuiWindow.Coordinates.Screen)
				window.ScreenPos = new Vector2i(ScreenPos);
			else if (PositionCoordinates == cuiWindow.Coordinates.LocalRelative)
				window.RelativePos = new Vector2f(RelativePos);
			else
				window.Pos = new Vector2i(Pos);

			window.SizeCoordinates = SizeCoordinates;
			window.PositionCoordinates = PositionCoordinates;
		}

		// relative values are fractions of the parent's size; a window without parent is relative to the screen
		private static Vector2i getParentSize(cuiWindow window)
		{
			if (window.Parent != null)
				return window.Parent.Size;
			if (window.WindowManager != null && window.WindowManager.getViewport() != null)
				return window.WindowManager.getViewport().ScreenSize;
			return null;
		}

		private static Vector2i toPixels(Vector2f relative, Vector2i parentSize)
		{
			return new Vector2i((int)Math.Round(relative.x * parentSize.x), (int)Math.Round(relative.y * parentSize.y));
		}

		private static Vector2f toRelative(Vector2i pixels, Vector2i parentSize)
		{
			return new Vector2f(parentSize.x != 0 ? pixels.x / (float)parentSize.x : 0f, parentSize.y != 0 ? pixels.y / (float)parentSize.y : 0f);
		}
	}
}
