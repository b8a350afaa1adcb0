// A plain stand-in for Unity's TextAlignment enum (Unity's member names and values).
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}
