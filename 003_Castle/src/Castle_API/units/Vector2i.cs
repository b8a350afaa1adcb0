/*
 * Operators always return new instances and never change their operands. Scaling or dividing by a
 * float goes through the float constructor, which truncates toward zero. Operators that mix in a
 * Vector2f return a Vector2f so fractions are kept. Equality is null-aware and exact.
 */
using System;
using System.Xml.Serialization;

namespace Castle.Units
{
	/// <summary>
	/// An integer 2D vector (pixels). A class: callers test it against null and write x, y in place.
	/// </summary>
	public class Vector2i
	{
		public int x;
		public int y;

		/// <summary>x and y read as a range (min, max).</summary>
		[XmlIgnore]
		public int min { get { return x; } set { x = value; } }
		[XmlIgnore]
		public int max { get { return y; } set { y = value; } }

		/// <summary>x and y read as a table cell (col, row).</summary>
		[XmlIgnore]
		public int col { get { return x; } set { x = value; } }
		/// <summary>
		/// The min/max and col/row aliases read and write x and y, so setting col also changes min;
		/// [XmlIgnore] keeps only x and y in the XML.
		/// </summary>
		[XmlIgnore]
		public int row { get { return y; } set { y = value; } }

		public Vector2i()
		{
		}

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Casting to int truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2.
		/// </summary>
		public Vector2i(float x, float y)
		{
			this.x = (int)x;
			this.y = (int)y;
		}

		public Vector2i(Vector2i copy)
		{
			this.x = copy.x;
			this.y = copy.y;
		}

		public Vector2i(Vector2f copy)
		{
			this.x = (int)copy.x;
			this.y = (int)copy.y;
		}

		/// <summary>
		/// The Euclidean distance is computed in float: from (0,0) to (3,4) it is 5.
		/// </summary>
		public static float Distance(Vector2i a, Vector2i b)
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static Vector2i operator +(Vector2i a, Vector2i b)
		{
			return new Vector2i(a.x + b.x, a.y + b.y);
		}

		public static Vector2i operator -(Vector2i a, Vector2i b)
		{
			return new Vector2i(a.x - b.x, a.y - b.y);
		}

		public static Vector2i operator -(Vector2i a)
		{
			return new Vector2i(-a.x, -a.y);
		}

		public static Vector2i operator *(Vector2i a, int b)
		{
			return new Vector2i(a.x * b, a.y * b);
		}

		public static Vector2i operator *(int b, Vector2i a)
		{
			return new Vector2i(a.x * b, a.y * b);
		}

		/// <summary>
		/// The scaled float result is truncated: (3,5)*0.5f gives (1.5,2.5), which becomes (1,2).
		/// </summary>
		public static Vector2i operator *(Vector2i a, float b)
		{
			return new Vector2i(a.x * b, a.y * b);
		}

		public static Vector2i operator *(float b, Vector2i a)
		{
			return new Vector2i(a.x * b, a.y * b);
		}

		/// <summary>
		/// Componentwise, and the result keeps fractions: (3,5)*(0.5,0.5) gives (1.5,2.5).
		/// </summary>
		public static Vector2f operator *(Vector2i a, Vector2f b)
		{
			return new Vector2f(a.x * b.x, a.y * b.y);
		}

		public static Vector2i operator /(Vector2i a, float b)
		{
			return new Vector2i(a.x / b, a.y / b);
		}

		/// <summary>
		/// Componentwise, turning pixels into fractions: (50,20)/(100,80) gives (0.5,0.25).
		/// </summary>
		public static Vector2f operator /(Vector2i a, Vector2f b)
		{
			return new Vector2f(a.x / b.x, a.y / b.y);
		}

		public static bool operator ==(Vector2i a, Vector2i b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector2i a, Vector2i b)
		{
			return !(a == b);
		}

		public static explicit operator Vector2f(Vector2i v)
		{
			return new Vector2f(v.x, v.y);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as Vector2i);
		}

		public override int GetHashCode()
		{
			// Equal vectors get equal hashes, which keeps Equals and == consistent for dictionary
			// keys.
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return x + "," + y;
		}
	}
}
