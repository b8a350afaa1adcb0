// A plain stand-in for Unity 5's UnityEngine.Experimental.Networking.UnityWebRequest: a real HTTP request run on a background task by Send().
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Experimental.Networking
{
	public class UnityWebRequest : IDisposable
	{
		private string m_Url;
		private string m_Method;
		private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private AsyncOperation m_Operation;
		private bool m_IsError;
		private string m_Error;
		private long m_ResponseCode;

		public UnityWebRequest(string url, string method)
		{
			m_Url = url;
			m_Method = method;
		}

		public string url { get { return m_Url; } }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }
		public bool isError { get { return m_IsError; } }
		public string error { get { return m_Error; } }
		public long responseCode { get { return m_ResponseCode; } }

		public void SetRequestHeader(string name, string value)
		{
			m_Headers[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string value;
			return m_Headers.TryGetValue(name, out value) ? value : null;
		}

		public AsyncOperation Send()
		{
			// A second Send just starts a new request with a new operation; Unity throws
			// InvalidOperationException when a request is sent twice.
			m_Operation = new AsyncOperation();
			AsyncOperation operation = m_Operation;
			Task.Run(() => Run(operation));
			return operation;
		}

		private async Task Run(AsyncOperation operation)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(m_Method), m_Url);
				if (uploadHandler != null && uploadHandler.data != null)
				{
					request.Content = new ByteArrayContent(uploadHandler.data);
					request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
				}
				foreach (KeyValuePair<string, string> header in m_Headers)
				{
					if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null)
							request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
					}
					else
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using (HttpResponseMessage response = await WWW.client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_ResponseCode = (long)response.StatusCode;
					if (downloadHandler != null)
						downloadHandler.ReceiveData(body);
				}
			}
			catch (Exception e)
			{
				m_IsError = true;
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			operation.SetDone();
		}

		/// <summary>
		/// Does nothing here; in Unity it frees the request's native resources, and the request
		/// can't be used afterwards.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
