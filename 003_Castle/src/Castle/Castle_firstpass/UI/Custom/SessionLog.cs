/*
 * Declares an object that registers a session log and has a UID and get/set session data.
 */
using Castle;

namespace Castle {
    public interface SessionLog {
        void registerSessionLog();

        string getSessionLogUID();

        SessionLogData getSessionData();

        void setSessionData(SessionLogData data);
    }

}
