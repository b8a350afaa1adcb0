// A plain stand-in for Unity's CameraClearFlags enum (Unity's member names and values).
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}
}
