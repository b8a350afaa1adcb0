/*
 * Declares readers that return session log data after read; the local variant first loads from a
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle;

namespace Castle {
    public interface SessionLogReader {
        bool read();

        List<SessionLogData> getSessionLogData();
    }

    public interface SessionLogReader_Local : SessionLogReader {
        void loadFromPath(string path);
    }
}
