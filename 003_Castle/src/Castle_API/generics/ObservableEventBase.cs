namespace Castle.Generics
{
	/// <summary>
	/// The base of the observable events: whatever the event carries, onFire tells its listeners that it fired.
	/// Listeners that only know an event by its path (ObservableEventPathObject) subscribe here.
	/// </summary>
	public class ObservableEventBase
	{
		public event SenderDelegate<ObservableEventBase> onFire;

		protected void fireBase()
		{
			SenderDelegate<ObservableEventBase> handlers = onFire;
			if (handlers != null)
				handlers(this);
		}
	}
}
