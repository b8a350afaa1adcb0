/*
 * Base for objects that a dtManager can own: it stores the manager and a string uid, and getUID
 * and setUID go through the virtual UID property, so subclass overrides such as dtFont's apply.
 */
using System.Xml.Serialization;

namespace Castle
{
    public class dtManagedObject
        : dtObject
    {
        public dtManagedObject()
        { }

        /// <summary>
        /// UID is assigned through the virtual property, so a subclass override runs here, before
        /// the subclass constructor body.
        /// </summary>
        protected dtManagedObject(dtManager manager, string uid)
        {
            this.manager = manager;
            UID = uid;
        }

        protected dtManager manager;
        public virtual string UID
        {
            get
            {
                return uid;
            }
            set
            {
                if (value != uid)
                {
                    uid = value;
                }
            }
        }

        protected string uid = string.Empty;

        /// <summary>
        /// XmlSerializer skips this property.
        /// </summary>
        [XmlIgnore]
        public dtManager Manager
        {
            get { return manager; }
        }

        public string getUID()
        {
            return UID;
        }

        public void setUID(string newUID)
        {
            UID = newUID;
        }
    }
}
