/*
 * Arithmetic operators always build a new Vector2f and leave both operands unchanged. Equality
 * compares the two components exactly and treats two nulls as equal. Converting to Vector2i
 * truncates through Vector2i's float constructor.
 */
using System;
using System.Xml.Serialization;

namespace Castle.Units
{
	/// <summary>
	/// A float 2D vector (relative sizes and positions). A class: callers test it against null and write x, y in place.
	/// </summary>
	public class Vector2f
	{
		public float x;
		public float y;

		/// <summary>x and y read as a range (min, max).</summary>
		[XmlIgnore]
		public float min { get { return x; } set { x = value; } }
		/// <summary>
		/// Both aliases share storage with x and y; [XmlIgnore] keeps them from being written to
		/// XML a second time.
		/// </summary>
		[XmlIgnore]
		public float max { get { return y; } set { y = value; } }

		/// <summary>
		/// Each read builds a fresh instance, so a caller that writes x or y in place cannot change
		/// later zeros.
		/// </summary>
		public static Vector2f zero { get { return new Vector2f(0f, 0f); } }

		public Vector2f()
		{
		}

		public Vector2f(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Doubles are narrowed to float and can lose precision.
		/// </summary>
		public Vector2f(double x, double y)
		{
			this.x = (float)x;
			this.y = (float)y;
		}

		public Vector2f(Vector2i copy)
		{
			this.x = copy.x;
			this.y = copy.y;
		}

		public Vector2f(Vector2f copy)
		{
			this.x = copy.x;
			this.y = copy.y;
		}

		public static Vector2f operator +(Vector2f a, Vector2f b)
		{
			return new Vector2f(a.x + b.x, a.y + b.y);
		}

		public static Vector2f operator -(Vector2f a, Vector2f b)
		{
			return new Vector2f(a.x - b.x, a.y - b.y);
		}

		/// <summary>
		/// Componentwise, not a dot product: (2,3)*(4,5) gives (8,15).
		/// </summary>
		public static Vector2f operator *(Vector2f a, Vector2f b)
		{
			return new Vector2f(a.x * b.x, a.y * b.y);
		}

		public static Vector2f operator *(Vector2f a, float b)
		{
			return new Vector2f(a.x * b, a.y * b);
		}

		public static Vector2f operator *(float b, Vector2f a)
		{
			return new Vector2f(a.x * b, a.y * b);
		}

		public static Vector2f operator /(Vector2f a, float b)
		{
			return new Vector2f(a.x / b, a.y / b);
		}

		public static bool operator ==(Vector2f a, Vector2f b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			// There is no tolerance, so values that differ only by rounding compare unequal.
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector2f a, Vector2f b)
		{
			return !(a == b);
		}

		public static explicit operator Vector2i(Vector2f v)
		{
			// Truncates toward zero: (1.9, -1.9) becomes (1, -1).
			return new Vector2i(v.x, v.y);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as Vector2f);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() * 397 ^ y.GetHashCode();
		}

		public override string ToString()
		{
			return x + "," + y;
		}
	}
}
