/*
 * Sends cmPacket objects as JSON POST bodies with UnityWebRequest, driven by coroutines from
 * CoroutineManager. The constructor starts a polling loop that, every sleepTimeMS, dequeues one
 * packet queued by sendPacket when the previously dequeued packet is not still SENDING;
 * sendPacketNow skips the queue. Each send marks the packet SENDING, waits for the request, then
 * ParseUnityWebResponse sets SUCCESS or FAILED, copies reply text and code, and schedules the
 * packet's OnReply event and the request's disposal on the window manager's next update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;

using Castle.Utilities;

using UnityEngine.Experimental.Networking;

namespace Castle
{
	public class cmHTTPPostJSONRequest_UnityWebRequest : cmHTTPRequest
	{
		/// <summary>
		/// With the default 3000 ms, at most one queued packet is started every three seconds.
		/// </summary>
		private int sleepTimeMS = 3000;
		private Queue<cmPacket> queue = new Queue<cmPacket> ();
		/// <summary>
		/// Only the last packet taken from the queue is tracked; packets sent through sendPacketNow
		/// are not, so they can run alongside a queued send.
		/// </summary>
		private cmPacket DequeuedPacket;
        private string ProxyServer;

		public cmHTTPPostJSONRequest_UnityWebRequest(int sleepTimeMS = 3000, string proxyServer = "") {
			this.sleepTimeMS = sleepTimeMS;
			CoroutineManager.get ().startCoroutine (loop);

            ProxyServer = proxyServer;

            // ServicePointManager is process-wide, so this callback applies to every System.Net
            // connection; it accepts a certificate only when SslPolicyErrors is None.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptAllCertifications);
        }

		public void sendPacket (cmPacket packet)
		{
			queue.Enqueue (packet);
		}


		public void sendPacketNow (ref cmPacket packet)
		{
			if (Debug.isDebugBuild) Debug.Log ("sendPacketNow");
			CoroutineManager.get ().startCoroutine (SendPacketNowCoroutine, packet);
		}

		/// <summary>
		/// Each pass handles at most one packet, then starts a new coroutine of itself after the
		/// wait instead of looping in place.
		/// </summary>
		private IEnumerator loop (CoroutineAgentInterface sender, object param = null) {
			if (queue.Count > 0) {
				if (DequeuedPacket == null || DequeuedPacket.Status != cmPacket.STATUS.SENDING) {
					DequeuedPacket = queue.Dequeue ();
					CoroutineManager.get ().startCoroutine (SendPacketNowCoroutine, DequeuedPacket);
				}
			}

			// Converts milliseconds to seconds, e.g. 3000 becomes 3 seconds.
			yield return new WaitForSeconds (sleepTimeMS / 1000f);
			CoroutineManager.get ().startCoroutine (loop);
		}

		//New POST Function
		private IEnumerator SendPacketNowCoroutine (CoroutineAgentInterface sender, object param)
		{
			if (Debug.isDebugBuild) Debug.Log ("SendPacketNowCoroutine started");
			cmPacket packet = (cmPacket)param;
			UnityWebRequest request = CreateUnityWebRequest (packet.getCompleteURL(), packet.SendMessage);

			if (Debug.isDebugBuild) Debug.Log ("url: "+request.url);

			// Set before the wait so that loop sees SENDING and holds back the next packet; the
			// Status setter also stamps the send time.
			packet.Status = cmPacket.STATUS.SENDING;

			yield return request.Send ();	// this wait for finish

			if (Debug.isDebugBuild) Debug.Log ("SendPacketNowCoroutine yield finished");

			ParseUnityWebResponse (request, packet);

			if (Debug.isDebugBuild) Debug.Log ("SendPacketNowCoroutine finished");
		}

		private UnityWebRequest CreateUnityWebRequest(string url, string param)
		{
			UnityWebRequest postRequest = new UnityWebRequest(url, "POST");
			// The body is the packet's SendMessage encoded as UTF-8.
			byte[] jsonToSend = GetBytes(param);
			postRequest.uploadHandler = new UploadHandlerRaw(jsonToSend);
			postRequest.SetRequestHeader("Content-Type", "application/json");
			DownloadHandlerBuffer dH = new DownloadHandlerBuffer();
			postRequest.downloadHandler = dH;

			if (Debug.isDebugBuild) Debug.Log (postRequest.GetRequestHeader ("Content-Type"));

			return postRequest;
		}


		private void ParseUnityWebResponse (UnityWebRequest www,  cmPacket packet)
		{
			if (Debug.isDebugBuild) Debug.Log ("ParseUnityWebResponse start");
			string text = "failed";

			//Response Message
			if (www.isError)
			{
				// A transport-level error with no usable HTTP reply, unlike the 4xx and 5xx
				// branches below.
				Debug.Log ("serious error");
				packet.Status = cmPacket.STATUS.FAILED;
				Debug.LogError (www.error);
			}
			else if (www.responseCode >= 400 && www.responseCode < 500)
			{
				// client error
				packet.Status = cmPacket.STATUS.FAILED;
			}
			else if (www.responseCode >= 500 && www.responseCode < 600)
			{
				// server error
				packet.Status = cmPacket.STATUS.FAILED;
			}
			else
			{
				// Any response code outside 400 to 599, such as 200 or 204, counts as success.
				packet.Status = cmPacket.STATUS.SUCCESS;
			}

			// Replaces the placeholder text even on failure, so the reply body is copied whatever
			// the outcome.
			text = www.downloadHandler.text;

			packet.ReplyMessage = text;
			if (Debug.isDebugBuild) Debug.Log ("webRequest.responseStr: " + packet.ReplyMessage);

			packet.ReplyStatusCode = www.responseCode.ToString ();
			// ReplyStatus holds the same numeric code as ReplyStatusCode, e.g. "404".
			packet.ReplyStatus = packet.ReplyStatusCode;
			if (Debug.isDebugBuild) Debug.Log ("webRequest.Code: " + packet.ReplyStatusCode);

			// put any post processing calls here
			cuiWindowManager_Unity.get ().OnUpdateOnce += new Defines.OnWindowUpdate (packet.sendOnReplyEvent);
			// Both handlers are attached to the window manager's OnUpdateOnce event rather than
			// called here, and the request is only disposed after its reply has been copied into
			// the packet above.
			cuiWindowManager_Unity.get ().OnUpdateOnce += new Defines.OnWindowUpdate (www.Dispose);
		}


		protected static byte[] GetBytes(string str)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
			return bytes;
		}

		public static bool AcceptAllCertifications(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// Returns true only when the certificate has no policy errors.
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}

		public void close ()
		{
		}
	}
}
