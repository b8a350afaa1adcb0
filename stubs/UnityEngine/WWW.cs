// A plain stand-in for Unity's WWW: a real HTTP request (POST when postData is given) run on a background task; isDone turns true at the end.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The constructor starts Run on a pool task. Run stores the body and any error, then sets
	/// isDone, which gates every getter.
	/// </summary>
	public class WWW : IDisposable
	{
		internal static readonly HttpClient client = new HttpClient();

		private readonly string m_Url;
		private volatile bool m_IsDone;
		private byte[] m_Bytes = new byte[0];
		private string m_Error;

		public WWW(string url)
			: this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			m_Url = url;
			Task.Run(() => Run(postData));
		}

		private async Task Run(byte[] postData)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					int code = (int)response.StatusCode;
					if (code >= 400)
						m_Error = code + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			m_IsDone = true;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_IsDone; } }
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return m_IsDone ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

		/// <summary>
		/// Empty here, so the request keeps running; Unity's Dispose aborts it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
