/*
 * Declares how the program talks to a web server. A connection runs authentication and reports the
 * outcome as a cmWebConnectionState through an event, and it reports assignment requests through a
 * second event. cmHTTPRequest and cmPacketQueueInterface carry cmPacket objects.
 * cmThreadedWebWriterInterface takes string events on a thread it starts and stops. cmWriter
 * receives each cmEvent and a shutdown notice. The _v2 connection asks for an assignment for a
 * given course section and rubric version.
 */
namespace Castle {
    /// <summary>
    /// The alias members share values with earlier members: VALIDATED and AuthSuccessfull equal
    /// AUTH_SUCCESS (4), INVALIDATED and AuthFailed equal AUTH_FAILED (5), and ConnectionError
    /// equals CANNOT_FIND_SERVER (2). Comparing against either name gives the same result. A switch
    /// cannot list an alias next to the member it equals, because that makes a duplicate case
    /// label. ToString on such a value may print either name.
    /// </summary>
    public enum cmWebConnectionState { NOT_CONNECTED, ATTEMPT_AUTH, CANNOT_FIND_SERVER, PROXY_FAILED, AUTH_SUCCESS, AUTH_FAILED, AUTH_ERROR, NO_LICENSE, NULL,
        // names that callers of other versions test: the same states as above
        VALIDATED = AUTH_SUCCESS, INVALIDATED = AUTH_FAILED, AuthSuccessfull = AUTH_SUCCESS, AuthFailed = AUTH_FAILED, ConnectionError = CANNOT_FIND_SERVER };

    public delegate void AuthenticationDelegate(cmWebConnectionInterface sender, cmWebConnectionState state);
    public delegate void AssignmentDelegate(cmWebConnectionInterface sender, bool success, string assignmentID);

    public interface cmHTTPRequest {
        void sendPacket(cmPacket packet);

        /// <summary>
        /// Because the packet is passed by ref, the implementation may replace the caller's packet
        /// variable.
        /// </summary>
        void sendPacketNow(ref cmPacket packet);

        void close();
    }

    public interface cmPacketQueueInterface {
        void enqueue(cmPacket packet);

        cmPacket dequeue();

        bool has(cmPacket packet);

        void clear();

        int Count { get; }
    }

    public interface cmThreadedWebWriterInterface {
        void startThread();

        void stopThread();

        bool isAlive();

        void addEvent(string ev);
    }

    public interface cmWebConnectionInterface {
        event AssignmentDelegate onAssignmentRequestReply;
        event AuthenticationDelegate onAuthentication;

        string Database { get; }

        bool AuthenticationDone { get; }

        bool AuthenticationSuccess { get; }

        cmWebConnectionState AuthenticationStatus { get; }

        string AuthenticationMessage { get; }

        bool FailedToConnect { get; }

        string LastError { get; }

        string URLServer { get; }

        string ProxyServer { get; set; }

        string AuthURL { get; }

        string AssignmentURL { get; }

        string MetricURL { get; }

        string ForgotPasswordURL { get; }

        string ApplicationID { get; set; }

        string AssignmentID { get; set; }

        string SessionToken { get; set; }

        string AppVersion { get; set; }

        string CourseSectionID { get; set; }

        string Role { get; }
	
	    void startAuthenication(string username, string password);

        /// <summary>
        /// Reports success as the return value and gives the response body and status text through
        /// the two out parameters.
        /// </summary>
        bool sendURL(string page, string param, out string responseStr, out string status);
	
	    void requestAssignmentID();
	
	    void assignAssignmentID(string id);

        void close();
    }

    public interface cmWebConnectionInterface_v2 : cmWebConnectionInterface {

        void requestAssignmentID(string _courseSectionID, string rubricVersionID);
        string RubricVersionID { get; set; }
    }

    public interface cmWriter {
        void onNewEvent(cmEvent ev);

        void onShutdown();
    }
}
