using System;

namespace Castle.Units
{
	/// <summary>
	/// An integer rectangle given by its upper-left and lower-right corners (screen space).
	/// </summary>
	public class BoundingRegioni
	{
		public Vector2i upperLeft;
		public Vector2i lowerRight;

		public BoundingRegioni(Vector2i upperLeft, Vector2i lowerRight)
		{
			this.upperLeft = new Vector2i(upperLeft);
			this.lowerRight = new Vector2i(lowerRight);
		}

		/// <summary>
		/// The overlap of this region and another one (empty when they do not overlap: lowerRight then equals upperLeft).
		/// </summary>
		public BoundingRegioni intersect(BoundingRegioni other)
		{
			Vector2i ul = new Vector2i(Math.Max(upperLeft.x, other.upperLeft.x), Math.Max(upperLeft.y, other.upperLeft.y));
			Vector2i lr = new Vector2i(Math.Min(lowerRight.x, other.lowerRight.x), Math.Min(lowerRight.y, other.lowerRight.y));
			return new BoundingRegioni(ul, new Vector2i(Math.Max(ul.x, lr.x), Math.Max(ul.y, lr.y)));
		}
	}
}
