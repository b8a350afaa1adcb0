// A plain stand-in for Unity's TextEditor: the text cursor state that GUIUtility.GetStateObject hands out (no text field moves it here).
namespace UnityEngine
{
	public class TextEditor
	{
		public Vector2 graphicalCursorPos;
	}
}
