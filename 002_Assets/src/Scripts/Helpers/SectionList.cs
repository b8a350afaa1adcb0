/*
 * Holds the ordered list of progress-bar sections.
 */
using System.Collections.Generic;

namespace ProgressBar
{
    public class SectionList
    {
        public List<Section> Sections = new List<Section>();

        public SectionList()
        { }
    }
}
