/*
 * Talks to version 2 of the service through cmSableAPI_v2 packets, carrying an application key and
 * app version in addition to the application name. Login uses sendPacketNow, and a successful
 * reply stores the token, role, clock offset and a default course section. A failed reply is
 * mapped to a connection state, partly by reading the server's error body. Assignment requests
 * send the platform, app version, course section and rubric version, and the reply handler calls
 * listeners directly. Metric and data-store calls send with whatever session token is stored and
 * report parsed replies to optional callbacks. The copy constructor reuses an existing session on
 * a new connection.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections.Generic;
using static Castle.Defines;
using SimpleJSON;
using System.IO;

namespace Castle
{
    /// <summary>
    /// Communication with SableAPI v.2.
    /// </summary>
    public class cmWebConnection_SableAPI_v2 : cmWebConnectionInterface , cmWebConnectionInterface_v2
    {

        public delegate void ReplyDataStoreListDelegate(cmPacket sender, cmSableAPI_v2.ListStoreDataPacketReply reply);
        public delegate void ReplyDataRetrieveDelegate(cmPacket sender, cmSableAPI_v2.RetrieveDatePacketReply reply);
        public delegate void ReplyDataStoreDelegate(cmPacket sender, cmSableAPI_v2.StoreDatePacketReply reply);
        /// <summary>
        /// Unlike the reply delegates above, this one also receives the connection that sent the
        /// metric, so a single handler can serve several connections.
        /// </summary>
        public delegate void SendMetricDelegate(cmWebConnection_SableAPI_v2 connection, List<cmEvent> evs, cmPacket p, cmSableAPI_v2.MetricPacketReply reply); 

        /// <summary>
        /// The full parsed login reply, kept after handleAuthentication and exposed through
        /// AuthenticationReply.
        /// </summary>
        private cmSableAPI_v2.AuthPacketReply authenticationReply = null;
        private bool authenticationSuccess = false;
        private cmWebConnectionState authenticationStatus = cmWebConnectionState.NULL;
        private string authenticationMessage = string.Empty;
        private bool failedToConnect = false;
        private cmConfiguration config = new cmConfiguration();
        

		protected cmHTTPRequest connection;
        private bool requestedAssignmentID = false;
      
        protected string applicationID;
        /// <summary>
        /// Sent with the login, assignment-request and saved-attempts list packets.
        /// </summary>
        protected string applicationKey = string.Empty;
        protected string assignmentID;
        protected string courseSectionID;
        protected string rubricVersionID;
        protected string database;
        protected string sessionToken;
        protected string lastError;
        /// <summary>
        /// Replaced by the constructor argument; both constructors overwrite this default.
        /// </summary>
        protected string appVersion = "1.0";
        
        protected string role;

        protected string userName;
        private TimeSpan clientTimeSeparation;

        public event AuthenticationDelegate onAuthentication;
        public event AssignmentDelegate onAssignmentRequestReply;

        /// <summary>
        /// The connection is created with the configured proxy; unlike the class above, this
        /// constructor does not register with cmManager.
        /// </summary>
        public cmWebConnection_SableAPI_v2(cmConfiguration config, string applicationName, string applicationKey, string applicationVersion)
        {
            this.applicationID = applicationName;
            this.applicationKey = applicationKey;
            this.appVersion = applicationVersion;
           
           
            this.config = config;
			connection = new cmHTTPPostJSONRequest_ThreadSafe(3000, config.ProxyURL);
            SessionLogManager.get();
        }
        /// <summary>
        /// Builds a second connection object on the same login session. Only the identity fields,
        /// configuration, token, status and course section are copied. The copy starts with
        /// authenticationSuccess false, no rubric version, role or clock offset, and
        /// requestedAssignmentID false, so its AssignmentID falls back to
        /// SessionLogManager.SessionID.
        /// </summary>
        public cmWebConnection_SableAPI_v2(cmWebConnection_SableAPI_v2 copy)
        {
            this.applicationID = copy.ApplicationID;
            this.applicationKey = copy.ApplicationKey;
            this.appVersion = copy.AppVersion;
            this.config = copy.Configuration;
            connection = new cmHTTPPostJSONRequest_ThreadSafe(3000, config.ProxyURL);
            SessionLogManager.get();

            this.sessionToken = copy.SessionToken;
            this.authenticationStatus = copy.AuthenticationStatus;
            this.courseSectionID = copy.CourseSectionID;
        }
        
        public cmSableAPI_v2.AuthPacketReply AuthenticationReply { get { return this.authenticationReply; } }
        public bool AuthenticationDone
        {
            // Reads true in every state except ATTEMPT_AUTH, which includes NULL before any
            // attempt.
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
        /// Sets ATTEMPT_AUTH first and authenticates with the application key rather than the
        /// application name.
        /// </summary>
        public void startAuthenication(string username, string password)
        {
            authenticationSuccess = false;
            userName = username;
            authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;

            cmPacket p = new cmPacket();
            p.TargetAddress = config.AuthenticationURL;
            p.SendMessage = cmSableAPI_v2.createAuthPacket(username, password, this.ApplicationKey);
            p.OnReply += new cmPacket.ReplyDelegate(this.handleAuthentication);
            // Sent with sendPacketNow instead of sendPacket, the same call sendURL uses before
            // reading the reply right away.
            connection.sendPacketNow(ref p);
        }

        
        protected void handleAuthentication(cmPacket sender)
        {
            Debug.Log(" handleAuthentication:" + sender.Status + " " + sender.ReplyStatus);
            // Kept in a field so callers can read fields such as the available course sections
            // after login.
            this.authenticationReply = cmSableAPI_v2.parseAuthPacketReply(sender.ReplyMessage, sender.ReplyStatus);

            // Success needs a transport status of SUCCESS and a reply message equal to "success",
            // compared case-insensitively.
            if (sender.Status == cmPacket.STATUS.SUCCESS && this.authenticationReply.message.ToLower() == "success")
            {
                Debug.Log(" successful login! " + this.authenticationReply);
                
                this.authenticationSuccess = true;
                this.authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;

                this.sessionToken = this.authenticationReply.token;
                this.role = this.authenticationReply.role;

                this.clientTimeSeparation = this.authenticationReply.serverTime - System.DateTime.Now;
                // The first listed section becomes the default; for sections with ids 7 and 9,
                // courseSectionID becomes "7". With none, courseSectionID keeps its previous
                // value.
                if (this.authenticationReply.available_course_sections.Count > 0)
                {
                    Debug.Log("MULTIPLE COURSE SECTIONS AVAILABLE. DEFAULT FIRST IN LIST.");
                    this.courseSectionID = this.authenticationReply.available_course_sections[0].id.ToString();
                }
                else
                {
                    Debug.LogError("No course sections. The user is a " + authenticationReply.role);
                }
            }
            else
            {

                this.authenticationSuccess = false;
                
                if (sender.ReplyException != null)
                {
                    // For a WebException the log shows its Status value, and for other exceptions
                    // the exception type name.
                    Debug.Log("failed auth: reply message: " + authenticationReply.message.ToLower() + ", exception type: " + (sender.ReplyException is WebException ? ((WebException) sender.ReplyException).Status.ToString() : sender.ReplyException.GetType().Name));
                }
                else
                {
                    Debug.Log("failed auth: reply message: " + authenticationReply.message.ToLower());
                }


				// Checks run in order: a "failed" message, then an HTTP ProtocolError status, then
				// a WebException, and anything else ends as AUTH_ERROR.
				if (this.authenticationReply.message.ToLower() == "failed")
                {
                    Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason, bad user/pw");
                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                }
                else if (sender.ReplyStatus == "ProtocolError")
                {
                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                    Debug.Log("ProtocolError " + config.AuthenticationURL);
                }

                else if (sender.ReplyException != null && sender.ReplyException is WebException)
                {
                    WebException ex = (WebException)sender.ReplyException;
                    // Connection and DNS failures are treated as an unreachable server and replace
                    // the message with a user-facing one.
                    if (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        this.authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
                        this.authenticationMessage = "Cannot find Server. Please check your internet connection.";
                        Debug.Log("Cannot find Server " + config.AuthenticationURL);
                    }
                    else
                    {
                        // Other WebExceptions that carry a response have the server's error body
                        // read and parsed, and its message chooses the state.
                        if (ex.Response != null)
                        {
                            Debug.LogError(ex.Status);
                            WebResponse r = ex.Response;
                            Stream s = r.GetResponseStream();

                            StreamReader sr = new StreamReader(s);
                            var spr = cmSableAPI_v2.parseExceptionReply(sr.ReadToEnd());
                            // Exact, case-sensitive string match: the two credential messages give
                            // AUTH_FAILED, the access message gives NO_LICENSE, and any other text
                            // gives AUTH_ERROR.
                            switch (spr.message)
                            {
                                case "User not found":
                                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                                    break;
                                case "Username and password combo not found":
                                    this.authenticationStatus = cmWebConnectionState.AUTH_FAILED;
                                    break;
                                case "You do not have access to this resource. Please contact your teacher or Account Manager.":
                                    this.authenticationStatus = cmWebConnectionState.NO_LICENSE;
                                    break;
                                default:
                                    Debug.LogError(spr.message);
                                    this.authenticationStatus = cmWebConnectionState.AUTH_ERROR;
                                    break;

                            }

                            // The server's own error text becomes AuthenticationMessage.
                            this.authenticationMessage = spr.message;

                        }
                        else
                        {
                            // No response body means nothing can be parsed, so this is reported as
                            // an unreachable server.
                            this.authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
                            this.authenticationMessage = "Cannot find Server. Please check your internet connection.";

                            Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
                    this.authenticationStatus = cmWebConnectionState.AUTH_ERROR;
                }

                // Only the exception text is kept for LastError; a failure without an exception
                // leaves the earlier lastError in place.
                if (sender.ReplyException != null)
                    this.lastError = sender.ReplyException.ToString();
            }
            

            // authenticationMessage is not taken from the reply here, so outside the WebException
            // branches it keeps its previous value.
            if(onAuthentication != null)
                this.onAuthentication(this, this.authenticationStatus);
            else
                Debug.LogWarning("webconnection auth no listeners");
        }

        /// <summary>
        /// Reuses the stored course section and rubric version.
        /// </summary>
        public void requestAssignmentID()
        {
            requestAssignmentID(this.CourseSectionID, this.RubricVersionID);
        }

        public void requestAssignmentID(string _courseSectionID, string _rubricVersionID)
        {
            // Only the empty string leaves the stored value alone; a null argument is not equal to
            // string.Empty, so it overwrites the field with null.
            if (_courseSectionID != string.Empty)
            {
                this.courseSectionID = _courseSectionID;
            }
            if (_rubricVersionID != string.Empty)
            {
                this.rubricVersionID = _rubricVersionID;
            }
            Debug.Log("cmWebConnection_SableAPI.getAssignmentID start  - courseSectionID:" + courseSectionID + " rubric_verison: [" + rubricVersionID + "]");
            Debug.Log("cmWebConnection_SableAPI AuthenticationStatus= " + AuthenticationStatus);
            // Without AUTH_SUCCESS no packet is sent and onAssignmentRequestReply does not fire,
            // even though the IDs above were already updated.
            if (this.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS)
            {
                cmPacket p = new cmPacket();
                p.TargetAddress = config.AssignmentURL;
                Debug.Log("cmWebConnection_SableAPI.getAssignmentID targetAddress= " + p.TargetAddress);
                // The fourth argument is always an empty string; the platform comes from Unity's
                // Application.platform.
                p.SendMessage = cmSableAPI_v2.createAssignmentRequestPacket(this.SessionToken, this.ApplicationKey, UnityEngine.Application.platform.ToString(), string.Empty, this.appVersion, this.CourseSectionID, rubricVersionID);
                p.OnReply += new cmPacket.ReplyDelegate(this.handleRequestAssignmentID);
                connection.sendPacket(p);
            }
        }

        protected void handleRequestAssignmentID(cmPacket sender)
        {
            cmSableAPI_v2.AssignmentPacketReply reply = cmSableAPI_v2.parseAssignmentRequestPacket(sender.ReplyMessage, sender.ReplyStatus);
            Debug.Log("cmWebConnection_SableAPI.getAssignmentID reply= " + sender.ReplyStatus);
            
            if (sender.Status == cmPacket.STATUS.SUCCESS && reply.message.ToLower()=="success")
            {

                // The setter stores the ID and logs it. The session ID is then copied from the
                // field, and the flag is set, so the AssignmentID passed to listeners returns the
                // new server-issued value.
                this.AssignmentID = reply.assignment_id;

                    Debug.Log("OnUpdateOnce handleRequestAssignmentID " + sender.Status);                    
                    SessionLogManager.SessionID = this.assignmentID;
                    this.requestedAssignmentID = true;
                    // Listeners are called directly from the reply handler, on whichever thread
                    // delivers the reply.
                    if (this.onAssignmentRequestReply != null)
                        this.onAssignmentRequestReply(this, true, this.AssignmentID);                    
            }
            else
            {
                if (sender.ReplyException != null)
                    this.lastError = sender.ReplyException.ToString();
                
                    Debug.Log("OnUpdateOnce handleRequestAssignmentID " + sender.Status);
                    // On failure, AssignmentID returns SessionLogManager.SessionID unless an ID
                    // was already assigned.
                    if (this.onAssignmentRequestReply != null)
                        this.onAssignmentRequestReply(this, false, this.AssignmentID);
            }
            Debug.Log("handleRequestAssignmentID finished");
        }

        /// <summary>
        /// Sets the ID locally without a server request, and the flag makes AssignmentID return it.
        /// </summary>
        public void assignAssignmentID(string id)
        {
            requestedAssignmentID = true;
            AssignmentID = id;
        }

		/// <summary>
		/// Replaces the token only; authenticationStatus is unchanged, so requestAssignmentID still
		/// needs a successful login on this object.
		/// </summary>
		public void assignToken(string token)
		{
			this.sessionToken = token;
		}

        /// <summary>
        /// Wraps the single event in a list and sends it in one packet.
        /// </summary>
        public void sendMetric(cmEvent ev , SendMetricDelegate d = null)
        {
            List<cmEvent> l = new List<cmEvent>();
            l.Add(ev);
            this.sendMetric(l, d);

        }
        /// <summary>
        /// Sends without checking authentication, using the stored token and the current
        /// AssignmentID; d, if given, receives the parsed reply, and a null d is checked only when
        /// the reply arrives.
        /// </summary>
        public void sendMetric(List<cmEvent> evs, SendMetricDelegate d = null)
        { 
            cmPacket p = new cmPacket();
            p.SendMessage = cmSableAPI_v2.createMetricPacketV2(this.sessionToken, this.AssignmentID, evs, clientTimeSeparation);
            Debug.Log("Send Metic: " + p.SendMessage);
            p.TargetAddress = this.MetricURL;
            p.OnReply += delegate(cmPacket replyPacket)
                {
                    if (d != null)
                        d(this, evs, replyPacket, cmSableAPI_v2.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
                };

            connection.sendPacket(p);
        }
        /// <summary>
        /// Same as above, except that the caller's assignID is used instead of the AssignmentID
        /// property.
        /// </summary>
        public void sendMetric(string assignID, List<cmEvent> evs, SendMetricDelegate d = null)
        {
            cmPacket p = new cmPacket();
            p.SendMessage = cmSableAPI_v2.createMetricPacketV2(this.sessionToken, assignID, evs, clientTimeSeparation);
            Debug.Log("Send Metic: " + p.SendMessage);
            p.TargetAddress = this.MetricURL;
            p.OnReply += delegate(cmPacket replyPacket)
            {
                if (d != null)
                    d(this, evs, replyPacket, cmSableAPI_v2.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };

            connection.sendPacket(p);
        }
        /// <summary>
        /// Each data-store call appends its own path to DataSaveURL; this list request also sends
        /// an empty second field and the application key.
        /// </summary>
        public void requestDataStoreList(ReplyDataStoreListDelegate del)
        {

            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL + "/get_saved_attempts";

            p.SendMessage = cmSableAPI_v2.createDataStoreListPacket(this.SessionToken , string.Empty,this.ApplicationKey);

            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v2.parseListStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);
        }

        /// <summary>
        /// Posts to the save_progress path under the given attempt ID and reports the parsed store
        /// reply to del.
        /// </summary>
        public void saveToDataStore(string assignment_attempt_id, string data, ReplyDataStoreDelegate del)
        {
            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL + "/save_progress";
            p.SendMessage = cmSableAPI_v2.createDataStoreStorePacket(this.SessionToken, assignment_attempt_id, data);
            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v2.parseStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);
            
        }

        /// <summary>
        /// Posts to the get_progress path and reports the parsed retrieve reply to del.
        /// </summary>
        public void loadFromDataStore(string assignment_attempt_id, ReplyDataRetrieveDelegate del)
        {
            cmPacket p = new cmPacket();
            p.TargetAddress = config.DataSaveURL + "/get_progress";
            p.SendMessage = cmSableAPI_v2.createDataStoreRetrievePacket(this.SessionToken, assignment_attempt_id);
            p.OnReply += (cmPacket replyPacket) =>
            {
                del(replyPacket, cmSableAPI_v2.parseRetrieveDatePacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
            };
            connection.sendPacket(p);

        }

        /// <summary>
        /// This is useful for debugging/testing api hooks
        /// </summary>
        public bool sendURL(string page, string param, out string responseStr, out string status)
        {
            // Reads the reply fields right after sendPacketNow; the out values are filled in every
            // case, and the result is true only for SUCCESS.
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
        public string ApplicationKey
        {
            get { return applicationKey; }
            set { applicationKey = value; }
        }
        public string AppVersion
        {
            get { return appVersion; }
            set { appVersion = value; }
        }
        public string CourseSectionID
        {
            get { return courseSectionID; }
            set { courseSectionID = value; }
        }

        public string RubricVersionID
        {
            get { return rubricVersionID; }
            set
            {
                rubricVersionID = value;
            }
        }

        public string Role { get { return role; } }
        public string AssignmentID
        {
            // Returns SessionLogManager.SessionID until requestedAssignmentID is set by a
            // successful assignment reply or by assignAssignmentID; the setter alone does not
            // switch the source.
            get { if (requestedAssignmentID) return assignmentID; return SessionLogManager.SessionID; }
            set 
            { 
                assignmentID = value;
                Debug.Log("Setting AssignID to: " + value);
            }
        }
        public string SessionToken
        {
            get { return sessionToken; }
            set { sessionToken = value; }
        }

        /// <summary>
        /// Zero until a successful login sets it, which includes objects built with the copy
        /// constructor.
        /// </summary>
        public TimeSpan ClientTimeSeparation { get { return this.clientTimeSeparation; } }
        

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
