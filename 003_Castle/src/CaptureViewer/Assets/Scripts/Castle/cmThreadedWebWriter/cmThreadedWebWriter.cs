/*
 * Forwards every interface call to an inner writer. The constructor builds that inner writer
 * through the threaded standalone factory, so callers get a thread-backed writer through
 * makeThreadedWebWriter.
 */
using UnityEngine;

namespace Castle
{
    public class cmThreadedWebWriter : cmThreadedWebWriterInterface
    {    
        protected cmThreadedWebWriterInterface inst;

        protected cmThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams)
        {
            inst = cmThreadedWebWriter_Standalone.makeThreadedWebWriter(connect,url,urlParams);
        }

        /// <summary>
        /// With the default empty urlParams, each event is sent with a leading "&amp;", as in
        /// "&amp;b=2".
        /// </summary>
        public static cmThreadedWebWriter makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            return new cmThreadedWebWriter(connect,url,urlParams);
        }
                
        public void startThread()
        {
            inst.startThread();
        }

        public void stopThread()
        {
            inst.stopThread();
        }

        public bool isAlive()
        {
            return inst.isAlive();
        }

        public void addEvent(string ev)
        {
            inst.addEvent(ev);
        }
    }
}
