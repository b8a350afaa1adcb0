/*
 * Parses saved session XML into a list of SessionLogData. The document must contain exactly one
 * castlesession element. Each sld element becomes one entry: its name attribute becomes the UID,
 * and its sdl-data children become key/value pairs. read() does no parsing itself; it only reports
 * whether a list was produced. A failed loadFromPath leaves any earlier list in place.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Castle
{
    public class SessionLogReader_CSharpXML : SessionLogReader, SessionLogReader_Local
    {
        List<SessionLogData> list;


        public SessionLogReader_CSharpXML()
        {

        }

        public bool read()
        {
            return list != null;
        }

        public List<SessionLogData> getSessionLogData()
        {
            return list;
        }

        public void loadFromPath(string path)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities that the file refers to are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                // Any load or parse exception is only logged, and list keeps its previous value,
                // which is null on a fresh reader.
                xmlDoc.Load(path);

                list = parseXML(xmlDoc);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex.Message);
            }
        }

        /// <summary>
        /// Unlike loadFromPath, this does not catch anything, so malformed XML throws to the
        /// caller.
        /// </summary>
        public void loadValue(string xmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlString);

            list = parseXML(xmlDoc);
        }



        protected List<SessionLogData> parseXML(XmlDocument xmlDoc)
        {
            List<SessionLogData> list = new List<SessionLogData>();

            XmlNodeList root = xmlDoc.GetElementsByTagName("castlesession");
            // Zero castlesession elements, or more than one, give null, which read() reports as
            // failure.
            if (root.Count != 1)
            {
                return null;
            }
            else
            {
                // This searches the whole document, so sld elements at any depth are collected,
                // not only children of the root.
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("sld");
                foreach (XmlNode node in nodeList)
                {
                    list.Add(readSLD(node));
                }
            }

            return list;
        }

        protected SessionLogData readSLD(XmlNode node)
        {
            SessionLogData data = new SessionLogData();

            XmlAttributeCollection atts = node.Attributes;

            // Attributes other than name are ignored. Without a name, the UID stays empty.
            foreach (XmlAttribute a in atts)
            {
                switch (a.Name)
                {
                    case "name":
                        data.sessionLogUID = a.Value;
                        break;
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "sdl-data")
                {
                    string key = string.Empty;
                    foreach (XmlAttribute a in child.Attributes)
                    {
                        switch (a.Name)
                        {
                            case "key":
                                // A child without a key attribute is stored under the empty
                                // string.
                                key = a.Value;
                                break;
                        }
                    }
                    string value = child.InnerText;
                    // Add throws on a key repeated within one sld. In loadFromPath that aborts the
                    // whole parse and is logged.
                    data.data.Add(key, value);
                }
            }

            return data;
        }

       
    }
}
