/*
 * Reflection and XML helpers for the test suite. InheritableClassesFrom scans every loaded
 * assembly for classes assignable to a base type, and the getAll methods use it to list concrete
 * tests and fixes. The serialization methods write an object to an XML file through XmlSerializer
 * and read it back. Missing files and read errors come back as default(T).
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

namespace CogentTestSuite
{
    public class Utility
    {
        public Utility()
        {
        }

        /// <summary>
        /// Lists the non-abstract classes that derive from ImplementationTest, found across all
        /// loaded assemblies; the abstract base itself is left out.
        /// </summary>
        public static List<System.Type> getAllImplementationTests()
        {
            return InheritableClassesFrom(typeof(ImplementationTest), false);
        }
        public static List<System.Type> getAllDesignTests()
        {
            return InheritableClassesFrom(typeof(DesignTest), false);
        }
        public static List<System.Type> getAllFixes()
        {
            return InheritableClassesFrom(typeof(Fix), false);
        }

        /// <summary>
        /// Checks whether fromType is a class assignable to type, counting abstract classes. For
        /// example, IsInheritableClassesFrom(typeof(BaseTest), typeof(Fix)) is true, because Fix is
        /// an abstract class derived from BaseTest. Each call rescans all assemblies.
        /// </summary>
        public static bool IsInheritableClassesFrom(Type type, Type fromType)
        {
            return InheritableClassesFrom(type, true).Contains(fromType);
        }
        /// <summary>
        /// The base type counts as a match of itself when it is a class, so whether it is returned
        /// depends only on includeAbstract.
        /// </summary>
        public static List<Type> InheritableClassesFrom(Type type, bool includeAbstract)
        {
            List<Type> l = new List<Type>();
            foreach (Assembly ass in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // GetTypes can throw, for example ReflectionTypeLoadException. The catch below
                    // then skips that whole assembly, including any of its types that did load.
                    foreach (Type instance in ass.GetTypes())
                    {
                        // IsClass leaves out interfaces and structs, so an interface passed as
                        // type matches only the classes that implement it.
                        if (type.IsAssignableFrom(instance) && instance.IsClass)
                        {
                            // Keeps abstract classes only when includeAbstract is true. Static
                            // classes are abstract in reflection, so they are dropped as well when
                            // it is false.
                            if (includeAbstract || (!includeAbstract && !instance.IsAbstract))
                            {
                                l.Add(instance);
                            }
                        }
                    }
                }
                catch (Exception)
                { //for some reason this can fail, allow it.
                }
            }
            return l;
        }



        #region Serialize/Deserialize



        /// <summary>
        /// With createPathToFile set, creates the target's folder first. The file is then written
        /// from a fresh XmlDocument and any existing file at path is overwritten.
        /// </summary>
        public static void serializeToFile<T>(T obj, string path, List<Type> knownTypes = null, bool createPathToFile = false)
        {
            if (createPathToFile && !Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            System.Xml.XmlNode node = serialize<T>(obj, knownTypes);
            // Saves the whole owner document, whichever child node serialize returned.
            node.OwnerDocument.Save(path);
        }
        protected static XmlNode serialize<T>(XmlDocument doc, T obj, List<Type> knownTypes = null)
        {
            XmlSerializer serializer = null;

            // knownTypes are passed as extra types, so that objects of derived types inside obj
            // can be serialized. Reading the file back needs the same list.
            if (knownTypes == null)
            {
                serializer = new XmlSerializer(typeof(T));
            }
            else
            {
                serializer = new XmlSerializer(typeof(T), knownTypes.ToArray());
            }

            // The writer appends the serialized content at the document's root.
            XmlWriter writer = doc.CreateNavigator().AppendChild();
            serializer.Serialize(writer, obj);
            writer.Flush();
            // Closing the writer is what commits the written nodes into the document; without it
            // the document stays empty.
            writer.Close();

            return doc.ChildNodes[0];
        }
        /// <summary>
        /// Serializes into a new, empty XmlDocument, so its first child is the serialized content.
        /// </summary>
        protected static XmlNode serialize<T>(T obj, List<Type> knownTypes = null)
        {
            XmlDocument doc = new XmlDocument();
            return serialize<T>(doc, obj, knownTypes);
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the file does not exist or
        /// when reading it throws. Callers must check for it.
        /// </summary>
        public static T deserializeFromFile<T>(string path, List<Type> knownTypes = null)
        {
            if (File.Exists(path))
            {
                try
                {
                    XmlSerializer serializer = null;

                    if (knownTypes == null)
                    {
                        serializer = new XmlSerializer(typeof(T));
                    }
                    else
                    {
                        System.Type[] array = knownTypes.ToArray();
                        serializer = new XmlSerializer(typeof(T), array);
                    }

                    XmlReaderSettings settings = new XmlReaderSettings();
                    using (StreamReader textReader = new StreamReader(path))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                        {
                            return (T)serializer.Deserialize(xmlReader);
                        }
                    }
                } catch (Exception e)
                {
                    // XmlSerializer usually wraps the real parse error as an inner exception, so
                    // each exception in the chain is logged.
                    while (e != null)
                    {
                        Debug.LogError("Error Loading: " + e.Message + " path: " + path + "\n Except: " + e.StackTrace.ToString());
                        e = e.InnerException;
                    }
                }
            }
            return default(T);
        }

        #endregion
    }
}
