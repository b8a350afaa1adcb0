/*
 * Sends events to a web address from a background thread in producer-consumer style. addEvent
 * queues each event under writeMutex and signals wake. fullWrite first waits for the connection to
 * authenticate. It then sends at most one queued event per pass through connect.sendURL and
 * rereads the alive flag under aliveMutex after each pass. Calls must follow startThread,
 * addEvent, then stopThread: addEvent drops events while the flag is false. After stopThread the
 * loop ends, the remaining queue is flushed and the thread returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Castle
{
    public class cmThreadedWebWriter_Standalone : cmThreadedWebWriterInterface
    {
        protected Thread writeThread;
        /// <summary>
        /// Guarded by aliveMutex; the writer thread rereads it after every pass, so a stop takes
        /// effect once the current send returns.
        /// </summary>
        protected bool alive;
        protected cmWebConnectionInterface connect;
        private Mutex writeMutex = new Mutex(false);
        private Mutex aliveMutex = new Mutex(false);
        private AutoResetEvent wake = new AutoResetEvent(false); // in place of Thread.Suspend/Resume, which .NET 10 does not support
        protected string url = string.Empty;
        protected string urlParams = string.Empty;
        /// <summary>
        /// Pending query strings shared by addEvent callers and the writer thread, guarded by
        /// writeMutex.
        /// </summary>
        protected Queue<string> evQueue = new Queue<string>();

        protected cmThreadedWebWriter_Standalone(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            this.url = url;
            this.urlParams = urlParams;
            this.connect = connect;
        }

        public static cmThreadedWebWriter_Standalone makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            return new cmThreadedWebWriter_Standalone(connect, url, urlParams);
        }

        /// <summary>
        /// A second call reuses the same Thread object, and Thread.Start then throws
        /// ThreadStateException, so start the writer only once.
        /// </summary>
        public void startThread()
        {
            if (writeThread == null)
            {
                writeThread = new Thread(new ThreadStart(fullWrite));
                writeThread.IsBackground = true; // on .NET 10 a foreground thread that never ends keeps the program from ending
            }
                    
            alive = true;
            writeThread.Start();
        }

        /// <summary>
        /// Only clears the flag; the writer thread finishes its pass, flushes what is queued and
        /// then ends.
        /// </summary>
        public void stopThread()
        {
            aliveMutex.WaitOne();
            alive = false;
            aliveMutex.ReleaseMutex();
        }

        public bool isAlive()
        {
            aliveMutex.WaitOne();        
            bool t = alive;
            aliveMutex.ReleaseMutex();
            return t;
        }

        /// <summary>
        /// Events added before startThread or after stopThread are logged and dropped. Each enqueue
        /// signals wake so that a thread still waiting for authentication rechecks it.
        /// </summary>
        public void addEvent(string ev)
        {        
            if (isAlive())
            { 
                writeMutex.WaitOne();
                evQueue.Enqueue(ev);
                wake.Set();
                writeMutex.ReleaseMutex();
            }
            else
            {
                Debug.LogWarning("\tcmWriter_WebDb web write event - THREAD DEAD!");
            }
        }

        protected void fullWrite()
        {
            // The condition is rechecked only when addEvent signals wake, so if authentication is
            // not done at start, sending begins with the first event added after it completes.
            while (!connect.AuthenticationDone)
            {
                wake.WaitOne();
            }
            aliveMutex.WaitOne();
            bool t = alive;
            aliveMutex.ReleaseMutex();
            // The network call runs outside writeMutex, so addEvent is not blocked while a send is
            // in progress; with an empty queue, Thread.Sleep(0) only yields and the loop keeps
            // polling.
            while (t)
            {
                string sendurlParams = string.Empty;
                writeMutex.WaitOne();

                if (evQueue.Count > 0)
                {
                    sendurlParams = evQueue.Dequeue();
                }
                
                writeMutex.ReleaseMutex();

                if (sendurlParams != null && sendurlParams != string.Empty)
                {
                    string status;
                    string response;
                    // An event dequeued while SessionLogManager.SessionID is "None" is logged and
                    // not sent again.
                    if (SessionLogManager.SessionID != "None")
                    {
                        // The event is joined to the fixed parameters with "&": urlParams "a=1"
                        // and event "b=2" give "a=1&b=2".
                        connect.sendURL(url, urlParams + "&" + sendurlParams, out response, out status);
                    }
                    else
                    {
                        Debug.LogWarning("cmWriter_WebDb cannot write because SessionID is not set");
                    }
                }
                Thread.Sleep(0);
                aliveMutex.WaitOne();
                t = alive;
                aliveMutex.ReleaseMutex();
            }
            
            // Force pumping through remaining events
            writeMutex.WaitOne();
            // This runs once alive is false, when addEvent no longer queues anything; unlike the
            // main loop, it skips events without logging while SessionID is "None".
            while (evQueue.Count > 0)
            {
                string sendurlParams = evQueue.Dequeue();

                string status;
                string response;
                if (SessionLogManager.SessionID != "None")
                {
                    connect.sendURL(url, urlParams + "&" + sendurlParams, out response, out status);
                }
            }
            writeMutex.ReleaseMutex();

            Debug.LogError("cmWriter_WebDb fullWrite DONE!");        
        }
    }
}
