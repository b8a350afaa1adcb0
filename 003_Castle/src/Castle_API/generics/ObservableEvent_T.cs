namespace Castle.Generics
{
	/// <summary>
	/// An event carrying its sender. Handlers are added and removed with += and -=.
	/// </summary>
	public class ObservableEvent<T> : ObservableEventBase
	{
		private SenderDelegate<T> handlers;

		public void fire(T sender)
		{
			SenderDelegate<T> h = handlers;
			if (h != null)
				h(sender);
			fireBase();
		}

		public void Clear()
		{
			handlers = null;
		}

		public static ObservableEvent<T> operator +(ObservableEvent<T> e, SenderDelegate<T> handler)
		{
			if (e == null)
				e = new ObservableEvent<T>();
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T> operator -(ObservableEvent<T> e, SenderDelegate<T> handler)
		{
			if (e != null)
				e.handlers -= handler;
			return e;
		}
	}
}
