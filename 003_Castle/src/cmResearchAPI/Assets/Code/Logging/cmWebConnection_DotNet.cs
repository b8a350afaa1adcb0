/*
 * Talks to a PHP server by POSTing form-encoded strings to pages appended to one base URL.
 * startAuthenication runs authenticate on a background thread; authenticate calls sendURL for
 * /validateLogin.php and turns the reply body and status into an authentication state.
 * requestAssignmentID then runs threadGetSessionID on another thread, which stores the
 * /getSession.php reply as SessionLogManager.SessionID. Both threads raise their events from the
 * worker thread, and sendURL shares one cookie container across calls so that the login cookie is
 * sent with the session request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;


namespace Castle
{
    public class cmWebConnection_DotNet : cmWebConnectionInterface
    {
        #region Events
            public event AuthenticationDelegate onAuthentication;
            public event AssignmentDelegate onAssignmentRequestReply;
        #endregion

        #region Private Data
            private bool authenticationSuccess;
            private string authenticationMessage        = string.Empty;
            private cmWebConnectionState authenticationStatus;
            protected string role;
            private bool failedToConnect = false;
        #endregion

        #region Protected Data
            protected string url;
            protected string applicationID;
            protected string database;
            protected string userName;
            protected string proxyServer;
            protected Thread authenticationThread = null;
            protected Thread sessionThread        = null;
            private CookieContainer cookieJar      = null;
        #endregion

        #region Construction
            /// <summary>
            /// applicationID and database default to "none" and "castle". The certificate callback
            /// is set on ServicePointManager, so it affects every HttpWebRequest in the process.
            /// </summary>
            public cmWebConnection_DotNet( string url, string applicationID = "none", string database = "castle" )
            {
                Debug.LogWarning( "cmWebConnection_DotNet init" );
                this.url                    = url;
                this.applicationID          = applicationID;
                this.database               = database;

                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback( AcceptAllCertifications );
            }

            public static cmWebConnectionInterface makeWebConnection( string url, string applicationID = "none", string database = "castle" )
            {
                return new cmWebConnection_DotNet( url, applicationID, database );
            }
        #endregion

        #region cmWebConnectionInterface
            #region Authentication
            public string Database { get { return database; } }
            /// <summary>
            /// False until a login thread exists and has ended. Inside an onAuthentication handler
            /// it is still false, because the event fires before the thread returns.
            /// </summary>
            public bool AuthenticationDone { get { return authenticationThread != null ? !authenticationThread.IsAlive : false; } }
            public bool AuthenticationSuccess  { get { return AuthenticationDone ? authenticationSuccess : false; } }
            public cmWebConnectionState AuthenticationStatus 
            { 
                get { return AuthenticationDone ? authenticationStatus : cmWebConnectionState.ATTEMPT_AUTH; } 
            }
            public string URLServer            { get { return url; } }
            /// <summary>
            /// These derived URLs are for callers only; sendURL is given just the page and prepends
            /// url itself.
            /// </summary>
            public string AuthURL              { get { return url + "/validateLogin.php"; } }
            public string AssignmentURL        { get { return url + "/getSession.php"; } }
            public string MetricURL            { get { return url + "/addMetric.php"; } }
            public string ForgotPasswordURL    { get { return url; } }
            public string ApplicationID        
            { 
                get { return applicationID; } 
                set { applicationID = value; } 
            }
            /// <summary>
            /// Reads and writes the static SessionLogManager.SessionID directly, so anything else
            /// that reads SessionLogManager.SessionID sees the same value.
            /// </summary>
            public string AssignmentID
            {
                get { return SessionLogManager.SessionID; }
                set { SessionLogManager.SessionID = value; }
            }

            /// <summary>
            /// This connection has no session token, app version or course section: each of these
            /// always reads as empty and ignores writes.
            /// </summary>
            public string SessionToken
            {
                get { return string.Empty ; }
                set {;}
            }

        public string AppVersion
                    {
                        get { return string.Empty; }
                        set {;}
                    }

                    public string CourseSectionID
                    {
                        get { return string.Empty; }
                        set {;}
                    }

            public string Role { get { return role; } }

            public string AuthenticationMessage { get { return authenticationMessage; } }
            public bool FailedToConnect { get { return failedToConnect; } }
            public string LastError { get { return string.Empty; } }

            /// <summary>
            /// Resets both flags and starts authenticate with [username, password]. The database
            /// name, not applicationID, goes into the login parameters.
            /// </summary>
            public void startAuthenication( string username, string password )
            {
                authenticationSuccess   = false;
                failedToConnect         = false;
                userName                = username;
                authenticationThread    = new Thread( new ParameterizedThreadStart( authenticate ) );

                List<string> uListParap = new List<string>();
                uListParap.Add( username );
                uListParap.Add( password );
                Debug.LogWarning( "cmWebConnect.startAuthenication" );
                authenticationThread.Start( uListParap );

            }
            /// <summary>
            /// A reply body of exactly "1" counts as success. Otherwise a status of "404" marks the
            /// server as unreachable; sendURL sets that status both for an HTTP 404 and for a
            /// failure with no HTTP reply at all. Any other outcome, such as a wrong password or a
            /// 500 error, becomes AUTH_FAILED.
            /// </summary>
            protected void authenticate( System.Object param )
            {
                Debug.LogWarning( "cmWebConnect.authenticate" );

                string responseStr;
                string status;

                List<string> cred = (List<string>)param;

                sendURL( "/validateLogin.php", cmResearchAPI.getAuthenticationParamStr( cred[0], cred[1], database ), out responseStr, out status );

                if ( responseStr == "1" )
                {
                    Debug.LogWarning( "cmWebConnect.authenticate SUCESS!" );
                    authenticationSuccess         = true;
                }
                else if ( status == "404" )
                {
                    Debug.LogWarning( "cmWebConnect.authenticate Error: failed to reach auth website" );
                    failedToConnect = true;
                }
                else
                {
                    Debug.LogWarning( "cmWebConnect.authenticate failed for unknown reason" );
                }

                authenticationStatus = authenticationSuccess ? cmWebConnectionState.AUTH_SUCCESS : failedToConnect ? cmWebConnectionState.CANNOT_FIND_SERVER : cmWebConnectionState.AUTH_FAILED;
                Debug.LogWarning( "cmWebConnect.authenticate DONE" );
                // Raised on the login thread.
                if ( onAuthentication != null )
                    onAuthentication( this, authenticationStatus );

            }
        #endregion

            #region SessionID
            /// <summary>
            /// Starts the session thread whether or not login has finished, because
            /// threadGetSessionID checks the login state itself. Start is called without an
            /// argument, so param is null.
            /// </summary>
            public void requestAssignmentID()
            {
                Debug.Log("cmWebConnection.getAssignmentID");
                sessionThread = new Thread(new ParameterizedThreadStart(threadGetSessionID));
                sessionThread.Start();
            }

            public void assignAssignmentID(string id)
            {
                SessionLogManager.SessionID = id;
            }

            /// <summary>
            /// If login succeeded and the server was reached, the whole reply body becomes
            /// SessionLogManager.SessionID without any parsing. The event fires in every case; when
            /// login had not succeeded or the request failed, it carries false and the unchanged
            /// session ID.
            /// </summary>
            protected void threadGetSessionID(object param)
            {
                string responseStr;
                string status;

                bool success = false;
                if (authenticationSuccess && !failedToConnect)
                {
                    if (sendURL("/getSession.php", cmResearchAPI.getSessionParamStr(applicationID, userName, database), out responseStr, out status))
                    {
                        SessionLogManager.SessionID = responseStr;
                        success = true;
                    }
                }
                if (onAssignmentRequestReply != null)
                    onAssignmentRequestReply(this, success, SessionLogManager.SessionID);
            }
            #endregion

            public string ProxyServer { get { return proxyServer     ; } set { proxyServer = value    ;   } }
            /// <summary>
            /// POSTs param to url + page, for example the base URL followed by "/getSession.php".
            /// It returns true only when a reply was read in full, and status is then the status
            /// description. Any HTTP error status raises a WebException, so a 401 or 500 reply
            /// returns false and leaves responseStr empty.
            /// </summary>
            public bool sendURL( string page, string param, out string responseStr, out string status ) 
            {
                if ( cookieJar == null )
                {
                    cookieJar = new CookieContainer();
                }

                responseStr = string.Empty;
                status      = "Error";

                HttpWebRequest request = null;
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(url + page);
	                request.Credentials     = CredentialCache.DefaultCredentials;
	                request.CookieContainer = cookieJar;
	                request.Method          = "POST";
	                request.Proxy           = (WebProxy)voidTestProxy(request.Proxy as WebProxy) ?? request.Proxy; // .NET 10's default proxy is no WebProxy: keep it
                }
                catch (Exception ex1)
                {
                    Debug.LogError("cmWebConnection - Caught exception to create HTTPWebRequest. [" + ex1.ToString() + "] \n " + ex1.Message);
                    return false;
                }

                byte[] bytes = GetBytes(param);

		        // ContentLength counts the ASCII-encoded bytes of the form string.
		        request.ContentType = "application/x-www-form-urlencoded";
		        request.ContentLength = bytes.Length;

                try
                {
                    System.IO.Stream requestStream = request.GetRequestStream();

                    requestStream.Write(bytes, 0, bytes.Length);

                    requestStream.Close();
                }
                catch (WebException ex2)
                {
                    Debug.LogError("cmWebConnection - Caught exception to get RequestStream. ["+ex2.ToString()+"]");
                }                
                
                try
                {
                    WebResponse response = request.GetResponse();

                    status = ((HttpWebResponse)response).StatusDescription;

                    System.IO.Stream stream = response.GetResponseStream();
                    
                    StreamReader reader = new StreamReader(stream);
                
                    responseStr = reader.ReadToEnd();

                    reader.Close();
                    stream.Close();
                    response.Close();

                    return true;
                }
                catch (Exception ex3)
                {
                    Debug.LogError("cmWebConnection - Caught exception when on sendURL. [" + ex3.ToString() + "]");
                    // status becomes "404" for an actual 404 reply and also for a WebException
                    // with no response at all, such as a DNS or connection failure; authenticate
                    // reads either case as CANNOT_FIND_SERVER. Any other error keeps "Error".
                    WebException webEx = ex3 as WebException;
                    HttpWebResponse errResponse = webEx != null ? webEx.Response as HttpWebResponse : null;
                    if (webEx != null && (errResponse == null || errResponse.StatusCode == HttpStatusCode.NotFound))
                        status = "404";
                    return false;
                }
      
            }
            /// <summary>
            /// Only a null or empty ProxyServer keeps defaultProxy. Any other string, including
            /// "none", is used as the proxy address, with local bypass turned off.
            /// </summary>
            private WebProxy voidTestProxy( WebProxy defaultProxy )
            {
                WebProxy device_proxy = defaultProxy;

                if( !string.IsNullOrEmpty( ProxyServer ) )
                {
                    device_proxy = new WebProxy(ProxyServer, false);
                    device_proxy.UseDefaultCredentials = false;
                }
                return device_proxy;
            }

            /// <summary>
            /// ASCIIEncoding replaces each non-ASCII character with '?', so an é in a parameter is
            /// sent as '?'.
            /// </summary>
            protected static byte[] GetBytes(string str)
            {
                ASCIIEncoding encoding = new ASCIIEncoding();

                Byte[] bytes = encoding.GetBytes(str);

                return bytes;
            }

            /// <summary>
            /// Accepts the certificate only when there are no policy errors; the SableAPI
            /// connection installs this same method as its callback.
            /// </summary>
            public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            }

        #endregion

        #region ICommand Pattern Functions
            public void close() { }
        #endregion
	}
}
