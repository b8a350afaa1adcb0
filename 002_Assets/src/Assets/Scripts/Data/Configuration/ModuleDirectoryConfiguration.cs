using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Castle;

namespace CyleTia.Configuration
{
    public class ModuleDirectoryConfiguration
    {
        public bool InitializeWithDefaultXMLStub = false;
        /// <summary>
        /// The name of the Xml file stub to load at the Filepath - without the directory prefix - without .xml
        /// </summary>
        public string DefaultXMLStub;
        public DirectoryConfiguration DirectoryConfig;
    }
}
