// A plain stand-in for Unity 5's UnityEngine.Experimental.Networking.DownloadHandlerBuffer: keeps the response body in memory.
namespace UnityEngine.Experimental.Networking
{
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
