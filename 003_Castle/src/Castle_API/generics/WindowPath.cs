namespace Castle.Generics
{
	/// <summary>
	/// The path of a window (saved in the data as a string) and, once resolved, the window it names.
	/// Converts to and from string; two paths are equal when their strings are.
	/// </summary>
	public class WindowPath
	{
		public string str = string.Empty;

		private cuiWindow window;

		public WindowPath()
		{
		}

		public WindowPath(string path)
		{
			str = path;
		}

		/// <summary>
		/// The window found by the last resolve (null before).
		/// </summary>
		public cuiWindow Window
		{
			get { return window; }
		}

		public bool IsResolved
		{
			get { return window != null; }
		}

		public cuiWindow resolve(WindowPathResolverDel resolver)
		{
			window = resolver(this);
			return window;
		}

		public T getWindow<T>() where T : class
		{
			return window as T;
		}

		public static implicit operator WindowPath(string path)
		{
			return new WindowPath(path);
		}

		public static implicit operator string(WindowPath path)
		{
			return path == null ? null : path.str;
		}

		public static bool operator ==(WindowPath a, WindowPath b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.str == b.str;
		}

		public static bool operator !=(WindowPath a, WindowPath b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as WindowPath);
		}

		public override int GetHashCode()
		{
			return str == null ? 0 : str.GetHashCode();
		}

		public override string ToString()
		{
			return str;
		}
	}
}
