/*
 * Holds the server type, API version and service URLs as public fields, and saves or loads them as
 * an XML file through XmlSerializer, which maps each public field to an element.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Castle
{
    public class cmConfiguration
    {
        public const string CONF_NAME = "server.conf";
        public enum ServerType
        {
            SABLEv2, SABLEv1, SABLE, RESEARCH, 
            WEB_SABLE = SABLEv2, // the default of CastleSetup; its callers need a SABLEv2 connection
        }
        public ServerType Server;
        public string ApiVersion;
        public string ServerURL; 
        public string AuthenticationURL;
        public string AssignmentURL;
        public string MetricURL;
        public string ForgotPasswordURL;
        public string ProxyURL;
        public string DataSaveURL;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build the object when
        /// reading.
        /// </summary>
        public cmConfiguration()
        {
        }

        /// <summary>
        /// Creates or overwrites the file at path; the result is true whenever the call returns,
        /// because errors surface as exceptions.
        /// </summary>
        public static bool Write(string path, cmConfiguration conf)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(cmConfiguration));
            StreamWriter wr = new StreamWriter(path);
            serializer.Serialize(wr, conf);

            wr.Close();

            return true;
        }

        public static bool Read(string path, out cmConfiguration conf)
        {
            conf = null;
            bool success = false;

            XmlSerializer serializer = new XmlSerializer(typeof(cmConfiguration));
            StreamReader wr = new StreamReader(path);
            XmlTextReader xmlReader = new XmlTextReader(wr);
            // With no resolver, external entities and DTDs named in the file are not fetched.
            xmlReader.XmlResolver = null;
            // CanDeserialize checks the root element against this type; on a mismatch conf stays
            // null and false is returned.
            if (serializer.CanDeserialize(xmlReader))
            {
                conf = (cmConfiguration)serializer.Deserialize(xmlReader);
                success = true;
            }
            wr.Close();
            return success;
        }
    }
}
