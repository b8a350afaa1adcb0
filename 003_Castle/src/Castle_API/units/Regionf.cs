namespace Castle.Units
{
	/// <summary>
	/// A float rectangle: top-left corner (x, y) and its width and height.
	/// </summary>
	public class Regionf
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Regionf(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool contains(Vector2f p)
		{
			return x <= p.x && p.x < x + width && y <= p.y && p.y < y + height;
		}
	}
}
