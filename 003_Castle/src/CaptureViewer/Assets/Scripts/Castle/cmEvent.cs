/*
 * Records one logged event: priority, class, instance kind, id, description, value, access and a
 * timestamp. Events are created through makeEvent, which stamps the local current time. Callers
 * read the fields either raw or through the Safe* getters, which turn ampersands and quotes into
 * %amp% and %quot% placeholders via SafeRegex. For XML, the DateTime field is skipped and the time
 * travels as the eTime string, whose setter parses it back. The parameterless constructor lets a
 * serializer create an empty instance before filling the fields.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using System.Text.RegularExpressions;
using Castle.Serialization;

namespace Castle
{
    public class cmEvent : iSerializable
    {
        public enum EventPriority
        {
            /// <summary>
            /// Every name after VERBOSE shares MID's value, so parsing any of those names yields
            /// MID.
            /// </summary>
            HIGH, MID, LOW, NOTICE, VERBOSE,
            // names that callers of other versions use
            MEDIUM = MID, MED = MID, NORMAL = MID, Normal = MID, DEFAULT = MID, STANDARD = MID
        }

        public enum EventClass
        {
            APP_ERROR, APP_WARNING, APP_LOG, USER_ACTION, USER_CHOICE, DATA, USER_PROGRESS, EDIT_COMMENT,
            ACTION, ACTIVITY, AssessmentData, CONTENT, Knowledge_X10_Data, MULTIPLECHOICE, NAVIGATION, STAT
        }

        public enum EventInstance
        {
            INSTANCE, BEGIN, END, CUMULATIVE,
            ANSWER_CHOSEN, COMPLETE, Descriptive, INITIALIZE, NONE, NumberOfAttempts_Custom6, SINGLE, UNKOWN, SUCCESS
        }

        public enum EventAccess
        {
            PUBLIC, PRIVATE
        }

        public EventPriority ePriority;
        public string eID;
        public EventClass eClass;
        public EventInstance eType;
        public string eDescription;
        public string eValue;
        /// <summary>
        /// Excluded from XML because eTime carries the time as formatted text instead.
        /// </summary>
        [XmlIgnore]
        public DateTime eTime_original;

        public EventAccess eAccess;

        public cmEvent() {}

        /// <summary>
        /// Protected, so outside code creates events through makeEvent, which supplies the
        /// timestamp; access defaults to PUBLIC.
        /// </summary>
        protected cmEvent(string _ID, EventClass _class, EventPriority _priority, EventInstance _type, string _description, string _value, DateTime _time, EventAccess _access = EventAccess.PUBLIC)
        {
            eID = _ID;
            eClass = _class;
            ePriority = _priority;
            eType = _type;
            eDescription = _description;
            eValue = _value;
            eTime_original = _time;
            eAccess = _access;
        }

        public static cmEvent makeEvent(string _ID, EventClass _class, EventPriority _priority, EventInstance _type, string _description, string _value, EventAccess access = EventAccess.PUBLIC)
        {
            // Stamps local time from DateTime.Now rather than UTC.
            cmEvent temp = new cmEvent(_ID,_class, _priority,_type, _description, _value, System.DateTime.Now,access);

            return temp;
        }

        public override string ToString()
        {
            // Builds one comma-separated line in the order time, priority, class, type, id, value,
            // description, with the time at whole-second precision. Fields are inserted as they
            // are, so a comma inside value or description appears as an extra column.
            return eTime_original.ToString("yyyy-MM-dd HH:mm:ss") + "," + Priority + ", " + eClass.ToString() + ", " + eType.ToString() + ", " + eID + ", " + eValue + ", " + eDescription;
        }


        #region -- Unsafe Getters(Faster) --
        /// <summary>
        /// Not safe to use for user inputs becasue it doesn't contain safety layaers.
        /// </summary>  
        /// 
        public string Priority
        {
            // Several enum names share MID's value, so ToString alone could return one of the
            // aliases such as NORMAL; the explicit check always yields "MID".
            get { return ePriority == EventPriority.MID ? "MID" : ePriority.ToString(); }
        }

        public string ID
        {
            get { return eID; }
        }

        public string Class
        {
            get { return eClass.ToString(); }
        }

        public string Type
        {
            get { return eType.ToString(); }
        }

        public string Description
        {
            get { return eDescription; }
        }

        public string Value
        {
            get { return eValue; }
        }

        public string Time
        { 
            get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        public string Access
        {
            get { return eAccess.ToString(); }
        }

        public System.DateTime FullTime
        {
            get { return eTime_original; }
        }
        #endregion

        #region -- Safe Getters(Slower) --

        public string SafePriority
        {
            get { return SafeRegex(Priority); }
        }

        public string SafeID
        {
            get { return SafeRegex(eID); }
        }

        public string SafeClass
        {
            get { return SafeRegex(eClass.ToString()); }
        }

        public string SafeType
        {
            get { return SafeRegex(eType.ToString()); }
        }

        public string SafeDescription
        {
            // A null eDescription, which a parameterless-constructed event can have, makes
            // Regex.Replace throw ArgumentNullException; SafeID and SafeValue behave the same way.
            get { return SafeRegex(eDescription); }
        }

        public string SafeValue
        {
            get { return SafeRegex(eValue); }
        }

        public string SafeTime
        {
            // Not passed through SafeRegex, because the fixed date format contains no ampersands
            // or quotes.
            get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        public string SafeAccess
        {
            get { return SafeRegex(eAccess.ToString()); }
        }
        #endregion

        #region -- SafeRegex functions (static)--

        protected static string SafeRegex(string str)
        {
            // Ampersands are replaced first, then quotes: a&"b becomes a%amp%%quot%b. Neither
            // replacement contains & or a quote, so no text is rewritten twice.
            return ReplaceQuote(ReplaceAmpersand(str));
        }

        protected static string ReplaceAmpersand(string str)
        {
            return Regex.Replace(str, "[\\&]", "%amp%");
        }


        protected static string ReplaceQuote(string str)
        {
            return Regex.Replace(str, "['\"]", "%quot%");
        }

        protected static string ReplaceNewLine(string str)
        {
            // Not called by SafeRegex, so newlines pass through the Safe getters unchanged.
            return Regex.Replace(str, "[\n]", "%newline%");
        }
        #endregion
        

        // FOR CLEAN XML SERIALIZATION
        public string eTime
        {
            // Fractional seconds are dropped, so an event read back from XML keeps only
            // whole-second time.
            get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
            set 
            {
                // TryParse uses the current culture. If it cannot read the string, or the string
                // is null, the current time is used instead and the load does not fail.
                if (!DateTime.TryParse(value, out eTime_original))
                {
                    eTime_original = System.DateTime.Now;
                }
            }
        }
    }
}
