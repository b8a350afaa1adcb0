namespace Castle.Units
{
	/// <summary>
	/// An integer rectangle: top-left corner (x, y) and its width and height.
	/// </summary>
	public class Regioni
	{
		public int x;
		public int y;
		public int width;
		public int height;

		// XmlSerializer makes windows that hold a region (cuiViewport)
		public Regioni()
		{
		}

		public Regioni(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2i Position
		{
			get { return new Vector2i(x, y); }
		}

		public Vector2i Size
		{
			get { return new Vector2i(width, height); }
		}

		public bool contains(Vector2f p)
		{
			return x <= p.x && p.x < x + width && y <= p.y && p.y < y + height;
		}
	}
}
