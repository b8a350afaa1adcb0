namespace Castle.Generics
{
	/// <summary>
	/// The path of an observable event (saved in the data) and, once resolved, the event it names.
	/// </summary>
	public class ObservableEventPathObject
	{
		private string observedEventPath = string.Empty;
		private ObservableEventBase observedEvent;

		public ObservableEventPathObject()
		{
		}

		public ObservableEventPathObject(string path)
		{
			observedEventPath = path;
		}

		public string ObservedEventPath
		{
			get { return observedEventPath; }
			set { observedEventPath = value; }
		}

		/// <summary>
		/// The event found by the last resolve (null before).
		/// </summary>
		public ObservableEventBase ObservedEvent
		{
			get { return observedEvent; }
		}

		public ObservableEventBase resolve(ObservableEventPathResolverDel resolver)
		{
			observedEvent = resolver(observedEventPath);
			return observedEvent;
		}

		public override string ToString()
		{
			return observedEventPath;
		}
	}
}
