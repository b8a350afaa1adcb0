namespace CyleTia.Widgets
{
	/// <summary>
	/// The controller of a table widget. The widget applies its cells itself on start; the controller keeps the
	/// widget it was started with. It has no public state, so the widgets can keep it in a serialized field.
	/// </summary>
	public class TableController
	{
		Widget widget;

		public TableController()
		{
		}

		public void start(TableWidget widget)
		{
			this.widget = widget;
		}

		public void start(TableWidget_v2 widget)
		{
			this.widget = widget;
		}
	}
}
