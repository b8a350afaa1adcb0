using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// A widget on a unit (page). Widgets stand in the page XML with their xsi:type, so every widget is
	/// serializable: Castle's serializers take each iSerializable class as an extra type.
	/// </summary>
	public interface IWidget : iSerializable
	{
	}
}
