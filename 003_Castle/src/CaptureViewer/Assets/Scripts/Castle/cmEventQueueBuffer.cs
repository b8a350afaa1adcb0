/*
 * Double-buffers events between threads. Producers append to a queue under a mutex, and
 * addToBuffer moves the whole queue into a sending list in one step and then locks that batch. The
 * caller reads the batch with getBuffer and then ends it with clearBuffer once it is sent, or with
 * returnBufferToQueue if it is not.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

namespace Castle
{
    /// <summary>
    /// This class works as intermidiary when reading the event List in cmManager to make it threadsafe without decreasing performance.
    /// </summary>
    public class cmEventQueueBuffer
    {
        /// <summary>
        /// Set while a batch is out; addToBuffer does nothing until clearBuffer or
        /// returnBufferToQueue resets it, so a batch is not merged with newer events.
        /// </summary>
        protected bool preventBufferWrite = false;

        protected List<cmEvent> evList = new List<cmEvent>();
        protected List<cmEvent> evSendingList = new List<cmEvent>();
        protected Mutex evListLock = new Mutex(); // When accesing evList, it needs to be locked by mutex.

        public cmEventQueueBuffer() { }

        public void addToQueue(List<cmEvent> ev)
        {
            evListLock.WaitOne();
            evList.AddRange(ev);
            evListLock.ReleaseMutex();
        }

        public void addToBuffer()
        {
            evListLock.WaitOne();
            if (!preventBufferWrite)
            {
                preventBufferWrite = true;
                evSendingList.AddRange(evList);
                evList.Clear();
                Debug.Log("evLinst: " + evList.Count);
            }
            evListLock.ReleaseMutex();
        }

        /// <summary>
        /// Puts an unsent batch back behind the events queued meanwhile: with A and B buffered and
        /// C added later, the queue becomes C, A, B.
        /// </summary>
        public void returnBufferToQueue()
        {
            evListLock.WaitOne();
            evList.AddRange(evSendingList);
            evSendingList.Clear();
            preventBufferWrite = false;
            evListLock.ReleaseMutex();
        }

        /// <summary>
        /// Drops the batch once it is sent and lets the next addToBuffer take a new one.
        /// </summary>
        public void clearBuffer()
        {
            evListLock.WaitOne();
            evSendingList.Clear();
            preventBufferWrite = false;
            evListLock.ReleaseMutex();
        }

        public List<cmEvent> getBuffer()
        {
            return evSendingList;
        }   
    }
}
