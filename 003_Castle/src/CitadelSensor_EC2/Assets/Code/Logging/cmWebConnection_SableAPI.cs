/*
 * Sends login, assignment and metric requests as JSON POSTs to three configured URLs, each on its
 * own background thread. startAuthenication runs authenticate on a thread that stores the session
 * token and the server clock offset, and requestAssignmentID and the metric sends then use that
 * token. Events arriving through the cmWriter callbacks are queued in bufferQueue. A timer calls
 * sendEvents, which moves the queue into the send buffer and starts sendEventPacket only while
 * requestThread is null. Both worker methods set requestThread back to null when they finish,
 * which is what lets the next metric send start.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using Castle.Utilities;
using Castle.Generics;
using UnityEngine;

namespace Castle 
{
    public class cmWebConnection_SableAPI : cmWebConnectionInterface, cmWriter
    {  
        #region Private Data
            /// <summary>
            /// Written by the login thread; the public getters only expose the success flag and
            /// status once that thread has ended.
            /// </summary>
            private bool authenticationSuccess;
            private string authenticationMessage = string.Empty;
            private cmWebConnectionState authenticationStatus;
            private bool failedToConnect = false;
            /// <summary>
            /// Created on the first event and restarted whenever a send is deferred or fails; each
            /// expiry calls sendEvents.
            /// </summary>
            protected SimpleMainThreadTimer evTimer;
            /// <summary>
            /// Set only by the callback queued on a successful assignment reply; until then the
            /// AssignmentID getter falls back to SessionLogManager.SessionID.
            /// </summary>
            private bool requestedAssignmentID = false;
        #endregion

        #region Protected Data
            protected string role;
            protected string authURL;
            protected string assignmentURL;
            protected string metricURL;
            protected string forgotPasswordURL;
            protected string applicationID;
            protected string assignmentID;
            protected string database;

            protected string sessionToken;
            /// <summary>
            /// Events pass through two stages here: addToQueue collects incoming events,
            /// addToBuffer (called by sendEvents) fills the buffer that sendEventPacket reads
            /// through getBuffer, and after the send that buffer is either cleared or handed back
            /// with returnBufferToQueue.
            /// </summary>
            protected cmEventQueueBuffer bufferQueue = new cmEventQueueBuffer();
            protected string proxyServer = string.Empty;
            private bool lockEventBacklog = false;
            protected List<cmEvent> eventBacklog = new List<cmEvent>();

            protected string userName;
            /// <summary>
            /// Server time minus local time, taken at login. For example, a server time of 10:00:05
            /// against a local 10:00:00 gives +5 seconds; the value is passed with every metric
            /// packet.
            /// </summary>
            private TimeSpan clientTimeSeparation = new TimeSpan(0,0,0,0);
            protected Thread requestThread        = null;
            protected Thread authenticationThread = null;
            /// <summary>
            /// Created lazily by sendURL and reused for every request, so cookies set by the login
            /// reply go out with later assignment and metric requests.
            /// </summary>
            private CookieContainer cookieJar     = null;
        #endregion

        #region Public Data
            /// <summary>
            /// sendURL appends to this and nothing here clears it, so it holds every failure since
            /// construction.
            /// </summary>
            public string lastError;
            public string lastResponse;
        #endregion

        #region Events
            public event AuthenticationDelegate onAuthentication;
            public event AssignmentDelegate onAssignmentRequestReply;
        #endregion

        #region Construction/Destruction
            /// <summary>
            /// Registering with cmManager makes this object receive events through onNewEvent and
            /// onNewEventList. The certificate callback is set on ServicePointManager, so it
            /// applies to every HttpWebRequest in the process, not only to this connection's
            /// requests.
            /// </summary>
            public cmWebConnection_SableAPI( string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string applicationID )
            {
                Debug.LogWarning( "cmWebConnection_SableAPI init" );
                this.authURL                = authURL;
                this.assignmentURL          = assignmentURL;
                this.metricURL              = metricURL;
                this.forgotPasswordURL      = forgotPasswordURL;
                this.applicationID          = applicationID;

                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback( cmWebConnection_DotNet.AcceptAllCertifications );

                cmManager.get().addWriter(this);
                SessionLogManager.get(); //Needed for SessionID...
            }

            public static cmWebConnectionInterface makeWebConnection( string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string applicationID )
            {
                return new cmWebConnection_SableAPI( authURL, assignmentURL, metricURL, forgotPasswordURL, applicationID );
            }           
            
        #endregion

        #region cmSableAPIInterface
            #region Authentication

            /// <summary>
            /// True only after startAuthenication has created the thread and that thread has ended;
            /// before any login attempt it is false. authenticate raises onAuthentication before it
            /// returns, so inside that handler this is still false and the handler should rely on
            /// its status argument.
            /// </summary>
            public bool AuthenticationDone      { get { return authenticationThread != null ? !authenticationThread.IsAlive : false; } }
            public bool AuthenticationSuccess   { get { return AuthenticationDone ? authenticationSuccess : false; } }
            /// <summary>
            /// Reports ATTEMPT_AUTH while the login thread is running or has never started.
            /// requestAssignmentID relies on this to do nothing until a login has succeeded.
            /// </summary>
            public cmWebConnectionState AuthenticationStatus { get { return AuthenticationDone ? authenticationStatus : cmWebConnectionState.ATTEMPT_AUTH; } }
            public string AuthenticationMessage { get{ return authenticationMessage; } }
            public bool FailedToConnect         { get{ return failedToConnect; } }
            public string URLServer             { get { return authURL; } }
            public string Database              { get { return database; } }
            
            /// <summary>
            /// Starts authenticate on a new thread with the credentials list [username, password,
            /// applicationID], and authenticate indexes the list in that order.
            /// authenticationSuccess is reset first so that an earlier success does not carry over
            /// into the new attempt.
            /// </summary>
            public void startAuthenication( string username, string password )
            {
                authenticationSuccess = false;

                userName = username;

                authenticationThread = new Thread( new ParameterizedThreadStart( authenticate ) );

                List<string> cred = new List<string>();
                cred.Add( username );
                cred.Add( password );
                cred.Add( applicationID );
                authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;
     
                authenticationThread.Start( cred );
            }

            /// <summary>
            /// Does nothing unless login has finished with AUTH_SUCCESS. Otherwise it starts
            /// sendRequestAssignmentID with [session token, application ID] and stores the thread
            /// in requestThread, which also makes sendEvents defer metric sends until the
            /// assignment request finishes.
            /// </summary>
            public void requestAssignmentID()
            {
                Debug.Log("cmWebConnection_SableAPI.getAssignmentID start");
                if (AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS)
                {
                    requestThread = new Thread(new ParameterizedThreadStart(sendRequestAssignmentID));
                    List<string> uParam = new List<string>();
                    uParam.Add(SessionToken);
                    uParam.Add(ApplicationID);
                    requestThread.Start(uParam);
                }
            }

            /// <summary>
            /// Only the field is written. requestedAssignmentID is left unchanged, so AssignmentID
            /// keeps returning SessionLogManager.SessionID unless an earlier successful reply has
            /// already set that flag.
            /// </summary>
            public void assignAssignmentID(string id)
            {
                assignmentID = id;
                // Do not send it here... just leave it for the next thread that needs to send the SessionLogManager.SessionID
            }
        #endregion
        #region cmWriter
            /// <summary>
            /// Wraps a single event in a list so that both writer callbacks share one queueing
            /// path.
            /// </summary>
            public void onNewEvent( cmEvent ev )
            {
                List<cmEvent> evList = new List<cmEvent>();
                evList.Add( ev );
                onNewEventList(evList);
            }
            /// <summary>
            /// Queues the events and makes sure the send timer is running. The timer is created on
            /// the first call with an interval of 3000, and it calls sendEvents when it expires.
            /// </summary>
            public void onNewEventList(List<cmEvent> ev)
            {
                bufferQueue.addToQueue( ev );

                if ( evTimer == null )
                {
                    evTimer = new SimpleMainThreadTimer( 3000, new Generics.Delegate( sendEvents ) );
                }
                if( !evTimer.isRunning() )
                {
                    Debug.Log("cmWebConnection_SableAPI.onNewEventList start send timer");
                    evTimer.start(); // try to send when thread is done
                }
            }
            /// <summary>
            /// Runs when the timer fires. Without a successful login it returns without restarting
            /// the timer, so events stay queued until the next onNewEventList call starts the timer
            /// again. If a request is still in flight, it restarts the timer and tries later.
            /// Otherwise it fills the send buffer before starting sendEventPacket, so events that
            /// arrive during the send wait for the next round.
            /// </summary>
            protected void sendEvents()
            {
                Debug.Log("cmWebConnection_SableAPI.sendEvents");
                if ( AuthenticationSuccess )
                {
                    if ( requestThread == null )
                    {
                        Debug.Log("cmWebConnection_SableAPI.sendEvents ready to swap evList");
                        bufferQueue.addToBuffer();
                        Debug.Log("cmWebConnection_SableAPI.sendEvents done swap evList");

                        requestThread = new Thread( new ParameterizedThreadStart( sendEventPacket ) );
                        requestThread.Start( null );
                    }
                    else
                    {
                        Debug.Log("cmWebConnection_SableAPI.sendEvents thread not done. restart send timer" );
                        evTimer.start(); // try to send when thread is done
                    }
                }
            }
            public void onShutdown()
            {
                
            }
        #endregion
        #region API Info
            public string AuthURL               { get { return authURL; } }
            public string AssignmentURL         { get { return assignmentURL; } }
            public string MetricURL             { get { return metricURL; } }
            public string ForgotPasswordURL     { get { return forgotPasswordURL; } }
            public string ApplicationID         { 
                                                    get { return applicationID ; } 
                                                    set { applicationID = value    ; } 
                                                }
            public string AssignmentID          { 
                                                    get { return requestedAssignmentID ? assignmentID : SessionLogManager.SessionID; } 
                                                    set { assignmentID = value ; } 
                                                }
            public string SessionToken          { 
                                                    get { return sessionToken ; } 
                                                    set { sessionToken = value ; } 
                                                }
            public string ProxyServer         { get { return proxyServer     ; } 
                                                 set {
                                                        proxyServer = value    ;
                                                        Debug.Log( "cmWebConnnection_SableAPI - ProxyServer.Set= " + proxyServer );
                                                }
                                               }
            /// <summary>
            /// This connection does not use these two properties: reads give an empty string and
            /// writes are dropped.
            /// </summary>
            public string AppVersion { get { return string.Empty; } set {;} }
            public string CourseSectionID { get { return string.Empty; } set {;} }
            public string LastError { get { return lastError; } }

            public string Role { get { return role; } }
        #endregion
        #region Server Functions
            /// <summary>
            /// POSTs the JSON string param to url and reads the reply body into responseStr. It
            /// returns false only when the request cannot be created, the body cannot be written,
            /// or no reply arrives at all. An HTTP error that carries a body returns true with that
            /// body, so callers must judge success from the parsed reply. status is the status
            /// description on success, or the WebExceptionStatus name on an error reply, for
            /// example ProtocolError for a 500 response.
            /// </summary>
            public bool sendURL( string url, string param, out string responseStr, out string status )
            {
                if ( cookieJar == null )
                {
                    cookieJar = new CookieContainer();
                }

                responseStr = string.Empty;
                status      = "Error";

                HttpWebRequest request = null;

                byte[] bytes;
                Stream requestStream;
                WebResponse response = null;
                Stream responseStream;
                StreamReader responseReader;
                try
                {
                    request = (HttpWebRequest)WebRequest.Create( url );
	                request.Credentials     = CredentialCache.DefaultCredentials;
	                request.CookieContainer = cookieJar;
	                request.Method          = "POST";
                    request.Proxy           = (WebProxy)voidTestProxy(request.Proxy as WebProxy) ?? request.Proxy; // .NET 10's default proxy is no WebProxy: keep it
                }
                catch (Exception ex1)
                {
                    lastError += "\nexception on CREATE HTTPWebRequest. [" + ex1.ToString() + "] \n " + ex1.Message;
                    Debug.LogError("cmWebConnection - Caught exception to create HTTPWebRequest. [" + ex1.ToString() + "] \n " + ex1.Message + "\nProxy:" + ProxyServer);
                    return false;
                }

                bytes = GetBytes(param);

                request.ContentType     = "application/json";    
                request.Accept          = "application/json";
                // ContentLength is the byte count of the UTF-8 body, not the string length; an é
                // counts as two bytes.
                request.ContentLength   = bytes.Length;

                try
                {
                    requestStream = request.GetRequestStream();

                    requestStream.Write(bytes, 0, bytes.Length);

                    requestStream.Close();
                }
                catch (WebException ex2)
                {
                    lastError += "\nException on RequestStream. [" + ex2.Message + "]";
                    Debug.LogError("cmWebConnection - Caught exception to get RequestStream. ["+ex2.ToString()+"] on User " + userName); 
                    return false;
                }                
                
                try
                {
                    response = null;
                    response = request.GetResponse();

                    status = ((HttpWebResponse)response).StatusDescription;

                    responseStream = response.GetResponseStream();                    
                    responseReader = new StreamReader(responseStream);
                    responseStr = responseReader.ReadToEnd();

                    responseReader.Close();
                    responseStream.Close();
                    response.Close();
                }
                catch( WebException webEx )
                {
                    status = webEx.Status.ToString();

                    // A null Response means no HTTP reply was received, for example after a DNS or
                    // connection failure, and this is reported as a failed send.
                    if ( webEx.Response == null )
                    {
                        lastError += "\nException on WebResponse. [" + webEx.Message + "]";
                        return false;
                    }

                    responseStream = webEx.Response.GetResponseStream();
                    responseReader = new StreamReader(responseStream);

                    responseStr = responseReader.ReadToEnd();

                    responseReader.Close();
                    responseStream.Close();
                 }
                 catch (Exception ex3)
                 {
                    lastError += "\nException on WebResponse. [" + ex3.Message + "] Response: " + responseStr;
                    Debug.LogError("cmWebConnection - Caught exception when getting WebResponse. [" + ex3.ToString() + "] Response: " + responseStr);
                    return false;
                 }
                return true;
            }

  
            /// <summary>
            /// Returns defaultProxy unchanged when ProxyServer is empty or "none". Otherwise it
            /// builds a WebProxy for that address with local bypass turned off and the process's
            /// default credentials.
            /// </summary>
            private WebProxy voidTestProxy( WebProxy defaultProxy )
            {
                WebProxy device_proxy = defaultProxy;

                if( ProxyServer != string.Empty && ProxyServer != "none" )
                {
                    Debug.Log( "voidTestProxy setup proxy: [" + ProxyServer + "]" );
                    device_proxy = new WebProxy(ProxyServer, false);
                    device_proxy.UseDefaultCredentials = false;
                    device_proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    Debug.Log( "voidTestProxy NO PROXY" );
                }
                return device_proxy;
            }

            /// <summary>
            /// The false argument encodes without a byte order mark, so the JSON body starts with
            /// its first character instead of three marker bytes.
            /// </summary>
            protected static byte[] GetBytes(string str)
            {
                UTF8Encoding encoding = new UTF8Encoding(false);

                Byte[] bytes = encoding.GetBytes(str);

                return bytes;
            }

            /// <summary>
            /// Despite its name, this accepts a server certificate only when validation found no
            /// policy errors. A name mismatch, an untrusted chain or a missing certificate makes
            /// the HTTPS request fail.
            /// </summary>
            public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            }
        #endregion
        /// <summary>
        /// Runs on the login thread. It posts the auth packet and parses whatever came back, which
        /// is an empty string when the send failed. authenticationStatus then ends as one of three
        /// values: CANNOT_FIND_SERVER when sendURL returned false, AUTH_SUCCESS when the reply
        /// message equals "success" ignoring case, and AUTH_FAILED otherwise.
        /// </summary>
        protected void authenticate( System.Object param )
        {
            string responseStr;
            string status;

            List<string> cred = (List<string>)param;
            bool authSent = sendURL( authURL, cmSableAPI_v1.createAuthPacket( cred[0], cred[1], cred[2] ), out responseStr, out status );

            cmSableAPI_v1.AuthPacketReply reply = cmSableAPI_v1.parseAuthPacketReply(responseStr, status);

            authenticationSuccess = false;

            if ( !authSent )
            {
                authenticationStatus   = cmWebConnectionState.CANNOT_FIND_SERVER;
                authenticationMessage  = "Cannot find Server [" + authURL + "]"; 
                Debug.Log( "Cannot find Server " + authURL ); 
            }
            else if( reply.message.ToLower() == "success" )
            {
                authenticationSuccess           = true;
                authenticationStatus            = cmWebConnectionState.AUTH_SUCCESS;

                sessionToken                    = reply.token;
                clientTimeSeparation            = reply.serverTime - System.DateTime.Now;
            }
            else
            {
                Debug.LogWarning( "cmWebConnect.authenticate failed for unknown reason" );
                authenticationStatus = cmWebConnectionState.AUTH_FAILED;
            }

            authenticationMessage   = reply.message;

            // Raised on this background thread rather than Unity's main thread, so handlers that
            // call Unity APIs need to pass that work to the main thread.
            if ( onAuthentication != null ) { onAuthentication( this, authenticationStatus ); }


        }
        /// <summary>
        /// Runs on requestThread with [session token, application ID]. If the send fails it only
        /// logs, and onAssignmentRequestReply is not raised. Otherwise the reply is handled by a
        /// callback queued on OnUpdateOnce, so SessionLogManager.SessionID, requestedAssignmentID
        /// and the event are updated from the window manager's update instead of from this thread.
        /// </summary>
        protected void sendRequestAssignmentID(System.Object param)
        {
            string responseStr;
            string status;

            List<string> listParap = (List<string>)param;
            string uAssignmentRequestPacket = cmSableAPI_v1.createAssignmentRequestPacket(listParap[0], listParap[1]);

            bool uAssignmentSent = sendURL(assignmentURL, uAssignmentRequestPacket, out responseStr, out status);
            if (!uAssignmentSent)
            {
                Debug.Log("requestAssignmentID() - Cannot find Server " + assignmentURL);
            }
            else
            {
                cmSableAPI_v1.AssignmentPacketReply uReply = cmSableAPI_v1.parseAssignmentRequestPacket(responseStr, status);

                if (uReply.message.ToLower() == "success")
                {
                    // The field is set here on the worker thread, but AssignmentID keeps returning
                    // the session ID until the queued callback sets requestedAssignmentID.
                    assignmentID = uReply.assignment_id;
                    cuiWindowManager_Unity.get().OnUpdateOnce += delegate() { SessionLogManager.SessionID = assignmentID; requestedAssignmentID = true; if( onAssignmentRequestReply != null ) { onAssignmentRequestReply( this, true, AssignmentID ); } };
                }
                else
                {
                    // On a non-success reply the event still fires, with false and whatever
                    // AssignmentID currently resolves to.
                    cuiWindowManager_Unity.get().OnUpdateOnce += delegate() { if( onAssignmentRequestReply != null ) { onAssignmentRequestReply( this, false, AssignmentID );} 
                    };
                }
            }
            // Clearing requestThread lets the next sendEvents tick start a metric send.
            requestThread = null;
        }
        /// <summary>
        /// Runs on requestThread and posts the buffer filled by sendEvents, along with the session
        /// token, AssignmentID and clock offset. A failed send, or a reply whose success flag is
        /// false, returns the buffer to the queue and restarts the timer if it is idle, so the same
        /// events are retried on a later tick. Only a confirmed reply clears the buffer.
        /// </summary>
        protected void sendEventPacket( System.Object param )
        {
            string responseStr;
            string status;

            string data = cmSableAPI_v1.createMetricPacket( sessionToken, AssignmentID, bufferQueue.getBuffer(), clientTimeSeparation );

            bool metricSent = sendURL( MetricURL, data, out responseStr, out status );
            lastResponse = responseStr;

            if ( !metricSent )
            {
                bufferQueue.returnBufferToQueue();

                if ( !evTimer.isRunning() )
                {
                    evTimer.start();
                }
            }
            else if ( cmSableAPI_v1.parseMetricPacketReply( responseStr, status ).success == false )
            {
                bufferQueue.returnBufferToQueue();
                if ( !evTimer.isRunning() )
                {
                    evTimer.start();
                }
            }
            else
            {
                bufferQueue.clearBuffer();
            }
            // requestThread is cleared last, so sendEvents keeps deferring until the buffer has
            // been cleared or handed back.
            requestThread = null;
        }
        #endregion

        #region ICommand Pattern Functions
        public void close() { }
        #endregion
    }
}
