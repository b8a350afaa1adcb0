/*
 * Sends login, assignment-ID, metric and data-store requests as JSON POST packets over one
 * connection object. Each request is a cmPacket with a body built by cmSableAPI_v1, and its
 * OnReply handlers parse the answer. The constructor registers the instance with cmManager as a
 * writer, so events arrive through onNewEvent and onNewEventList. Authentication has to succeed
 * first: handleAuthentication stores the session token and the server clock offset, which
 * assignment and metric packets then reuse. Metric sends are dropped while authenticationSuccess
 * is false, and assignment replies reach listeners through the window manager's OnUpdateOnce.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections.Generic;
using static Castle.Defines;

namespace Castle
{
    /// <summary>
    /// Communication with SableAPI v.1.
    /// </summary>
    public class cmWebConnection_SableAPI_v1 : cmWebConnectionInterface, cmWriter
    {

        public delegate void ReplyDataStoreListDelegate(cmPacket sender, cmSableAPI_v1.ListStoreDataPacketReply reply);
        public delegate void ReplyDataRetrieveDelegate(cmPacket sender, cmSableAPI_v1.RetrieveDatePacketReply reply);
        public delegate void ReplyDataStoreDelegate(cmPacket sender, cmSableAPI_v1.StoreDatePacketReply reply);
        /// <summary>
        /// Receives the event list that was sent, the packet and its parsed metric reply; the
        /// replyDel field and the per-call callbacks of onNewEventList both have this type.
        /// </summary>
        public delegate void SendMetricDelegate(List<cmEvent> evs, cmPacket p, cmSableAPI_v1.MetricPacketReply reply); 

        /// <summary>
        /// Set only by handleAuthentication, and reset by startAuthenication; onNewEventList sends
        /// nothing while this is false.
        /// </summary>
        private bool authenticationSuccess = false;
        /// <summary>
        /// Starts as NULL, becomes ATTEMPT_AUTH while a login request is outstanding, then takes
        /// the outcome chosen in handleAuthentication.
        /// </summary>
        private cmWebConnectionState authenticationStatus = cmWebConnectionState.NULL;
        private string authenticationMessage = string.Empty;
        private bool failedToConnect = false;
        private cmConfiguration config = new cmConfiguration();
        /// <summary>
        /// When set, every metric packet sent by onNewEventList also reports its reply here, in
        /// addition to any per-call delegate.
        /// </summary>
        public SendMetricDelegate replyDel = null;
        

		protected string role;

		/// <summary>
		/// Replaced in the constructor by a connection that uses the configured proxy.
		/// </summary>
		protected cmHTTPPostJSONRequest_ThreadSafe connection = new cmHTTPPostJSONRequest_ThreadSafe (3000, String.Empty);
        /// <summary>
        /// Selects where AssignmentID reads from: the local assignmentID field once this is true,
        /// SessionLogManager.SessionID before that.
        /// </summary>
        private bool requestedAssignmentID = false;
      
        protected string applicationID;
        protected string assignmentID;
        protected string database;
        protected string sessionToken;
        protected string lastError;
        protected string userName;
        /// <summary>
        /// Server time minus local time, captured at login and passed into each metric packet; for
        /// example, a server reporting 10:00:05 when the local clock reads 10:00:00 gives +5
        /// seconds.
        /// </summary>
        private TimeSpan clientTimeSeparation;

        public event AuthenticationDelegate onAuthentication;
        public event AssignmentDelegate onAssignmentRequestReply;

        public cmWebConnection_SableAPI_v1(cmConfiguration config, string applicationID)
        {
            this.applicationID = applicationID;
            this.config = config;
            connection = new cmHTTPPostJSONRequest_ThreadSafe(3000, config.ProxyURL);
            // Registering as a writer is what routes new events into onNewEvent and
            // onNewEventList.
            cmManager.get().addWriter(this);
            SessionLogManager.get();
        }

        public bool AuthenticationDone
        {
            // True in every state except ATTEMPT_AUTH, so it also reads true before any login has
            // been attempted (NULL).
            get { return AuthenticationStatus != cmWebConnectionState.ATTEMPT_AUTH; }
        }

        public bool AuthenticationSuccess
        {
            get { return authenticationSuccess; }
        }

        public cmWebConnectionState AuthenticationStatus
        {
            get { return authenticationStatus; }
        }

        public string AuthenticationMessage
        {
            get { return authenticationMessage; }
        }

        public bool FailedToConnect
        {
            get { return failedToConnect; }
        }

        public string URLServer
        {
            get { return config.AuthenticationURL; }
        }

        public string Database
        {
            get { return database; }
        }

        /// <summary>
        /// Sets ATTEMPT_AUTH before sending, so AuthenticationDone reads false until
        /// handleAuthentication records the outcome.
        /// </summary>
        public void startAuthenication(string username, string password)
        {
            authenticationSuccess = false;
            userName = username;
            authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;

            cmPacket p = new cmPacket();
            p.TargetAddress = config.AuthenticationURL;
            p.SendMessage = cmSableAPI_v1.createAuthPacket(username, password, this.applicationID);
            p.OnReply += new cmPacket.ReplyDelegate(this.handleAuthentication);
            connection.sendPacket(p);
        }

        
        protected void handleAuthentication(cmPacket sender)
        {
            cmSableAPI_v1.AuthPacketReply reply = cmSableAPI_v1.parseAuthPacketReply(sender.ReplyMessage, sender.ReplyStatus);

            // Success needs both a transport status of SUCCESS and a reply message equal to
            // "success", compared case-insensitively.
            if (sender.Status == cmPacket.STATUS.SUCCESS && reply.message.ToLower() == "success")
            {
                
                
                this.authenticationSuccess = true;
                this.authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;

                this.sessionToken = reply.token;
                // Recorded once per successful login; metric packets rely on it to shift event
                // times toward the server clock.
                this.clientTimeSeparation = reply.serverTime - System.DateTime.Now;



            }
            else
            {
                
                this.authenticationSuccess = false;

                // The checks run in order: a "failed" message counts as bad credentials first,
                // then an HTTP ProtocolError status, then any WebException as an unreachable
                // server, and anything else as AUTH_ERROR.
                if (reply.message.ToLower() == "failed")
                {
                    Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason, bad user/pw");
                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                }
                else if (sender.ReplyStatus == "ProtocolError")
                {
                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                    Debug.Log("ProtocolError " + config.AuthenticationURL);
                }

                else if (sender.ReplyException is WebException)
                {
                    this.authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
                    this.authenticationMessage = "Cannot find Server [" + config.AuthenticationURL + "]";
                    Debug.Log("Cannot find Server " + config.AuthenticationURL);
                }
                else
                {
                    Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
                    this.authenticationStatus = cmWebConnectionState.AUTH_ERROR;
                }

                

                // Only the exception text is kept for LastError; a plain "failed" reply with no
                // exception leaves the earlier lastError in place.
                if (sender.ReplyException != null)
                    this.lastError = sender.ReplyException.ToString();
            }
            

            // Runs on both paths, so reply.message replaces any text set in the failure branches
            // above.
            this.authenticationMessage = reply.message;
            // Listeners receive the final status; with no subscribers the outcome is only logged.
            if(onAuthentication != null)
                this.onAuthentication(this, this.authenticationStatus);
            else
                Debug.LogWarning("webconnection auth no listeners");

        }




        public void requestAssignmentID()
        {
            Debug.Log("cmWebConnection_SableAPI.getAssignmentID start");
            Debug.Log("cmWebConnection_SableAPI AuthenticationStatus= " + AuthenticationStatus);
            // Without a successful login no request is sent and onAssignmentRequestReply never
            // fires.
            if (this.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS)
            {
                cmPacket p = new cmPacket();
                p.TargetAddress = config.AssignmentURL;
                Debug.Log("cmWebConnection_SableAPI.getAssignmentID targetAddress= " + p.TargetAddress);
                p.SendMessage = cmSableAPI_v1.createAssignmentRequestPacket(this.SessionToken, this.ApplicationID);
                p.OnReply += new cmPacket.ReplyDelegate(this.handleRequestAssignmentID);
                connection.sendPacket(p);
            }
        }

        protected void handleRequestAssignmentID(cmPacket sender)
        {
            cmSableAPI_v1.AssignmentPacketReply reply = cmSableAPI_v1.parseAssignmentRequestPacket(sender.ReplyMessage, sender.ReplyStatus);
            Debug.Log("cmWebConnection_SableAPI.getAssignmentID reply= " + sender.ReplyStatus);
            
            if (sender.Status == cmPacket.STATUS.SUCCESS && reply.message.ToLower()=="success")
            {
                this.assignmentID = reply.assignment_id;

                // The session ID update and the listener call are deferred to OnUpdateOnce instead
                // of running inside the reply handler.
                cuiWindowManager_Unity.get().OnUpdateOnce += delegate()
                {
                    SessionLogManager.SessionID=this.assignmentID;
                    // Setting this flag makes AssignmentID return the server-issued ID from now
                    // on.
                    this.requestedAssignmentID = true;
                    if (this.onAssignmentRequestReply != null)
                        this.onAssignmentRequestReply(this, true, this.AssignmentID);                    
                };
            }
            else
            {
                if (sender.ReplyException != null)
                    this.lastError = sender.ReplyException.ToString();
                cuiWindowManager_Unity.get().OnUpdateOnce += delegate()
                {
                    // Listeners get false together with whatever AssignmentID currently returns,
                    // which is SessionLogManager.SessionID if no ID was ever assigned.
                    if (this.onAssignmentRequestReply != null)
                        this.onAssignmentRequestReply(this, false, this.AssignmentID);
                };
            }
        }

        /// <summary>
        /// Sets the ID locally without a server request; the flag makes AssignmentID return this
        /// value.
        /// </summary>
        public void assignAssignmentID(string id)
        {
            requestedAssignmentID = true;
            assignmentID = id;
        }

        public void onNewEvent(cmEvent ev)
        {
            this.onNewEventList( new List<cmEvent>{ev});
        }
        public void onNewEvent(cmEvent ev , SendMetricDelegate del)
        {
            this.onNewEventList(new List<cmEvent> { ev },del);
        }
        /// <summary>
        /// Each accepted call sends exactly one packet that carries the whole list; when not
        /// authenticated, it returns early and neither delegate is called.
        /// </summary>
        public void onNewEventList(List<cmEvent> ev, SendMetricDelegate del = null)
        {
            if (this.authenticationSuccess == false)
            {
                return;
            }
            cmPacket p = new cmPacket();
            p.SendMessage = cmSableAPI_v1.createMetricPacket(this.sessionToken, this.AssignmentID, ev , clientTimeSeparation);
            p.TargetAddress = this.MetricURL;
            // Handlers run in subscription order: the retry check first, then replyDel, then del,
            // and each parses the reply on its own.
            p.OnReply += new cmPacket.ReplyDelegate(this.handleNewEventReply);
            if (replyDel != null)
            {
                p.OnReply += delegate(cmPacket replyPacket)
                {
                    replyDel(ev, replyPacket, cmSableAPI_v1.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
                };
            }
            if (del != null)
            {
                p.OnReply += delegate(cmPacket replyPacket)
                {
                    del(ev, replyPacket, cmSableAPI_v1.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
                };
            }
            connection.sendPacket(p);
        }

        /// <summary>
        /// When the transport fails or the reply reports success == false, the same message is sent
        /// once more to the same address. The retry only records lastError, so it is neither
        /// retried again nor reported to replyDel or del.
        /// </summary>
        public void handleNewEventReply(cmPacket packet)
        {
            cmSableAPI_v1.MetricPacketReply reply = cmSableAPI_v1.parseMetricPacketReply(packet.ReplyMessage,packet.ReplyStatus);

            if (packet.Status == cmPacket.STATUS.FAILED ||reply.success == false)
            {
                if (packet.ReplyException != null)
                    this.lastError = packet.ReplyException.ToString();

                cmPacket p = new cmPacket(packet.TargetAddress, null,packet.SendMessage);
                p.OnReply += delegate(cmPacket retryPacket)
                {
                    if (retryPacket.ReplyException != null)
                        this.lastError = retryPacket.ReplyException.ToString();
                };

                connection.sendPacket(p);
                Debug.Log("WebConnection: Failed to Send Event: " + packet.TargetAddress + " \n" + packet.SendMessage);
            }
        }

        public void onShutdown()
        {

        }


        /// <summary>
        /// Requests the list of saved entries for the current session token; del receives the
        /// parsed list reply.
        /// </summary>
        public void requestDataStoreList(ReplyDataStoreListDelegate del)
        {
            
            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL;
            p.SendMessage = cmSableAPI_v1.createDataStoreListPacket(this.SessionToken);

            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v1.parseListStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);
        }

        /// <summary>
        /// Stores data under the given attempt ID at DataSaveURL; del receives the parsed store
        /// reply.
        /// </summary>
        public void saveToDataStore(string assignment_attempt_id, string data, ReplyDataStoreDelegate del)
        {
            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL;
            Debug.Log(p.TargetAddress);
            p.SendMessage = cmSableAPI_v1.createDataStoreStorePacket(this.SessionToken, assignment_attempt_id, data);
            Debug.Log(p.SendMessage);
            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v1.parseStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);
            
        }

        /// <summary>
        /// Retrieves the data saved under the given attempt ID; del receives the parsed retrieve
        /// reply.
        /// </summary>
        public void loadFromDataStore(string assignment_attempt_id, ReplyDataRetrieveDelegate del)
        {
            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL;
            Debug.Log(p.TargetAddress);
            p.SendMessage = cmSableAPI_v1.createDataStoreRetrievePacket(this.SessionToken, assignment_attempt_id);
            Debug.Log(p.SendMessage);
            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v1.parseRetrieveDatePacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);

        }
        

        /// <summary>
        /// This is useful for debugging/testing api hooks
        /// </summary>
        public bool sendURL(string page, string param, out string responseStr, out string status)
        {
            // Uses sendPacketNow and reads the reply fields right after it; both out values are
            // filled whatever the outcome, and the result is true only for SUCCESS.
            cmPacket packet = new cmPacket(page, null, param);
            connection.sendPacketNow(ref packet);
            responseStr = packet.ReplyMessage;
            status = packet.ReplyStatus;

            if (packet.Status == cmPacket.STATUS.SUCCESS)
                return true;
            return false;
        }

        #region Getters / Setters
        public string AuthURL
        {
            get { return config.AuthenticationURL; }
        }
        public string AssignmentURL
        {
            get { return config.AssignmentURL; }
        }
        public string MetricURL
        {
            get { return config.MetricURL; }
        }
        public string ForgotPasswordURL
        {
            get { return config.ForgotPasswordURL; }
        }
        public string ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }
        /// <summary>
        /// Returns an empty string and ignores assignments.
        /// </summary>
        public string AppVersion
        {
            get { return string.Empty; }
            set { }
        }
        public string CourseSectionID
        {
            get { return string.Empty; }
            set { }
        }
        public string Role
        {
            get { return role; }
        }
        public string AssignmentID
        {
            // For example, before any assignment ID is requested or assigned, this returns
            // SessionLogManager.SessionID even if the setter stored a value; the setter does not
            // set requestedAssignmentID.
            get { if (requestedAssignmentID) return assignmentID; return SessionLogManager.SessionID; }
            set { assignmentID = value; }
        }
        public string SessionToken
        {
            get { return sessionToken; }
            set { sessionToken = value; }
        }

		public string ProxyServer
		{
			get { return config.ProxyURL;}
			// Writes into the configuration object held by this connection.
			set {config.ProxyURL = value;}
		}

        public string LastError
        {
            get { return lastError; }
        }

        public cmConfiguration Configuration
        {
            get { return config; }
        }
        #endregion




        
        /// <summary>
        /// Closes the underlying HTTP connection.
        /// </summary>
        public void close()
        {
            connection.close();
        }

        
    }
}
