// A plain stand-in for Unity's WaitForEndOfFrame: the coroutine runner resumes it after OnGUI.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}
}
