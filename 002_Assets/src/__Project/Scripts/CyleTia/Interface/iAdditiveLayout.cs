using Castle.Layouts;

namespace CyleTia
{
	/// <summary>
	/// A widget that generates a layout of its own and adds its windows (views) to the page it sits on.
	/// </summary>
	public interface iAdditiveLayout : GeneratedLayout, WidgetWithViews, LayoutModel
	{
	}
}
