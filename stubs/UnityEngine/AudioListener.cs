// A plain stand-in for Unity's AudioListener: marks where sound is heard; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
