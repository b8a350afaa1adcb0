namespace Castle.Generics
{
	/// <summary>
	/// An event without arguments. Handlers are added and removed with += and -=.
	/// </summary>
	public class ObservableEvent : ObservableEventBase
	{
		private Delegate handlers;

		public void fire()
		{
			Delegate h = handlers;
			if (h != null)
				h();
			fireBase();
		}

		public static ObservableEvent operator +(ObservableEvent e, Delegate handler)
		{
			if (e == null)
				e = new ObservableEvent();
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent operator -(ObservableEvent e, Delegate handler)
		{
			if (e != null)
				e.handlers -= handler;
			return e;
		}
	}
}
