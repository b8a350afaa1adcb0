/*
 * Groups a titled list of progress-bar entries, with its own completed, hidden and locked flags.
 * Entries starts as an empty list, so it is never null after construction.
 */
using System.Collections.Generic;

namespace ProgressBar
{
    public class Section
    {
        public string UID;
        public string Name;
        public string Resource;
        public bool Completed;
        public bool Hidden;
        public bool Locked;
        public List<Entry> Entries = new List<Entry>();

        public Section()
        { }
        public Section(string uid, string resource, string name, bool completed, bool hidden, bool locked)
        {
            this.UID = uid;
            this.Resource = resource;
            this.Name = name;
            this.Completed = completed;
            this.Hidden = hidden;
            this.Locked = locked;
        }
    }
}
