// A plain stand-in for Unity's Event: the GUI event that OnGUI sees (Event.current); mousePosition has its origin top-left.
namespace UnityEngine
{
	public sealed class Event
	{
		internal static Event s_Current;

		public Event()
		{
		}

		public Event(Event other)
		{
			type = other.type;
			mousePosition = other.mousePosition;
			button = other.button;
			keyCode = other.keyCode;
			character = other.character;
			shift = other.shift;
		}

		public static Event current
		{
			get { return s_Current; }
		}

		/// <summary>
		/// type, button, keyCode, character and shift have internal setters here; Unity's are
		/// public.
		/// </summary>
		public EventType type { get; internal set; }

		public Vector2 mousePosition { get; set; }

		public int button { get; internal set; }

		public KeyCode keyCode { get; internal set; }

		public char character { get; internal set; }

		public bool shift { get; internal set; }

		public bool isKey
		{
			get { return type == EventType.KeyDown || type == EventType.KeyUp; }
		}

		public bool isMouse
		{
			get { return type == EventType.MouseDown || type == EventType.MouseUp; }
		}
	}
}
