using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleTia
{
	/// <summary>
	/// One draggable of a drag-and-drop widget, by window names: the window dragged, the windows it may drop on
	/// (none: any snap destination), the ones that count as correct, where it was dropped and whether it is locked.
	/// </summary>
	[XmlType("CyleTia.DragNDropData")]
	public class DragNDropData
	{
		public string DragWindowName = string.Empty;

		public List<string> dropWindowNames = new List<string>();

		public List<string> correctDropNames = new List<string>();

		// name of the window the draggable sits on (null: not dropped)
		public string droppedPosition = null;

		public bool locked = false;

		public DragNDropData()
		{
		}
	}
}
