namespace Castle.Generics
{
	/// <summary>
	/// An event carrying its sender and a result. Handlers are added and removed with += and -=.
	/// </summary>
	public class ObservableEvent<T1, T2> : ObservableEventBase
	{
		private SenderDelegateResult<T1, T2> handlers;

		public void fire(T1 sender, T2 result)
		{
			SenderDelegateResult<T1, T2> h = handlers;
			if (h != null)
				h(sender, result);
			fireBase();
		}

		public static ObservableEvent<T1, T2> operator +(ObservableEvent<T1, T2> e, SenderDelegateResult<T1, T2> handler)
		{
			if (e == null)
				e = new ObservableEvent<T1, T2>();
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T1, T2> operator -(ObservableEvent<T1, T2> e, SenderDelegateResult<T1, T2> handler)
		{
			if (e != null)
				e.handlers -= handler;
			return e;
		}
	}
}
