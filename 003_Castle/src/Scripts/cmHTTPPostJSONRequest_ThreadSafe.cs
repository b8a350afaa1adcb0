/*
 * Posts JSON packets to HTTP URLs and records each reply on its packet. Packets queued with
 * sendPacket are drained one at a time by a background thread, which sleeps sleepTimeMS whenever
 * the queue is empty. sendPacketNow instead sends on the caller's thread. Both paths go through
 * trySend, which calls sendURL, stores the reply text, status and code or the exception on the
 * packet, and then attaches the packet's reply handler to the window manager's OnUpdateOnce event.
 */
using System.Net;
using System.IO;
using System.Threading;
using UnityEngine;
using System;
using System.Net.Security;
using cuiEngine;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Castle;

namespace Castle
{
 	public class cmHTTPPostJSONRequest_ThreadSafe : cmHTTPRequest
	{
		protected Thread thread;
        private string ProxyServer;
		/// <summary>
		/// Created on the first send and reused afterwards, so cookies set by one reply go out with
		/// later requests.
		/// </summary>
		private CookieContainer cookieJar;
        private cmPacketQueue_ThreadSafe queue = new cmPacketQueue_ThreadSafe(); //the individual packet list
		private int sleepTimeMS = 3000; //idle wait between queue checks
		/// <summary>
		/// volatile so the worker thread sees the write made by close().
		/// </summary>
		private volatile bool running = true; // close() ends the loop (.NET 10 has no Thread.Abort)

	public cmHTTPPostJSONRequest_ThreadSafe(int sleepTimeMS=3000,  string proxyServer = "")
	{
		this.sleepTimeMS = sleepTimeMS;
		thread = new Thread(this.loop);
		thread.Name = "cmHTTPPostJSONRequest_ThreadSafe";
		thread.IsBackground = true; // on .NET 10 a foreground thread that never ends keeps the program from ending
		thread.Start();
        ProxyServer = proxyServer;

        // This is set on the static ServicePointManager, so it affects every request in the
        // process, not only this instance's.
        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptAllCertifications);
    }


	public void sendPacket(cmPacket packet)
	{
			queue.enqueue(packet);
		
	}

	/// <summary>
	/// Blocks the caller until the request completes or fails.
	/// </summary>
	public void sendPacketNow(ref cmPacket packet)
	{
		trySend(ref packet);
	}

	private void loop(object param)
	{
		try { // as in Unity, an exception ends this thread and is logged; on .NET 10 it would end the program
		while(running)
		{
			if (queue.Count > 0)
			{
                // One packet per pass; the loop returns straight to the check, so a backlog drains
                // without sleeping between packets.
                cmPacket tempPacket = queue.dequeue();
                trySend(ref tempPacket);
			}
			else
			{
				Thread.Sleep(sleepTimeMS);
			}
		}
		} catch (Exception e) { Debug.LogException(e); }
	}


    private void trySend(ref cmPacket packet)
    {
        string value = string.Empty;
        string status = string.Empty;
        // Stays empty on every failure path, since only a completed sendURL sets it.
        string statusCode = string.Empty;

        
        try
        {
            packet.Status = cmPacket.STATUS.SENDING;

            sendURL(packet.getCompleteURL(), packet.SendMessage, out value,out status,out statusCode);
            packet.Status = cmPacket.STATUS.SUCCESS;


        }
        catch (WebException e)
        {
            Debug.LogError(" cmHTTPPostJSONRequest_ThreadSafe WebException ["
                         + e + "]  status: " + status + " e.status: " + e.Status
                         + " \nResponse: " + value);
            packet.Status = cmPacket.STATUS.FAILED;
            packet.ReplyException = e;
            // Replaces the status with the WebExceptionStatus name, such as "ProtocolError" when
            // the server answered with an error code.
            status = e.Status.ToString();
            value = "failed";
        }
        catch (System.Net.ProtocolViolationException e)
        {
            Debug.LogError(GetType() + "cmHTTPPostJSONRequest_ThreadSafe ProtocolViolationException ["
                         + e + "] \n "+e.Message+"\nProxy:"+ProxyServer);
            packet.Status = cmPacket.STATUS.FAILED;
            packet.ReplyException = e;
            status = "failed";
            value = "failed";
          
        }
        catch (System.Exception e)
        {
            Debug.LogError(GetType() + "  ["
                         + e + "] \n " + e.Message+"\nProxy:"+ProxyServer);
            packet.Status = cmPacket.STATUS.FAILED;
            packet.ReplyException = e;
            status = "failed";
            value = "failed";
        }

        // The reply fields are set before the handler is attached, so the handler sees their final
        // values.
        packet.ReplyMessage = value;
        packet.ReplyStatus = status;
        packet.ReplyStatusCode = statusCode;

        // The reply callback is not invoked here; it runs when OnUpdateOnce next fires.
        cuiWindowManager_Unity.get().OnUpdateOnce += packet.sendOnReplyEvent;


           
    }

    public void sendURL(string url, string param, out string responseStr, out string status, out string statusCode)
    {
        if (cookieJar == null)
        {
            cookieJar = new CookieContainer();
        }
        responseStr = string.Empty;
        status = "Error";

        HttpWebRequest request = null;
      
        request = (HttpWebRequest)WebRequest.Create(url);
        request.Credentials = CredentialCache.DefaultCredentials;
        request.CookieContainer = cookieJar;
        request.Method = "POST";
        // The cast yields null when the current proxy is not a WebProxy, and ?? then keeps the
        // original proxy unless a proxy server is configured.
        request.Proxy = voidTestProxy(request.Proxy as WebProxy) ?? request.Proxy; // .NET 10's default proxy is no WebProxy: keep it

        byte[] postBytes = GetBytes(param);
        request.ContentType = "application/json";
        request.Accept = "application/json";

        // ContentLength must be set before GetRequestStream is called.
        request.ContentLength = postBytes.Length;


        Stream postStream = request.GetRequestStream();
        postStream.Write(postBytes, 0, postBytes.Length);
        postStream.Close();


        WebResponse webResponse = null;
        webResponse = request.GetResponse();
        // status receives the reason phrase, such as "OK", and statusCode receives the
        // HttpStatusCode name, also "OK" for 200.
        status = ((HttpWebResponse)webResponse).StatusDescription;
        statusCode = ((HttpWebResponse)webResponse).StatusCode.ToString();

        Stream responseStream = webResponse.GetResponseStream();
        StreamReader responseReader = new StreamReader(responseStream);

        responseStr = responseReader.ReadToEnd();
        responseReader.Close();
        responseStream.Close();
        webResponse.Close();
    }

    private WebProxy voidTestProxy(WebProxy defaultProxy)
    {
        WebProxy ret = defaultProxy;
        // An empty value or "none" means no explicit proxy.
        if (ProxyServer!=string.Empty && ProxyServer!="none")
        {
            ret = new WebProxy(ProxyServer, false);
            ret.UseDefaultCredentials = false;
            ret.Credentials = CredentialCache.DefaultCredentials;
        }
        return ret;
    }

    protected static byte[] GetBytes(string str)
    {
        // Passing false leaves out the byte-order mark, so the body starts directly with the JSON.
        UTF8Encoding encoding = new UTF8Encoding(false);
        byte[] bytes = encoding.GetBytes(str);
       
        return bytes;
    }

    public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // A certificate is accepted only when validation reported no SSL policy errors.
        return sslPolicyErrors == SslPolicyErrors.None;
    }


    public void close()
    {
        // The loop ends after its current pass; a send in progress or a sleep already started runs
        // to completion first.
        running = false;
	}
}
}
