/*
 * Base for reference modules whose content is a list of sections, exposed as containers and as the
 * first section's entries.
 */
using Castle;
using WelreRia;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CyleTia.References
{
    public abstract class Reference : ModuleModel, iReference
    {
        [XmlIgnore()]
        public override IList<ContainerModel> Containers
        {
            get
            {
                // Read from the protected sections field, not the abstract Sections property; the
                // result is a read-only copy.
                return sections.Cast<ContainerModel>().ToList().AsReadOnly();
            }
        }
        [XmlIgnore()]
        public IList<iPage> iEntries
        {
            get
            {
                // Only the first section is used; with no sections an empty list is returned.
                if (Sections.Count > 0)
                {
                    return Sections[0].Entries.Cast<iPage>().ToList();
                }
                return new List<iPage>();
            }
        }

        protected List<Section> sections = new List<Section>();
        public abstract List<Section> Sections { get; set; }
    }
}
