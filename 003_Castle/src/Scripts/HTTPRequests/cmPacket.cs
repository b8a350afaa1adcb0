/*
 * Describes one HTTP request and its reply: target address, query parameters, body, reply text and
 * codes, status, and send and reply times. Setting Status stamps the times, with SENDING setting
 * the send time and SUCCESS or FAILED setting the reply time. sendOnReplyEvent raises OnReply for
 * subscribers once a sender has filled in the reply fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Castle
{
	public class cmPacket
	{
		public string TargetAddress;
		public Dictionary<string, string> GetParameters;
		public string SendMessage;

		private DateTime timeSent;
		private DateTime timeReplied;
		public string ReplyMessage = string.Empty;
		public string ReplyStatus = string.Empty;
		public string ReplyStatusCode = string.Empty;
		public Exception ReplyException;

		public delegate void ReplyDelegate (cmPacket packet);
		public enum STATUS
		{
			UNSENT,

			/// <summary>
			/// Added specifically to stop UnityWebRequest from double sending a http packet.
			/// </summary>
			SENDING,

			SUCCESS,
			FAILED
		};
		/// <summary>
		/// Starts as UNSENT, the first enum member.
		/// </summary>
		protected STATUS status;

		public cmPacket ()
		{
			TargetAddress = string.Empty;
			GetParameters = new Dictionary<string, string> ();
			SendMessage = string.Empty;
			ReplyMessage = string.Empty;
			ReplyStatus = string.Empty;
			ReplyStatusCode = string.Empty;
		}

		/// <summary>
		/// A null dictionary is replaced with an empty one so getCompleteURL can read its Count; a
		/// given dictionary is kept by reference, not copied.
		/// </summary>
		public cmPacket (string targetAddress, Dictionary<string, string> getParameters = null, string message = "")
		{
			TargetAddress = targetAddress;
			if (getParameters != null) {
				GetParameters = getParameters;
			} else {
				GetParameters = new Dictionary<string, string> ();
			}
			SendMessage = message;
		}

		/// <summary>
		/// Copies request fields only; the dictionary is duplicated so edits do not reach the
		/// original, while reply fields, times, status and OnReply subscribers start fresh.
		/// </summary>
		public cmPacket (cmPacket copy)
		{
			TargetAddress = copy.TargetAddress;
			if (copy.GetParameters != null) {
				GetParameters = ( new Dictionary<string, string>((IDictionary<string, string>)copy.GetParameters ) );
			} else {
				GetParameters = new Dictionary<string, string> ();
			}
			SendMessage = copy.SendMessage;
		}

		public event ReplyDelegate OnReply;
		public void sendOnReplyEvent() {
			if (OnReply != null) {
				OnReply (this);
			}
		}

		public string getCompleteURL() {
			string complete = TargetAddress;
			if (GetParameters.Count > 0) {
				complete += "//?";
			}

			bool first = true; 
			foreach (KeyValuePair<string, string> entry in GetParameters) {
				if (!first) {
					complete += "&";
				} else {
					first = false;
				}
				complete += string.Format ("{0}={1}", entry.Key, entry.Value);
			}
			return complete;
		}

		public DateTime TimeSent
		{
			get
			{
				return timeSent;
			}
		}

		public DateTime TimeReplied
		{
			get
			{
				return timeReplied;
			}
		}

		public STATUS Status
		{
			get
			{
				return status;
			}
			set
			{
				// Setting the same status again restamps its time, and setting UNSENT changes
				// neither time.
				if (value == STATUS.SENDING) {
					timeSent = DateTime.Now;
				} else if ((value == STATUS.SUCCESS || value == STATUS.FAILED)) {
					timeReplied = DateTime.Now;
				}
				status = value;
			}
		}
	}
}
