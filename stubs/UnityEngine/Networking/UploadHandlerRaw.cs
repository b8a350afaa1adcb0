// A plain stand-in for Unity 5's UnityEngine.Experimental.Networking.UploadHandlerRaw: sends the given bytes as they are.
namespace UnityEngine.Experimental.Networking
{
	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data;
		}
	}
}
