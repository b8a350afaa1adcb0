// A plain stand-in for Unity's GUISettings: the text cursor colour of the skin.
namespace UnityEngine
{
	public sealed class GUISettings
	{
		public GUISettings()
		{
			cursorColor = Color.white;
		}

		public Color cursorColor { get; set; }
	}
}
