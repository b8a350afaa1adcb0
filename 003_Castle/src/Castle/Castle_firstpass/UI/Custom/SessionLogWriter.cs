/*
 * Declares writers that take a list of session log data; the local variant saves to a path.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle;

namespace Castle {
    public interface SessionLogWriter {
        void write(List<SessionLogData> data);
    }

    public interface SessionLogWriter_Local : SessionLogWriter {
        void saveToPath(string path);
    }
}
