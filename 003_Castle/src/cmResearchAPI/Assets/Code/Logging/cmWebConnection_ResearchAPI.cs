/*
 * Wraps a cmWebConnection_DotNet instance, forwards the login, session, proxy and URL members to
 * it, and adds event logging on top. Registered as a cmWriter, it turns each event into a form
 * string and hands it to a cmThreadedWebWriter that posts to /addMetric.php. That writer is
 * created and started on the first event that arrives after a successful login. Events that arrive
 * before login succeeds are dropped rather than queued, and onShutdown stops the writer thread.
 */
using System;
using System.Collections.Generic;

namespace Castle
{
    public class cmWebConnection_ResearchAPI : cmWebConnectionInterface, cmWriter
    {
        #region Event
            /// <summary>
            /// Subscriptions are stored on the inner connection, so handlers receive that inner
            /// object as the sender, not this wrapper.
            /// </summary>
            public event AuthenticationDelegate onAuthentication
            {
                add { inst.onAuthentication += value; }
                remove { inst.onAuthentication -= value; }
            }
            public event AssignmentDelegate onAssignmentRequestReply
            {
                add { inst.onAssignmentRequestReply += value; }
                remove { inst.onAssignmentRequestReply -= value; }
            }
        #endregion

        #region Private Data
            private string authenticationMessage = string.Empty;
            private cmWebConnectionState authenticationStatus;
            protected string role;
            private string url = string.Empty;
            /// <summary>
            /// Created lazily in onNewEvent and stopped in onShutdown.
            /// </summary>
            private cmThreadedWebWriter write;
            private cmWebConnectionInterface inst;
        #endregion

        #region
            /// <summary>
            /// The inner connection is built first. This wrapper, not the inner connection, is then
            /// registered with cmManager, so events arrive here.
            /// </summary>
            public cmWebConnection_ResearchAPI( string url, string applicationID = "none", string database = "castle" )
            {
                inst = cmWebConnection_DotNet.makeWebConnection( url, applicationID, database );
                this.url = url;

                cmManager.get().addWriter(this);
            }

            public static cmWebConnectionInterface makeWebConnection( string url, string applicationID = "none", string database = "castle" )
            {
                return new cmWebConnection_ResearchAPI( url, applicationID, database );
            }
        #endregion

        #region cmWebConnectionInterface
            public string Database                            { get { return inst.Database; }                            }
            public string URL                                 { get { return url; }                                      }
            public bool AuthenticationDone                    { get { return inst.AuthenticationDone; }                  }
            public bool AuthenticationSuccess                 { get { return inst.AuthenticationSuccess; }               }
            public cmWebConnectionState AuthenticationStatus  { get { return inst.AuthenticationStatus; }                }
            public string AuthenticationMessage               { get { return authenticationMessage; } }
            public bool FailedToConnect                       { get { return inst.FailedToConnect; }                     }
            public string URLServer                           { get { return inst.URLServer; }                           }
            public string AuthURL                             { get { return inst.AuthURL; }                             }
            public string AssignmentURL                       { get { return inst.AssignmentURL; }                       }
            public string MetricURL                           { get { return inst.MetricURL; }                           }
            public string ForgotPasswordURL                   { get { return inst.ForgotPasswordURL; }                   }

            public string ApplicationID
            {
                get { return inst.ApplicationID; }
                set { inst.ApplicationID = value; }
            }
            public string AssignmentID
            {
                get { return inst.AssignmentID; }
                set { inst.AssignmentID = value; }
            }
            public string SessionToken
            {
                get { return inst.SessionToken; }
                set { inst.SessionToken = value; }
            }

            public string AppVersion
            {
                get { return inst.AppVersion; }
                set { inst.AppVersion = value; }
            }

            public string CourseSectionID
            {
                get { return inst.CourseSectionID; }
                set { inst.CourseSectionID = value; }
            }

            public string Role { get { return role; } }
    
            public void startAuthenication( string username, string password ) { inst.startAuthenication( username, password ); }
            public string ProxyServer         { get { return inst.ProxyServer     ; } set { inst.ProxyServer = value    ;   } }
            public void requestAssignmentID() { inst.requestAssignmentID(); }
            public void assignAssignmentID(string id) { inst.assignAssignmentID(id); }

            /// <summary>
            /// The inner connection prepends its base URL, so page is a relative path such as
            /// "/addMetric.php".
            /// </summary>
            public bool sendURL( string page, string param, out string responseStr, out string status ) 
            {               
                responseStr = string.Empty;
                status      = string.Empty;

                return inst.sendURL( page, param, out responseStr, out status );
            }

            public string LastError 
            { 
                get
                {
                    return string.Empty;
                } 
            } 
        #endregion
        #region cmWriter
            /// <summary>
            /// Each event is checked against AuthenticationSuccess on its own, so events raised
            /// before login completes are lost. The first accepted event creates the writer with
            /// the relative page /addMetric.php and starts it before queuing that event; later
            /// events go straight to addEvent. The session ID is read from SessionLogManager when
            /// each event is composed.
            /// </summary>
            public void onNewEvent( cmEvent ev )
            {
                if( AuthenticationSuccess )
                {
                    if ( write == null )
                    {
                        write = cmThreadedWebWriter.makeThreadedWebWriter( this, "/addMetric.php", string.Empty );
                        write.startThread();

                        write.addEvent( composeMessage( ev, SessionLogManager.SessionID ) );
                    }
                    else
                    {
                        write.addEvent( composeMessage( ev, SessionLogManager.SessionID ) );
                    }
                }
            }
            /// <summary>
            /// Forwards one event at a time, so the login check applies to each event separately.
            /// </summary>
            public void onNewEventList(List<cmEvent> ev)
            {
                foreach(cmEvent cev in ev)
                {
                  onNewEvent(cev);
                }
            }
            /// <summary>
            /// Does nothing if no event was ever accepted, because the writer is then never
            /// created.
            /// </summary>
            public void onShutdown()
            {
                if ( write != null )
                {
                    write.stopThread();
                }
            }

            /// <summary>
            /// Builds the form body from the sessionID, time, priority, id, type, description,
            /// value and class pairs joined by &amp;, then replaces spaces with %20. For example, a
            /// description of "door opened" is sent as description=door%20opened.
            /// </summary>
            private static string composeMessage(cmEvent ev, string sessionID)
            {
                string str = string.Empty;

                str += "sessionID=" + sessionID + string.Empty;
                str += "&time="     + ev.SafeTime + string.Empty;
                str += "&priority=" + ev.SafePriority + string.Empty;
                str += "&id="       + ev.SafeID + string.Empty;
                str += "&type="     + ev.SafeType + string.Empty;
                str += "&description=" + ev.SafeDescription + string.Empty;
                str += "&value="    + ev.SafeValue + string.Empty;
                str += "&class="    + ev.SafeClass + string.Empty;

                str = str.Replace(" ", "%20");

                return str;
            }
        #endregion

        #region ICommand Pattern Functions
            public void close() { }
        #endregion
    }
}
