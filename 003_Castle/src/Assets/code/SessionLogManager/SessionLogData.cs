/*
 * Carries one session log's saved state: the UID that routes it back to the matching log on load,
 * plus string key/value pairs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Castle
{
    public class SessionLogData
    {
        public string sessionLogUID;
        public Dictionary<string, string> data = new Dictionary<string, string>();

        public SessionLogData(SessionLog logger)
        {
            sessionLogUID = logger.getSessionLogUID();
        }

        public SessionLogData(string sessionLogUID)
        {
            this.sessionLogUID = sessionLogUID;
        }

        /// <summary>
        /// Used by the XML reader, which fills the UID from the sld element's name attribute.
        /// </summary>
        public SessionLogData()
        {
            sessionLogUID = string.Empty;
        }
    }
}
