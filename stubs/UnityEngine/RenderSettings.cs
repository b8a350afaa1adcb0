// A plain stand-in for Unity's RenderSettings: keeps the fog colour; nothing is drawn.
namespace UnityEngine
{
	public sealed class RenderSettings : Object
	{
		public static Color fogColor { get; set; }
	}
}
