/*
 * Connects a Unity scene to a research web server through the WWW class: it logs a user in,
 * fetches a session ID and posts arbitrary pages. makeWebConnection attaches the component to a
 * named GameObject and sets the server URL, application ID and database. Callers then call
 * startAuthenication, poll AuthenticationDone until it is true, and only afterwards call
 * requestAssignmentID, since the session coroutine checks the success flag. The session ID lives
 * in the static SessionLogManager.SessionID, which several properties read and write. Generic
 * sends are queued by sendURL and started from Update as coroutines.
 */
using UnityEngine;
using System.Collections;
using Castle;
using Castle.Utilities;
using System.Collections.Generic;

/// <summary>
/// A WebConnection that implements the cmWebConnectionInterface using Unity's WWW class
/// </summary>
public class cmWebConnection_WebPlayer : MonoBehaviour, cmWebConnectionInterface
{
    /// <summary>
    /// Both flags are written only by the authentication coroutine and reset by startAuthenication;
    /// done is set last, so once it reads true the success flag and status are final.
    /// </summary>
    bool authenticationDone    = false;
    bool authenticationSuccess = false;
    /// <summary>
    /// Exposed only after authentication finishes; AuthenticationStatus reports ATTEMPT_AUTH until
    /// then.
    /// </summary>
    cmWebConnectionState authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;
    string authenticationMessage = string.Empty;
    /// <summary>
    /// Read by sessionID, which makes no request while this is true.
    /// </summary>
    bool failedToConnect = false;

    protected string url = "www.research-portal.example";
    protected string applicationID = "none";
    protected string database      = "castle";
    protected string username = "guest";
    protected string proxyServer = null;
    protected string role = "body";
    protected WWW authenticationWWW = null;

    /// <summary>
    /// Filled by sendURL and emptied in Update, so requests are started from the frame loop.
    /// </summary>
    private Queue<SendRequest> queue = new Queue<SendRequest>();

    /// <summary>
    /// Holds one queued send: the page path appended to url, its parameter string and a response
    /// slot.
    /// </summary>
    private class SendRequest
    {
        public string page;
        public string param;
        public string response;

        public SendRequest(string page, string param, ref string response)
        {
            this.page = page;
            this.param = param;
            this.response = response;
        }
    }

    #region events
    public event AuthenticationDelegate onAuthentication;
    public event AssignmentDelegate onAssignmentRequestReply;
    #endregion

    #region Fabrication from static
    /// <summary>
    /// Makes the web connection.
    /// </summary>
    /// <returns>
    /// The web connection.
    /// </returns>
    /// <param name='url'>
    /// URL.
    /// </param>
    public static cmWebConnectionInterface makeWebConnection(string url, string applicationID = "none", string database = "castle")
    {
        Debug.Log ("cmWebConnection_WebPlayer.constructor");
        
        //connect to GameObject
        GameObject go = GameObject.Find("cmWebConnection_WebPlayer");
        // Looks the object up by name; only when none exists is one withdrawn from the pool under
        // that same name.
        if(GameObject.Find("cmWebConnection_WebPlayer") == null)
        {
            go = cauGameObjectPool.Withdraw("cmWebConnection_WebPlayer");
        }
        
        // AddComponent runs on every call, so each call attaches another instance to the same
        // object.
        cmWebConnection_WebPlayer wc = go.AddComponent<cmWebConnection_WebPlayer>();
        wc.url = url;
        wc.applicationID = applicationID;
        wc.database = database;
        return wc;
    }
    #endregion


    #region IWebConnection members
    public string ProxyServer 
    {
        set
        {
            proxyServer = value;
        }
        
        get 
        {
            return proxyServer;
        }
    }
    
    public string Database
    {
        get
        {
            return database;
        }
    }
    
    /// <summary>
    /// Start Authenication protocol
    /// </summary>
    /// <param name='username'>
    /// Username.
    /// </param>
    /// <param name='password'>
    /// Password.
    /// </param>
    public void startAuthenication(string username, string password)
    {
        this.username = username;
        // Clearing both flags makes AuthenticationDone read false again, so pollers wait for this
        // new attempt rather than seeing an earlier result.
        this.authenticationDone = false;
        this.authenticationSuccess = false;
        //Started the authentication thread
        StartCoroutine(this.authentication(username, password));
    }

    public bool AuthenticationDone
    {
        get
        {
            return this.authenticationDone;
        }
    }
    
    public bool AuthenticationSuccess
    {
        get
        {
            // Gated on the done flag, so this reads false until the coroutine has finished.
            return this.AuthenticationDone && this.authenticationSuccess;
        }
    }
    
    public cmWebConnectionState AuthenticationStatus {
        get {
            if (this.AuthenticationDone)
                return this.authenticationStatus;
            return cmWebConnectionState.ATTEMPT_AUTH;
        }
    }

    public string AuthenticationMessage {
        get {
            return this.authenticationMessage;
        }
    }
    
  	public string URLServer
    {
        get
        {
            return this.url;
        }
    }
    
    public string AuthURL
    {
        get
        {
            return this.url+"/validateLogin.php";
        }
    }
    
    public string AssignmentURL
    {
        get
        {
            return this.url+"/getSession.php";
        }
    }
    
    public string MetricURL
    {
        get
        {
            return this.url+"/addMetric.php";
        }
    }
    
    public string ForgotPasswordURL 
    {
        get
        {
            return this.url;
        }
    }
    
    public string ApplicationID
    {
        get
        {
            return this.applicationID;
        }
        set
        {
            this.applicationID = value;
        }
    }
    
    public string AssignmentID
    {
        get
        {
            // AssignmentID, SessionToken and assignAssignmentID all read or write the same static
            // SessionLogManager.SessionID.
            return this.SessionToken;
        }
        set
        {
            this.SessionToken = value;
        }
    }
    
    public string SessionToken
    {
        get
        {
            return SessionLogManager.SessionID;
        }
        set
        {
            SessionLogManager.SessionID = value;
        }
    }
    
    public string AppVersion
    {
        get
        {
            return string.Empty;
        }
        set
        {
            
        }
    }
    
    public string CourseSectionID
    {
        get
        {
            return string.Empty;
        }
        set
        {
            
        }
    }
    
    public bool FailedToConnect
    {
        get
        {
            return this.failedToConnect;
        }
    }
    
    public string LastError {
        get
        {
            return string.Empty;
        }
    }
    
    /// <summary>
    /// Requests the assignment ID.
    /// </summary>
    public void requestAssignmentID()
    {
        StartCoroutine(sessionID());
    }

    public void assignAssignmentID(string id)
    {
        SessionLogManager.SessionID = id;
    }

    public string Role {
        get {
            return role;
        }
    }

    /// <summary>
    /// close()
    /// </summary>
    public void close()
    {
        

    }
    #endregion
    
    #region Coroutines
    protected IEnumerator authentication(string username, string password)
    {
        
        // The same address AuthURL returns; the POST body is built by cmResearchAPI from the
        // credentials and database.
        authenticationWWW = new WWW(this.url + "/validateLogin.php", cmResearchAPI.getAuthenticationParam(username, password, database));
        
        // Suspends the coroutine until the request completes or fails.
        yield return authenticationWWW;
        
        //check for success or error
        if (authenticationWWW.text == "1")
        {
            Debug.LogWarning ("cmWebConnect.authentication SUCCESS!");
            this.authenticationSuccess = true;
        }
        else
        {
            Debug.LogWarning ("cmWebConnect.authentication FAILED " + authenticationWWW.text + " ERROR: " + authenticationWWW.error);
        }
        
        // Set before authenticationDone, so the status is final when pollers see done become true.
        this.authenticationStatus = this.authenticationSuccess ? cmWebConnectionState.AUTH_SUCCESS : cmWebConnectionState.AUTH_FAILED;
        this.authenticationDone = true;
    }

    protected IEnumerator sessionID()
    {
        // Reads the raw success field, which startAuthenication clears, so a request made before
        // or during an attempt does nothing and logs nothing.
        if (this.authenticationSuccess && !this.failedToConnect)
        {
            WWW sessionWww = new WWW(this.url + "/getSession.php", cmResearchAPI.getSessionParam(this.applicationID, this.username, database));
            yield return sessionWww;
            
            // Any non-empty body is taken as the session ID; an empty reply leaves the previous ID
            // in place and logs the error.
            if(sessionWww.size != 0)
            {
                SessionLogManager.SessionID = sessionWww.text;
                Debug.Log ("cmWebConnect.sessionID SUCCESS! " + SessionLogManager.SessionID);
            }
            else
            {
                Debug.LogError ("cmWebConnect.sessionID FAILED: " + sessionWww.error);
            }
        }
        
    }
    #endregion
    
    #region Generic Sends
    /// <summary>
    /// Sends to the url.
    /// </summary>
    /// <returns>
    /// bool - Success.
    /// </returns>
    /// <param name='page'>
    /// Page.
    /// </param>
    /// <param name='param'>
    /// Param.
    /// </param>
    /// <param name='responseStr'>
    /// Response string.
    /// </param>
    /// <param name='status'>
    /// Status.
    /// </param>
    public bool sendURL(string page, string param, out string responseStr, out string status)
    {
        // Both out values are empty when the method returns, because the request is sent only on a
        // later frame.
        responseStr = string.Empty;
        status = string.Empty;

        //Start the thread
        queue.Enqueue(new SendRequest(page, param, ref responseStr));
        // True only means the request was queued; no network call has happened yet.
        return true;
    }

    public void Update()
    {
        // Drains the whole queue each frame, starting one coroutine per request, so several sends
        // can be in flight at once.
        while (queue.Count > 0)
        {
            SendRequest request = queue.Dequeue();
            StartCoroutine(send(request.page, request.param, request.response));
        }
    }


    protected IEnumerator send(string page, string param, string responseStr)
    {
        // page is appended to url without a separator, so it must carry its own leading slash,
        // e.g. "/addMetric.php".
        WWW www = new WWW(this.url + page, cmResearchAPI.GetBytes(param));
        yield return www;
        responseStr = www.text;
    }

    #endregion
    
        
}
