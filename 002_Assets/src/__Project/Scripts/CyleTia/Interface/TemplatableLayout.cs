using Castle.Layouts;
using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// A layout model that has default layout and text paths (templates) to fall back on.
	/// Serializable, so that its subclasses (pages, widgets) can stand in the XML with their xsi:type.
	/// </summary>
	public interface TemplatableLayout : LayoutModel, iSerializable
	{
		string DefaultLayout { get; set; }
		string DefaultMainText { get; set; }
		string DefaultEtcText { get; set; }
	}
}
