using System;

namespace Castle
{
    /// <summary>
    /// Metric Writer. Using the castle web interface, saves all metrics directly to the online database
    /// </summary>
    public class cmWriter_WebDb : cmWriter
    {
        cmWebConnectionInterface connection;
        
        cmThreadedWebWriter write;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="cmWriter_WebDb"/> class.
        /// Assumes This Writer is the only one using the cmWeb_Connection. Auto starts connection.
        /// </summary>
        /// <param name='url'>
        /// URL.
        /// </param>
        /// <param name='applicationID'>
        /// Application ID.
        /// </param>
        /// <param name='database'>
        /// Database.
        /// </param>
        public cmWriter_WebDb(string url, string applicationID = "none", string database = "castle")
        {
            connection = cmWebConnection_ResearchAPI.makeWebConnection(url, applicationID, database);
            connection.startAuthenication("guest","guest");
        }

        public cmWriter_WebDb(cmWebConnectionInterface connection)
        {
            this.connection = connection;
        }

        public void onNewEvent(cmEvent ev)
        {
            //Init thread writer
            if (write == null)
            {
                write = cmThreadedWebWriter.makeThreadedWebWriter(connection, "/addMetric.php", string.Empty);

                //start write thread
                write.startThread();

                write.addEvent(composeMessage(ev, SessionLogManager.SessionID));
            }
            else
                write.addEvent(composeMessage(ev, SessionLogManager.SessionID));
        }

        public void onShutdown()
        {
            if (write != null)
                write.stopThread();
        }

        static string composeMessage(cmEvent ev, string sessionID)
        {
            //create writable event
            string line = "sessionID=" + sessionID + string.Empty;
            line += "&time=" + ev.SafeTime + string.Empty;
            line += "&priority=" + ev.SafePriority + string.Empty;
            line += "&id=" + ev.SafeID + string.Empty;
            line += "&type=" + ev.SafeType + string.Empty;
            line += "&description=" + ev.SafeDescription + string.Empty;
            line += "&value=" + ev.SafeValue + string.Empty;
            line += "&class=" + ev.SafeClass + string.Empty;
            line = line.Replace(" ", "%20");
            return line;
        }

     

    }
}
