// A plain stand-in for Unity's TextClipping enum (Unity's member names and values).
namespace UnityEngine
{
	public enum TextClipping
	{
		Overflow = 0,
		Clip = 1
	}
}
