/*
 * Converts objects to and from XML with XmlSerializer, as nodes, strings, files on disk or text
 * assets fetched from caResourcePool. Every read and write gets its serializer from getXMLWriter,
 * which builds one per requested type with KnownTypesArray as extra types and caches it. The
 * readers are layered: deserialize with a mode picks the file or resource reader, and the resource
 * reader passes the asset text to deserializeString. Failures the readers detect are logged
 * through Debug and give null or the type's default value.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using Castle.Serialization;
using UnityEngine;

namespace Castle.Utilities
{
    public static class cauSerializer
    {
        //use this, it gets populated when called
        static Type[] _KnownTypesArray = null;
        /// <summary>
        /// Built on first read and then kept: every loaded assembly is scanned for classes
        /// assignable to iSerializable. An assembly whose GetTypes throws is logged and skipped, so
        /// its types are left out rather than failing the whole list. Assemblies loaded after the
        /// first read are not scanned.
        /// </summary>
        public static Type[] KnownTypesArray {
            get {
                if(_KnownTypesArray == null)
                {
                    List<Type> temp = new List<Type>();
                    foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
                        try {
                            Type[] assemblyTypes = assembly.GetTypes();
                            foreach (Type type in assemblyTypes) {
                                if (typeof(Castle.Serialization.iSerializable).IsAssignableFrom(type) && type.IsClass ) {
                                            temp.Add(type);
                                }
                            }
                        } catch (Exception ex) {
                            Debug.LogException(ex);
                        }
                    }

                    _KnownTypesArray = temp.ToArray();
                }
                return _KnownTypesArray;
            }
        }

        /// <summary>
        /// Returns a renamed copy of start: start is deep-imported into a fresh XmlDocument, so the
        /// caller's node is left untouched, and its children and attributes are moved into a new
        /// element named returnNodeName. The result belongs to that fresh document but is not
        /// appended to it.
        /// </summary>
        public static XmlNode convertNodeName(XmlNode start, string returnNodeName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement retElem = doc.CreateElement(returnNodeName);
            start = doc.ImportNode(start, true);
            // Always takes index 0 because each removal shifts the remaining children down; the
            // attribute loop below works the same way.
            while (start.ChildNodes.Count > 0)
            {
                XmlNode node = start.ChildNodes[0];
                start.RemoveChild(node);
                retElem.AppendChild(node);
            }
            while (start.Attributes.Count > 0)
            {
                XmlAttribute attrib = start.Attributes[0];
                start.Attributes.Remove(attrib);
                retElem.Attributes.Append(attrib);
            }
            return retElem;
        }

        private static Dictionary<Type, XmlSerializer> XmlSerializerCache = new Dictionary<Type, XmlSerializer>();
        /// <summary>
        /// One XmlSerializer per type, created on first request and reused afterwards; the first
        /// call for any type also triggers the KnownTypesArray scan.
        /// </summary>
        private static XmlSerializer getXMLWriter(Type t) {

            if (!XmlSerializerCache.ContainsKey(t)) {
                XmlSerializerCache[t] = new XmlSerializer(t, KnownTypesArray);
            }
            return XmlSerializerCache[t];
        }
        public static XmlNode serialize(object obj, Type t, List<Type> knownTypes = null) {
            XmlDocument doc = new XmlDocument();
            return serialize(doc, obj, t, knownTypes);
        }
        public static XmlNode serialize(XmlDocument doc, object obj, Type t, List<Type> knownTypes = null) {
            XmlSerializer serializer = getXMLWriter(t);
            // The writer appends the serialized element to doc and the first child of doc is
            // returned; for a fresh document that is the new root, but if doc already has a child,
            // that earlier node comes back instead.
            using (XmlWriter writer = doc.CreateNavigator().AppendChild())
            {
                serializer.Serialize(writer, obj);
                writer.Flush();
                writer.Close();
            }
            return doc.ChildNodes[0];
        }

        public static XmlNode serialize<T>(XmlDocument doc, T obj, List<Type> knownTypes = null)
        {
            // Objects that track save time get the current local time stamped as a string before
            // writing, so the stored value belongs to this serialization.
            if (obj is iSerializableDated)
            {
                ((iSerializableDated)obj).LastSerializationDateTime = System.DateTime.Now.ToString();
            }
            // The serializer is chosen by the static type T, not the runtime type of obj, so a
            // derived object passed as its base type goes through the base type's serializer and
            // its known types.
            XmlSerializer serializer = getXMLWriter(typeof( T ) );

            using (XmlWriter writer = doc.CreateNavigator().AppendChild())
            {
                serializer.Serialize(writer, obj);
                writer.Flush();
                writer.Close();
            }
            return doc.ChildNodes[0];
        }
        public static XmlNode serialize<T>(T obj, List<Type> knownTypes = null)
        {
            return serialize(new XmlDocument(), obj, knownTypes);
        }

        /// <summary>
        /// Create an instance of the specified type from an XML node/document
        /// </summary>
        public static object deserialize(Type type, XmlNode node, List<Type> knownTypes = null)
        {
            object retVal = null; 
            var serializer = getXMLWriter(type);
            XmlNodeReader reader = new XmlNodeReader(node);
            if (serializer.CanDeserialize(reader))
            {
                retVal = serializer.Deserialize(reader);
            }
            else
            {
                try
                {
                    retVal = serializer.Deserialize(reader); //create exception to get error handling before error
                }
                catch(System.Exception ex)
                { 
                    Debug.LogError("attempting to deserialize to type: "+type.ToString()+" exception: "+(ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
                Debug.LogError("cannot deserialize: " + node.OuterXml);
            }
            // init runs only after a read that returned an object, and only when the requested
            // type, not the object's runtime type, implements iSerializableInitialize.
            if (retVal != null && typeof(iSerializableInitialize).IsAssignableFrom(type))
            {
                ((iSerializableInitialize)retVal).init();
            }
            return retVal;
        }

        /// <summary>
        /// Unlike the Type overload, this one never calls init and makes no read attempt when
        /// CanDeserialize fails; it only logs the node and returns default(T).
        /// </summary>
        public static T deserialize<T>(XmlNode node, List<Type> knownTypes = null)
        {
            T retVal = default(T); 
            var serializer2 = getXMLWriter(typeof(T));
            var reader = new XmlNodeReader(node);
            if (serializer2.CanDeserialize(reader))
            {
                retVal = (T)serializer2.Deserialize(reader);
            }
            else
            {
                Debug.LogError("cannot deserialize: " + node.OuterXml);
            }
            return retVal;
        }

        public static string serializeString<T>(T value, List<Type> knownTypes = null)
        {
            // A null value yields null rather than an empty document.
            if (value == null) { return null; }
            XmlSerializer serializer = getXMLWriter(typeof(T));
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Encoding = new UnicodeEncoding(false, false); // no BOM in a .NET string
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;
            using (StringWriter stringWriter = new StringWriter()) {
                using(XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings))
                {
                    serializer.Serialize(xmlWriter, value);
                }
                return stringWriter.ToString();
            }
        }

        public static T deserializeString<T>(string xml, List<Type> knownTypes = null)
        {
            // Null or empty input returns default(T) without logging.
            if (string.IsNullOrEmpty(xml))
                return default(T);


            XmlSerializer serializer = getXMLWriter(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings();

            using (var stringReader = new System.IO.StringReader(xml)) {
                using (var xmlReader = XmlReader.Create(stringReader, settings)) {
                    try {
                        return (T)serializer.Deserialize(xmlReader);
                    } catch (Exception) {
                        // On failure only the CanDeserialize result for the reader at its failing
                        // position is logged, and default(T) is returned below.
                        Debug.LogError(serializer.CanDeserialize(xmlReader));
                    }
                }
            }
            return default(T);
        }


        private static void UnknownElement(object sender, XmlElementEventArgs e) {
            Debug.LogError(e.Element.Name + " : " + e.LineNumber + ", " + e.LinePosition);
        }

        private static void UnknownAttribute(object sender, XmlAttributeEventArgs e) {
            Debug.LogError(e.Attr.Name + ": " + e.Attr.InnerText + " : " + e.LineNumber + ", " + e.LinePosition + "\n" + e.Attr.SchemaInfo);
        }

        private static void UnknownNode(object sender, XmlNodeEventArgs e) {
            Debug.LogError(e.Name + " : " + e.LineNumber + ", " + e.LinePosition);
        }

        private static void UnreferencedObject(object sender, UnreferencedObjectEventArgs e) {
            Debug.LogError(e.UnreferencedObject.GetType() + " : " + e.UnreferencedId);
        }


        //from file / resources helpers----------------------------------------
        public enum DeserializeMode { FromFile, FromResources, File = FromFile, Project = FromFile, INCLUDE_EDITOR = FromFile, Resource = FromResources, EXCLUDE_EDITOR = FromResources } // File/Project/INCLUDE_EDITOR: the saved file at the path; Resource/EXCLUDE_EDITOR: the shipped resource

        public static void serializeToFile<T>(T obj, string path, List<Type> knownTypes = null, bool createPathToFile = false, bool refreshAssetDatabase = true)
        {
            // The directory is created only when createPathToFile is set; otherwise a missing
            // folder makes Save throw.
            if (createPathToFile && !Directory.Exists( Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            // The object is serialized into a fresh document, so the saved file holds only this
            // object.
            XmlNode xml = serialize(obj,knownTypes);
            xml.OwnerDocument.Save(path);
        }

        public static void writeToFile(System.Xml.XmlNode node, string path, bool createPathToFile = false, bool refreshAssetDatabase=true) {
            if (createPathToFile && !Directory.Exists( Path.GetDirectoryName(path))) {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            // Saves the whole document that owns node, not just node itself, so any other content
            // of that document is written too.
            node.OwnerDocument.Save(path);
        }

        public static T deserialize<T>(DeserializeMode mode, string path, List<Type> knownTypes = null) {
            // The alias names share the two underlying values, so only FromFile and FromResources
            // reach a reader; any other cast value returns default(T).
            if (mode == DeserializeMode.FromFile) {
                return deserializeFromFile<T>(path,knownTypes);
            } else if (mode == DeserializeMode.FromResources) {
                return deserializeFromResources<T>(path, knownTypes);
            }
            return default(T);
        }

        public static T deserializeFromFile<T>(string path, List<Type> knownTypes = null)
        {
            if(File.Exists(path))
            {
                try
                {
                    XmlSerializer xmlSerializer = getXMLWriter( typeof(T) );
                    XmlReaderSettings settings = new XmlReaderSettings();

                        using (StreamReader sr = new StreamReader(path))
                        {
                            using (XmlReader reader = XmlReader.Create(sr, settings))
                            {
                                return (T)xmlSerializer.Deserialize(reader);
                            }
                        }
                }
                catch (Exception ex)
                {
                    // Walks the inner exception chain so each nested message and stack trace is
                    // logged, then falls through to return default(T).
                    for (Exception exception = ex; exception != null; exception = exception.InnerException) {
                        Debug.LogError ("Error Loading: " + exception.Message + " path: " + path + "\n Except: " + exception.StackTrace.ToString ());
                    }
                }
            }
            else
            {
                Debug.LogError ("deserialize<T>: " + path + " not found.");
            }
            return default(T);
        }

        public static T deserializeFromResources<T>(string path, List<Type> knownTypes = null)
        {
            // The pool is queried without an extension, so it is stripped first: "Data/level.xml"
            // becomes "Data/level", while a path without one is left as is.
            string ext = System.IO.Path.GetExtension (path);
            if (ext != string.Empty) {
                path = path.Remove (path.Length - ext.Length);
            }
            TextAsset textfile = caResourcePool.withdraw(path, (Type)null) as TextAsset;
            if (textfile != null)
            {
                T retval = deserializeString<T>(textfile.text, knownTypes);
                // The asset is handed back to caResourcePool once its text has been parsed,
                // whether or not parsing produced a value.
                caResourcePool.deposit<TextAsset>(ref textfile);
                return retval;
            }
            else
            {
                // A path that gives nothing, or an asset that is not a TextAsset, is logged and
                // returns default(T).
                Debug.LogError("Could not deserializeFromResources. No file at Path: " + path);
            }
            return default(T);
        }
    }
}
