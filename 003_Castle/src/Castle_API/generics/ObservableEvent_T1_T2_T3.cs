namespace Castle.Generics
{
	/// <summary>
	/// An event carrying its sender and two results. Handlers are added and removed with += and -=.
	/// </summary>
	public class ObservableEvent<T1, T2, T3> : ObservableEventBase
	{
		private SenderDelegateResultResult<T1, T2, T3> handlers;

		public void fire(T1 sender, T2 result1, T3 result2)
		{
			SenderDelegateResultResult<T1, T2, T3> h = handlers;
			if (h != null)
				h(sender, result1, result2);
			fireBase();
		}

		public static ObservableEvent<T1, T2, T3> operator +(ObservableEvent<T1, T2, T3> e, SenderDelegateResultResult<T1, T2, T3> handler)
		{
			if (e == null)
				e = new ObservableEvent<T1, T2, T3>();
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T1, T2, T3> operator -(ObservableEvent<T1, T2, T3> e, SenderDelegateResultResult<T1, T2, T3> handler)
		{
			if (e != null)
				e.handlers -= handler;
			return e;
		}
	}
}
