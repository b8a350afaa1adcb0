// A plain stand-in for Unity's TextMesh: keeps its text and style; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
	}
}
