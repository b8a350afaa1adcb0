// A plain stand-in for Unity's FontStyle enum (Unity's member names and values).
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}
}
