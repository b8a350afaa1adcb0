// A plain stand-in for Unity 5's UnityEngine.Experimental.Networking.DownloadHandler: keeps the response body.
using System.Text;

namespace UnityEngine.Experimental.Networking
{
	public class DownloadHandler
	{
		private volatile byte[] m_Data;

		public byte[] data { get { return m_Data; } }
		public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }

		internal void ReceiveData(byte[] body)
		{
			m_Data = body;
		}
	}
}
