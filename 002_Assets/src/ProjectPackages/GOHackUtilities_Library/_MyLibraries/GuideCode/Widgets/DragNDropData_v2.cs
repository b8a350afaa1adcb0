using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Generics;

namespace CyleTia
{
	/// <summary>
	/// One draggable of a drag-and-drop widget (v2), by window paths: the window dragged, the windows it may drop on,
	/// the ones that count as correct, the name of the window it was dropped on and whether it is locked.
	/// </summary>
	[XmlType("CyleTia.DragNDropData_v2")]
	public class DragNDropData_v2
	{
		public WindowPath DragWindowPath = new WindowPath();

		public List<WindowPath> dropWindowPaths = new List<WindowPath>();

		public List<WindowPath> correctDropPaths = new List<WindowPath>();

		// name of the window the draggable sits on (null: not dropped)
		public string droppedPosition = null;

		public bool locked = false;

		public DragNDropData_v2()
		{
		}
	}
}
