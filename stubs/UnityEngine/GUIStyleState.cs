// A plain stand-in for Unity's GUIStyleState: the text colour of one state of a GUIStyle.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }

		public GUIStyleState()
		{
			textColor = Color.black;
		}
	}
}
