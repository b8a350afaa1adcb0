// A plain stand-in for Unity's LightType enum (Unity's member names and values).
namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}
}
