/*
 * Keeps one shared event log, created on the first call to get(), which the static methods all go
 * through. Each incoming event is checked against a priority threshold and a non-empty ID. An
 * accepted event is appended in arrival order and then handed to every registered writer, in
 * registration order, on the calling thread. Writers registered later receive only events that
 * arrive after they are added.
 */
using UnityEngine;

using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using Castle.Serialization;

//This manager is for holding events, messages and classes relating to the Central Management System

namespace Castle
{
    public class cmManager
    {
        protected LinkedList<cmEvent> eventList = new LinkedList<cmEvent>();

        protected List<cmWriter> writerList = new List<cmWriter>();
        /// <summary>
        /// An event passes when its priority's enum value is at or below this one; changing it
        /// affects only events added afterwards.
        /// </summary>
        cmEvent.EventPriority priorityThreshold = cmEvent.EventPriority.VERBOSE;

        #region -- Singleton --

        protected cmManager() { }

        protected static cmManager cm = null;

        public static cmManager get()
        {
            if (cm == null)
            {
                cm = new cmManager();
            }

            return cm;
        }
        #endregion

        /// <summary>
        /// One line per stored event, each ending in a newline; an empty log gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            foreach (cmEvent e in eventList)
            {
                str += e.ToString() + "\n";
            }
            return str;
        }

        public void addEvent(cmEvent eventItem)
        {
            // A null ID is not equal to string.Empty, so only an empty ID is rejected here.
            if (eventItem.ePriority <= priorityThreshold && eventItem.ID != string.Empty)
            {           
                eventList.AddLast(eventItem);

                // The event is stored before the writers run, so a writer that reads getEventList
                // already sees it.
                foreach (cmWriter writer in writerList)
                {
                    writer.onNewEvent(eventItem);
                }
            }
            
        }

        public void addEvent(string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
        {
            addEvent(cmEvent.makeEvent(_ID, _class, _priority, _type, _description, _value));
        }

        static public void AddEvent(cmEvent eventItem)
        {
            get().addEvent(eventItem);
        }

        static public void AddEvent(string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
        {
            AddEvent(cmEvent.makeEvent(_ID, _class, _priority, _type, _description, _value));
        }

        static public void SetPriorityThreshold(cmEvent.EventPriority priorityThreshold)
        {
            get().priorityThreshold = priorityThreshold;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller change the log.
        /// </summary>
        public LinkedList<cmEvent> getEventList()
        {
            return eventList;
        }

        /// <summary>
        /// Does not replay events already in the log to the new writer.
        /// </summary>
        public void addWriter(cmWriter writer)
        {
            writerList.Add(writer);
        }

        static public void AddWriter(cmWriter writer)
        {
            get().addWriter(writer);
        }

        static public bool HasWriter()
        {
            return get().writerList.Count > 0;
        }
    }
}
