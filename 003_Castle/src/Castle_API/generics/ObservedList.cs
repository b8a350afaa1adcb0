using System;
using System.Collections.Generic;

namespace Castle.Generics
{
	/// <summary>
	/// A list that tells its listeners when an item is added or removed (Added, Removed) and when the item at an index is replaced (Changed).
	/// </summary>
	public class ObservedList<T> : List<T>
	{
		public event Action<T> Added;
		public event Action<T> Removed;
		public event Action<int> Changed;

		/// <summary>
		/// These members hide the List&lt;T&gt; ones with "new". Calls made through a
		/// List&lt;T&gt;, IList&lt;T&gt; or ICollection&lt;T&gt; reference reach the base methods
		/// and raise no event.
		/// </summary>
		public new T this[int index]
		{
			get { return base[index]; }
			set
			{
				base[index] = value;
				if (Changed != null)
					Changed(index);
			}
		}

		public new void Add(T item)
		{
			base.Add(item);
			if (Added != null)
				Added(item);
		}

		public new void AddRange(IEnumerable<T> items)
		{
			// Goes through Add so that Added fires once for each item.
			foreach (T item in items)
				Add(item);
		}

		public new void Clear()
		{
			// The items are copied first so that Removed can fire for each old item after the list
			// is already empty.
			List<T> items = new List<T>(this);
			base.Clear();
			if (Removed != null)
				foreach (T item in items)
					Removed(item);
		}

		public new bool Remove(T item)
		{
			bool removed = base.Remove(item);
			if (removed && Removed != null)
				Removed(item);
			return removed;
		}

		public new void RemoveAt(int index)
		{
			T item = base[index];
			base.RemoveAt(index);
			if (Removed != null)
				Removed(item);
		}

		public new void Insert(int index, T item)
		{
			base.Insert(index, item);
			if (Added != null)
				Added(item);
		}
	}
}
