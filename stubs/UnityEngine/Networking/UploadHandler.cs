// A plain stand-in for Unity 5's UnityEngine.Experimental.Networking.UploadHandler: the bytes a request sends.
namespace UnityEngine.Experimental.Networking
{
	public class UploadHandler
	{
		internal byte[] m_Data;
		internal string m_ContentType = "application/octet-stream";

		public byte[] data { get { return m_Data; } }
		public string contentType { get { return m_ContentType; } }
	}
}
