/*
 * Serializes a section's entries as an Entries element of Entry items and gives them to the
 * container base as its units.
 */
using Castle;
using WelreRia;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CyleTia.References
{
    [XmlTypeAttribute("CyleTia.References.Section")]
    public class Section : ContainerModel
    {
        [XmlArray("Entries")]
        [XmlArrayItem("Entry", typeof(Entry))]
        public virtual List<Entry> Entries
        {
            get
            {
                return _entries;
            }
            set
            {
                // The list is stored, then the base container is cleared and each entry added
                // again, so both stay in step; a null value throws at the foreach.
                _entries = value;
                clear();
                foreach (Entry entry in _entries)
                {
                    add(entry);
                }
            }
        }
        [XmlIgnore()]
        public override IList<iUnitModel> Units
        {
            get
            {
                // A read-only snapshot: later changes to _entries do not show in it.
                return _entries.Cast<iUnitModel>().ToList().AsReadOnly();
            }
        }
        protected List<Entry> _entries = new List<Entry>();
    }
}
