/*
 * Serializable settings for the list selection view: the XML layout paths for the view and for
 * each item button, and the name length above which button captions are truncated. The default
 * constructor fills in the stock layout paths.
 */
using System.Xml.Serialization;

namespace CyleTia.Configuration {
    [XmlType("CyleTia.Configuration.ListSelectionViewConfiguration")]
    public class ListSelectionViewConfiguration : ProjectConfiguration {
        public string ButtonXMLPath;
        public string ViewXMLPath;

        public int TruncuateNamesLongerThan = 45;

        public ListSelectionViewConfiguration() : base ("ListSelectionViewConfiguration") {
            ButtonXMLPath = "BookEditor/Resources/Layouts/SelectionView/SelectionButton.xml";
            ViewXMLPath = "BookEditor/Resources/Layouts/SelectionView/SelectionView.xml";
        }

        public ListSelectionViewConfiguration(string buttonXMLPath, string viewXMLPath) : base("ListSelectionViewConfiguration"){
            ButtonXMLPath = buttonXMLPath;
            ViewXMLPath = viewXMLPath;
        }
    }
}
