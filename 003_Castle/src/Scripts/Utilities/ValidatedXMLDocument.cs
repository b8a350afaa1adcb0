using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Reflection;
using Castle.Serialization;
using UnityEngine;

namespace Castle.Utilities
{
    public partial class ValidatedXMLDocument
    {
        /// <summary>
        /// Raised by saveXML only after the file has been written without throwing.
        /// </summary>
        public delegate void ValidatedXMLDocumentDelegate(ValidatedXMLDocument sender);

        /// <summary>
        /// Stays null when no schema path is given, and then validate() always reports success.
        /// </summary>
        protected XmlSchemaSet schemaSet = null;

        //ValidatedXMLDocument private and public variables
        private XmlDocument xmlDoc;
        private XmlSchema schema;
        protected string xmlPath = string.Empty;
        protected string schemaPath = string.Empty;

        public event ValidatedXMLDocumentDelegate OnSave;

        /// <summary>
        /// Loads up the xml and, when a schema is given, validates it against that schema.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <param name="schemaPath"></param>
        public ValidatedXMLDocument(string xmlPath, string schemaPath, bool persistantValidation = false)
        {
            try
            {
                this.xmlPath = xmlPath;
                //if the schema path is blank we don't consider it an error, the xml is then loaded without validation.
                if (schemaPath != string.Empty)
                {
                    this.schemaPath = schemaPath;
                    // Any read or compile problem throws, because ShowCompileError throws on every
                    // event; the catch below ends construction early.
                    FileStream xsdStream = new FileStream(schemaPath, FileMode.Open);
                    schema = XmlSchema.Read(xsdStream, ShowCompileError);
                    // Clearing the target namespace before compiling lets elements with no
                    // namespace in the file match the schema's declarations.
                    schema.TargetNamespace = null;
                    xsdStream.Close();
                    schemaSet = new XmlSchemaSet();
                    schemaSet.ValidationEventHandler += ShowCompileError;
                    schemaSet.Add(schema);
                    schemaSet.Compile();
                }

                // Reached with a non-null set only when a schema path was given and the schema
                // compiled.
                if (schemaSet != null)
                {
                    //load up the file.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // With persistent validation the file is checked while it is read, and
                    // warnings also throw through ShowCompileError, so loading stops at the first
                    // reported issue.
                    if (persistantValidation == true)
                    {
                        settings.Schemas.Add(schema);
                        settings.ValidationEventHandler += ShowCompileError;
                        settings.ValidationFlags = settings.ValidationFlags | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessSchemaLocation;
                        settings.ValidationType = ValidationType.Schema;
                    }
                    else
                    {
                        settings.ValidationType = ValidationType.None;
                    }

                    XmlReader reader = XmlReader.Create(xmlPath, settings);

                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(reader);
                    // XmlDocument.Validate checks against Doc.Schemas, so this has to be set
                    // before validate() runs.
                    xmlDoc.Schemas = schemaSet;
                    // The result is not used; a document that fails this check stays loaded, and
                    // only a log line records it.
                    validate();
                    reader.Close();
                }
                else
                {
                    xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(xmlPath);
                }
            }
            catch (Exception exception)
            {
                // If the failure happens before the document is created, xmlDoc stays null, Doc
                // returns null and Root throws.
                Debug.LogError("XMLEditor_UnityEditor exception:  reading: " + schemaPath + " \n" + exception.Message);
            }
        }

        public XmlDocument Doc { get { return xmlDoc; } }

        public XmlNode Root { get { return xmlDoc.DocumentElement; } }

        public string XmlPath { get { return xmlPath; } }
        public string SchemaPath { get { return schemaPath; } }
        /// <summary>
        /// Returns the XmlSchemaType of the given type name.
        /// </summary>
        /// <param name="type"> The type of an element, for instance for listitem would be listDataType </param>
        /// <returns> The element schema type representing the type name or NULL</returns>
        public XmlSchemaType getSchemaElementTypeByName(string typeName)
        {
            foreach (var type in schema.SchemaTypes.Values)
            {
                if (((XmlSchemaType)type).Name == typeName)
                {
                    return (XmlSchemaType)type;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns only the global complex types, in the order of the schema's type table.
        /// </summary>
        public List<XmlSchemaComplexType> getListComplexType()
        {
            List<XmlSchemaComplexType> list = new List<XmlSchemaComplexType>();
            foreach (var type in schema.SchemaTypes.Values)
            {
                if (type is XmlSchemaComplexType)
                {
                    list.Add((XmlSchemaComplexType)type);
                }
            }
            return list;
        }
        /// <summary>
        /// Gets the XmlSchemaElement specific to this node in the xml document.
        /// - notes that the node might have a type attribute that might influence the determination of the Schema Element.
        /// </summary>
        /// <param name="node"></param>
        /// <returns> The Schema Element for  the given node.</returns>
        public SerializableSchemaObject getSchemaElementFor(XmlNode node)
        {
            //track the journey from the root file to the node by placing the node on the stack
            //- the node stack has root nodes on top due to our stacking method
            Stack<KeyValuePair<string, string>> nodeStack = new Stack<KeyValuePair<string, string>>();

            // Stack entries are (element name, xsi:type value or element name). For /a/b/c the top
            // is ("a","a"), then b, then c; the document node itself is never pushed.
            XmlNode journeyNode = (XmlNode)node;
            if (journeyNode == null)
            {
                return null;
            }
            string typeAttribute = string.Empty;
            XmlAttribute xAttr = getXmlAttributeByName(node, "xsi:type");
            if (xAttr != null)
            {
                typeAttribute = xAttr.InnerText;
            }
            while (journeyNode.ParentNode != null) // get the nodes journey backwards until we get the root document.
            {
                string name = journeyNode.Name;
                XmlAttribute attr = getXmlAttributeByName(journeyNode, "xsi:type");
                if (attr != null)
                {
                    name = attr.Value;
                }
                nodeStack.Push(new KeyValuePair<string, string>(journeyNode.Name, name));
                journeyNode = journeyNode.ParentNode; // go up one node
            }

            //create the setSchema as the root level schema objects
            XmlSchemaObjectCollection setSchema = new XmlSchemaObjectCollection();
            foreach (var item in schema.Elements.Values)
            {
                setSchema.Add((XmlSchemaObject)item);
            }

            // Searched from the root-level schema elements, with every global complex type also
            // passed in.
            SerializableSchemaObject sObject = getSchemaElementAt(nodeStack, setSchema, this.getListComplexType()); // get the schema element from the NODE of the XML document
            //apply the override attribute
            if (typeAttribute != string.Empty && sObject != null)
            {
                // The node's own xsi:type overrides the result; the schema object and base schema
                // type are kept.
                sObject = new SerializableSchemaObject(sObject.schemaObject, sObject.baseSchemaType, typeAttribute);
            }
            return sObject;
        }

        /// <summary>
        /// Matches on the qualified name, so "xsi:type" is found only when the prefix is literally
        /// "xsi". Non-element nodes have null Attributes and return null here.
        /// </summary>
        public static XmlAttribute getXmlAttributeByName(XmlNode node, string attributeName)
        {
            if (node.Attributes != null)
            {
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    if (node.Attributes[i].Name == attributeName)
                    {
                        return node.Attributes[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Determines an apprx System Type based on the position of the node in the XML document
        /// - Depends on the serializable schema object system type derivation.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public SerializableSchemaObject getSystemTypeFor(XmlNode node)
        {
            SerializableSchemaObject serializable = null;

            //  determine the serializable schema object as far up the tree as we can
            XmlNode parentNode = node.ParentNode;
            // The target node ends up at the bottom and the child of the found ancestor on top, so
            // popping walks downward.
            Stack<XmlNode> journey = new Stack<XmlNode>();
            journey.Push(node);
            XmlAttribute typeAttribute = null;
            SerializableSchemaObject parentObject = null;
            while (parentNode != null)
            {
                parentObject = this.getSchemaElementFor(parentNode);
                typeAttribute = getXmlAttributeByName(parentNode, "xsi:type");
                // The first ancestor carrying xsi:type ends the search even when the schema lookup
                // found nothing for it.
                if (typeAttribute != null)
                {
                    if (parentObject != null)
                    {
                        parentObject = new SerializableSchemaObject(parentObject.BaseTypeStr, typeAttribute.Value);
                    }
                    else
                    {
                        // With no schema match, both strings are the xsi:type value.
                        parentObject = new SerializableSchemaObject(typeAttribute.Value, typeAttribute.Value);
                    }
                    break;
                }
                parentObject = this.getSchemaElementFor(parentNode);
                if (parentObject != null)
                {
                    break; // found the deepest ancestor related to the document's schema
                }
                journey.Push(parentNode);
                parentNode = parentNode.ParentNode;
            }

            Type type = null;
            if (parentObject != null)
            {
                type = parentObject.DerivedType;
                if (type != null)
                {
                    while (journey.Count > 0) // transvers the journey to the node to find the target type
                    {
                        // Example: the ancestor maps to Foo and the path is <bar><baz/></bar>;
                        // bar's member type is looked up on Foo, then baz on that type.
                        PropertyInfo info = type.GetProperty(journey.Peek().Name);
                        FieldInfo finfo = type.GetField(journey.Peek().Name);
                        if (info != null)
                        {
                            type = info.PropertyType;
                        }
                        else if (finfo != null)
                        {
                            type = finfo.FieldType;
                        }
                        else // an element in the journey was null, so we have hit an impassable
                        {
                            // Any element name without a matching property or field makes the
                            // whole lookup return null.
                            return null;
                        }
                        journey.Pop();
                    }
                }
            }

            typeAttribute = getXmlAttributeByName(node, "xsi:type");
            if (typeAttribute != null)
            {
                serializable = new SerializableSchemaObject(type, SerializationInfo.GetType(typeAttribute.Value));
            }
            else
            {
                // When no ancestor resolved, type is null and the result is built from nulls.
                serializable = new SerializableSchemaObject(type, type);
            }
            return serializable;
        }


        /// <summary>
        /// Attempts to get an approx system type based on the xmlnode name given.
        /// - This is imperfect as it will not be determined by the schema, but by what a similar type may be in the system.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public SerializableSchemaObject getSystemTypeByName(XmlNode node)
        {
            // Uses the node name alone; returns null when SerializationInfo knows no type by that
            // name.
            Type T = SerializationInfo.GetType(node.Name);
            if (T != null)
                return new SerializableSchemaObject(T, T);
            else
                return null;
        }

        /// <summary>
        ///  Returns the base type names of this element given.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public List<string> getSchemaElementBaseTypes(XmlSchemaElement element)
        {
            if (element.ElementSchemaType is XmlSchemaComplexType)
            {
                XmlSchemaComplexType complexElement = element.ElementSchemaType as XmlSchemaComplexType;
                return getSchemaElementBaseTypes(complexElement);
            }
            else// will be either anyType, or name is to be returned.
            {
                // For simple types this returns the element's name, not a type name.
                return new List<string>() { element.Name };
            }
        }
        /// <summary>
        /// Returns the base type names of this element given.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public List<string> getSchemaElementBaseTypes(XmlSchemaComplexType element)
        {
            List<string> list = new List<string>();
            list.Add(element.Name);
            if (element.BaseXmlSchemaType.Name != "anyType" && element.BaseXmlSchemaType is XmlSchemaComplexType) // last child!
            {
                list.AddRange(getSchemaElementBaseTypes((XmlSchemaComplexType)element.BaseXmlSchemaType));
            }
            return list;
        }
        /// <summary>
        /// Adds a schema element to the given node, will create a validation check and undo if there is an error.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        public bool addSchemaElementAt(XmlSchemaElement element, XmlNode targetNode, out XmlElement newNode)
        {
            newNode = createNode(Doc, element); // create the node
            targetNode.AppendChild(newNode); // add to the existing node tree
            // validate() checks the whole document, so any invalidity already present makes every
            // edit roll back. Without a schema every edit sticks.
            if (!validate())
            {
                // The out parameter still returns the detached node after a rollback.
                targetNode.RemoveChild(newNode); // there's a problem
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds a schema attribute to the given node, will create a validation check and undo if there is an error.
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        public bool addSchemaAttributeAt(XmlSchemaAttribute attr, XmlNode targetNode, out XmlAttribute newAttribute)
        {
            newAttribute = createAttribute(Doc, attr);
            // Append replaces an attribute of the same name that the node already has.
            targetNode.Attributes.Append(newAttribute);
            if (!validate())
            {
                targetNode.Attributes.Remove(newAttribute);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Remove an XML node from an XML tree.
        /// - will validate a remove, and will return and invalidate an illegal removal.
        /// </summary>
        /// <param name="targetNode"></param>
        /// <returns> True if the change stuck </returns>
        public bool removeXmlNode(XmlNode targetNode)
        {
            try
            {
                XmlNode parentNode = targetNode.ParentNode; // have to capture this before it's removed!
                XmlElement precedingSiblingElement = null;
                // Only element siblings are recorded, so a restore puts the node directly after
                // the nearest preceding element, before any text or comments that preceded it.
                foreach (XmlNode subnode in parentNode.ChildNodes)
                {
                    if (subnode != targetNode)
                    {
                        if (subnode is XmlElement)
                        {
                            precedingSiblingElement = subnode as XmlElement;
                        }
                    }
                    else
                    {
                        break;// this is the node we want to remove!
                    }
                }

                if (parentNode != null)
                {
                    parentNode.RemoveChild(targetNode);
                }
                if (!validate())
                {
                    if (precedingSiblingElement == null) // there was no sibling so it must have been the first!
                    {
                        // No preceding element: put back as the parent's first child.
                        parentNode.PrependChild(targetNode);
                    }
                    else
                    {
                        parentNode.InsertAfter(targetNode, precedingSiblingElement);
                    }
                    return false; // we failed at validating the change. So we should put it back.
                }
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Inserts an XML node Before this xml node chosen.
        /// - This does a validation check after movement to be sure things are legal
        /// </summary>
        /// <param name="targetNode">node that you want to have moved</param>
        /// <param name="beforeNode"> the node that will precede the target node.</param>
        /// <returns></returns>
        public bool insertBeforeXmlElement(XmlElement targetNode, XmlElement beforeNode)
        {
            // ImportNode deep-copies into Doc, so the copy is inserted, not the caller's element.
            if (beforeNode.OwnerDocument != targetNode.OwnerDocument) // deal with different documents!
            {
                targetNode = (XmlElement)Doc.ImportNode(targetNode, true);
            }

            // Places targetNode immediately before beforeNode; a node already in the tree is
            // moved.
            beforeNode.ParentNode.InsertBefore(targetNode, beforeNode);
            if (!validate())
            {
                beforeNode.ParentNode.RemoveChild(targetNode); // there's a problem
                return false;
            }
            return true;
        }
        /// <summary>
        /// Inserts an XML node After this xml node chosen.
        /// - This does a validation check after movement to be sure things are legal
        /// </summary>
        /// <param name="targetNode">node that you want to have moved</param>
        /// <param name="afterNode"> the node that will succeed the target node.</param>
        /// <returns></returns>
        public bool insertAfterXmlElement(XmlElement targetNode, XmlElement afterNode)
        {
            if (afterNode.OwnerDocument != targetNode.OwnerDocument) // deal with different documents!
            {
                targetNode = (XmlElement)Doc.ImportNode(targetNode, true);
            }
            // Places targetNode immediately after afterNode.
            afterNode.ParentNode.InsertAfter(targetNode, afterNode);
            if (!validate())
            {
                afterNode.ParentNode.RemoveChild(targetNode); // there's a problem
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the given XmlElement to the appendTo XmlElemenbt
        /// </summary>
        /// <param name="newnode"> the new node </param>
        /// <param name="appendTo"> the node to append to </param>
        /// <returns> True is the change was valid </returns>
        public bool appendToXmlElement(XmlElement newnode, XmlElement appendTo)
        {
            //matching documents
            if (appendTo.OwnerDocument != newnode.OwnerDocument)
            {
                newnode = (XmlElement)Doc.ImportNode(newnode, true);
            }
            appendTo.AppendChild(newnode);
            if (!validate())
            {
                appendTo.RemoveChild(newnode); // there's a problem
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces a matching node with another node.
        /// - will validate after the change.
        /// - will revert the change if the check fails.
        /// </summary>
        /// <param name="find"> Old node to search for</param>
        /// <param name="replace"> The new node to add.</param>
        /// <returns>turn if the check passes, false if it failed.</returns>
        public bool replaceNode(XmlNode find, XmlNode replace)
        {
            if (find.OwnerDocument != this.Doc)
            {
                Debug.LogError("ValidatedXMLDocument.replace : (XmlNode)find does not belong to this document");
            }
            if (Doc != replace.OwnerDocument)
            {
                replace = this.Doc.ImportNode(replace, true);
            }
            find.ParentNode.ReplaceChild(replace, find);
            if (!validate())
            {
                // Swaps the original back into the replacement's position.
                replace.ParentNode.ReplaceChild(find, replace);
                return false;
            }
            return true;
        }
        /// <summary>
        /// The index counts every child node, including text, whitespace and comments; -1 for null
        /// or parentless nodes.
        /// </summary>
        public int getNodeIndex(XmlNode node)
        {
            if (node != null && node.ParentNode != null)
            {
                for (int i = 0; i < node.ParentNode.ChildNodes.Count; i++)
                {
                    if (node.ParentNode.ChildNodes[i] == node)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Checks direct children only and returns the first match by qualified name.
        /// </summary>
        public XmlNode getChildNodeBy(XmlNode node, string name)
        {
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    if (node.ChildNodes[i].Name == name)
                    {
                        return node.ChildNodes[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first, pre-order. The root itself is checked only when no search node is passed;
        /// an explicit search node is never included.
        /// </summary>
        public List<XmlNode> getNodesBy(string name, XmlNode search = null)
        {
            List<XmlNode> ret = new List<XmlNode>();
            if (search == null)
            {
                search = Root;
                if (search.Name == name)
                {
                    ret.Add(search);
                }
            }
            for (int i = 0; i < search.ChildNodes.Count; i++)
            {
                if (search.ChildNodes[i].Name == name)
                {
                    ret.Add(search.ChildNodes[i]);
                }
                ret.AddRange(getNodesBy(name, search.ChildNodes[i]));
            }
            return ret;
        }
        /// <summary>
        /// Expects an element node; other node types have null Attributes.
        /// </summary>
        public XmlAttribute getAttributeBy(XmlNode node, string name)
        {
            if (node != null)
            {
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    if (node.Attributes[i].Name == name)
                    {
                        return node.Attributes[i];
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// saves the existing XML into the same path as original
        /// </summary>
        public void saveXML()
        {
            // Overwrites the file the document was loaded from.
            xmlDoc.Save(XmlPath);
            if (OnSave != null)
            {
                OnSave(this);
            }
        }
        //use this part of the code to check the XML within the application when you change something.
        public bool validate()
        {
            if (schemaSet != null)
            {
                try
                {
                    // ShowCompileError throws at the first error or warning, so this stops there,
                    // logs it and returns false.
                    xmlDoc.Validate(ShowCompileError);
                    return true;
                }
                catch (Exception exception)
                {
                    Debug.Log("Error Validating XMLDoc: " + exception.Message);
                    return false;
                }
            }

            return true;
        }
        // Static Functions
        /// <summary>
        /// Creates the XML path and generates the xml from scratch using by reading all required schema elements.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <param name="schemaPath"></param>
        public static void createXML(string xmlPath, string schemaPath)
        {
            // With no schema path, the schema stays empty and only the XML declaration is written.
            XmlSchemaSet sc = null;
            XmlSchema schema = new XmlSchema();
            if (schemaPath != string.Empty)
            {
                FileStream xsdStream = new FileStream(schemaPath,FileMode.Open);
                schema = XmlSchema.Read(xsdStream, ShowCompileError);
                schema.TargetNamespace = null;
                xsdStream.Close();
                sc = new XmlSchemaSet();
                sc.ValidationEventHandler += ShowCompileError;
                sc.Add(schema);
                sc.Compile();
            }
            //load up the file.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Schemas = sc;
            foreach (var item in schema.Elements.Values)
            {
                XmlSchemaElement element = item as XmlSchemaElement;
                // An XmlDocument holds a single root element, so only a schema with one global
                // element builds here.
                for (int i = 0; i < element.MinOccurs; i++)
                {
                    xmlDoc.AppendChild(createNode(xmlDoc, element)); // get at least the initial ROOT element!.							
                }
            }
            // Added after the root exists so the declaration lands in front of it.
            xmlDoc.InsertBefore(xmlDoc.CreateXmlDeclaration("1.0", null, null), xmlDoc.DocumentElement);
            // Nothing is written, and the folder is not created, when the directory does not
            // exist.
            if (Directory.Exists(Path.GetDirectoryName(xmlPath)))
            {
                xmlDoc.Save(xmlPath);
            }
        }
        protected static XmlAttribute createAttribute(XmlDocument doc, XmlSchemaAttribute attrSchema)
        {
            XmlAttribute attr = doc.CreateAttribute(attrSchema.Name);
            // Null when the schema declares no default value.
            attr.Value = attrSchema.DefaultValue;
            return attr;
        }

        /// <summary>
        /// Static so the static createXML can share it. It throws for every event, warnings
        /// included, turning any reported issue into an exception.
        /// </summary>
        private static void ShowCompileError(object sender, ValidationEventArgs e)
        {
            Debug.Log(string.Format("XMLEditor Validation Error: {0} {1}", e.Message, e.Exception.Message));
            throw new SystemException(e.Message);
        }
    }
}
