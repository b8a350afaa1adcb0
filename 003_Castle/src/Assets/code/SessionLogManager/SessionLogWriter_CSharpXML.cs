/*
 * Serializes SessionLogData entries into the XML form the reader parses. The document starts with
 * a declaration and a castlesession root, and each entry becomes an sld element with sdl-data
 * children. Call write once per instance. A second call would append a second root, which
 * XmlDocument rejects.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Castle
{
    public class SessionLogWriter_CSharpXML : SessionLogWriter, SessionLogWriter_Local
    {
        protected XmlDocument xmlDoc;

        public SessionLogWriter_CSharpXML()
        {
            xmlDoc = new XmlDocument();

            // Creates the XML declaration that heads the saved file.
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", null);
            xmlDoc.AppendChild(docNode);
        }

        public void write(List<SessionLogData> data)
        {
            XmlNode node;

            node = xmlDoc.CreateNode(XmlNodeType.Element, "castlesession", null);
            xmlDoc.AppendChild(node);

            foreach (SessionLogData sld in data)
            {
                writeSLD(node, sld);
            }
        }
        public void saveToPath(string path)
        {
            xmlDoc.Save(path);
        }

        public string getValue()
        {
            return xmlDoc.OuterXml;
        }

        #region protected member methods
        protected XmlNode writeSLD(XmlNode parent, SessionLogData data)
        {
            XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "sld", null);
            parent.AppendChild(node);

            // The UID is stored in the name attribute, which the reader maps back to
            // sessionLogUID.
            XmlAttribute a = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            a.Value = data.sessionLogUID;
            node.Attributes.Append(a);

            foreach (KeyValuePair<string, string> pair in data.data)
            {
                XmlNode dataNode = xmlDoc.CreateNode(XmlNodeType.Element, "sdl-data", null);

                XmlAttribute dataName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "key", null);
                dataName.Value = pair.Key;
                dataNode.Attributes.Append(dataName);

                // InnerText escapes markup characters, so values with '<' or '&' read back
                // unchanged.
                dataNode.InnerText = pair.Value;
                node.AppendChild(dataNode);
            }
            return node;
        }
        #endregion
    }
}
