// A plain stand-in for Unity 5's CharacterInfo (fields index, uv, vert, width, size, style, flipped; uv corner properties).
namespace UnityEngine
{
	/// <summary>
	/// Only the fields and the uv corners are kept here; Unity 5's metric properties, such as
	/// advance, minX and maxY, are absent.
	/// </summary>
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public FontStyle style;
		public bool flipped;

		public Vector2 uvBottomLeft
		{
			get { return uvBottomLeftUnFlipped; }
			set { uvBottomLeftUnFlipped = value; }
		}

		public Vector2 uvBottomRight
		{
			get { return flipped ? uvTopLeftUnFlipped : uvBottomRightUnFlipped; }
			set { if (flipped) uvTopLeftUnFlipped = value; else uvBottomRightUnFlipped = value; }
		}

		public Vector2 uvTopRight
		{
			get { return uvTopRightUnFlipped; }
			set { uvTopRightUnFlipped = value; }
		}

		public Vector2 uvTopLeft
		{
			get { return flipped ? uvBottomRightUnFlipped : uvTopLeftUnFlipped; }
			set { if (flipped) uvBottomRightUnFlipped = value; else uvTopLeftUnFlipped = value; }
		}

		private Vector2 uvBottomLeftUnFlipped
		{
			get { return new Vector2(uv.x, uv.y); }
			set
			{
				Vector2 tr = uvTopRightUnFlipped;
				uv.x = value.x;
				uv.y = value.y;
				uv.width = tr.x - uv.x;
				uv.height = tr.y - uv.y;
			}
		}

		private Vector2 uvBottomRightUnFlipped
		{
			get { return new Vector2(uv.x + uv.width, uv.y); }
			set
			{
				Vector2 tr = uvTopRightUnFlipped;
				uv.width = value.x - uv.x;
				uv.y = value.y;
				uv.height = tr.y - uv.y;
			}
		}

		private Vector2 uvTopRightUnFlipped
		{
			get { return new Vector2(uv.x + uv.width, uv.y + uv.height); }
			set
			{
				uv.width = value.x - uv.x;
				uv.height = value.y - uv.y;
			}
		}

		private Vector2 uvTopLeftUnFlipped
		{
			get { return new Vector2(uv.x, uv.y + uv.height); }
			set
			{
				Vector2 tr = uvTopRightUnFlipped;
				uv.x = value.x;
				uv.height = value.y - uv.y;
				uv.width = tr.x - uv.x;
			}
		}
	}
}
