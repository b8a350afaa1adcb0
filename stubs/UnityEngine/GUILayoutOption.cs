// A plain stand-in for Unity's GUILayoutOption: the parameter type of GUILayout.Button (no code makes one).
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}
}
