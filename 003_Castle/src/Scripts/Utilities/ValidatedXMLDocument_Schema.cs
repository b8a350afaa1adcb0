using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Castle.Utilities
{
    /// <summary>
    /// The schema walking half of ValidatedXMLDocument: finding the schema element of a node and building new nodes from the schema.
    /// </summary>
    public partial class ValidatedXMLDocument
    {
        /// <summary>
        /// Follows the journey of a node (root on top of the stack; each entry is the element name and its type name,
        /// which differs from the name when the node has an xsi:type) down the schema and returns the schema element of its last step.
        /// </summary>
        /// <returns>The schema element of the node, or null when the journey leaves the schema.</returns>
        protected SerializableSchemaObject getSchemaElementAt(Stack<KeyValuePair<string, string>> nodeStack, XmlSchemaObjectCollection setSchema, List<XmlSchemaComplexType> complexTypes)
        {
            // The search starts among the schema's top-level items. Each step then narrows it to
            // the elements that the previous step's type allows.
            XmlSchemaObjectCollection level = setSchema;
            while (nodeStack.Count > 0)
            {
                // Pop gives the root first, so callers push the leaf first. The stack is used up:
                // it is empty after a match and partly popped after a null.
                KeyValuePair<string, string> step = nodeStack.Pop();
                XmlSchemaElement element = findElement(level, step.Key);
                if (element == null)
                {
                    return null;
                }

                XmlSchemaType type = element.ElementSchemaType;
                // If no complex type carries the xsi:type name, the declared type is kept and
                // followed.
                if (step.Value != step.Key) // xsi:type names the type to follow
                {
                    foreach (XmlSchemaComplexType complexType in complexTypes)
                    {
                        if (complexType.Name == step.Value)
                        {
                            type = complexType;
                            break;
                        }
                    }
                }

                if (nodeStack.Count == 0)
                {
                    // The second value is always the declared type. The name is the followed
                    // type's, or step.Value when that type is anonymous (empty name).
                    return new SerializableSchemaObject(element, element.ElementSchemaType, type != null && !string.IsNullOrEmpty(type.Name) ? type.Name : step.Value);
                }

                level = new XmlSchemaObjectCollection();
                // A simple or missing type leaves the next level empty, so any further step
                // returns null.
                XmlSchemaComplexType complex = type as XmlSchemaComplexType;
                if (complex != null)
                {
                    collectElements(complex.ContentTypeParticle, level);
                }
            }
            // Reached only when the stack was empty on entry.
            return null;
        }

        /// <summary>
        /// Creates an element for the schema element with its required attributes (default values) and its required child elements.
        /// </summary>
        protected static XmlElement createNode(XmlDocument doc, XmlSchemaElement element)
        {
            XmlElement node = doc.CreateElement(elementName(element));
            XmlSchemaComplexType complex = element.ElementSchemaType as XmlSchemaComplexType;
            if (complex != null)
            {
                foreach (XmlSchemaAttribute attr in complex.AttributeUses.Values)
                {
                    if (attr.Use == XmlSchemaUse.Required)
                    {
                        node.Attributes.Append(createAttribute(doc, attr));
                    }
                }

                XmlSchemaObjectCollection children = new XmlSchemaObjectCollection();
                collectRequiredElements(complex.ContentTypeParticle, children);
                foreach (XmlSchemaObject child in children)
                {
                    // collectRequiredElements adds only XmlSchemaElement entries, so this cast
                    // holds.
                    XmlSchemaElement childElement = (XmlSchemaElement)child;
                    // Optional elements inside a sequence are collected too, but minOccurs 0
                    // creates none of them. For example, minOccurs 2 appends two children.
                    for (int i = 0; i < childElement.MinOccurs; i++)
                    {
                        node.AppendChild(createNode(doc, childElement));
                    }
                }
            }
            else if (element.DefaultValue != null)
            {
                node.InnerText = element.DefaultValue;
            }
            else if (element.FixedValue != null)
            {
                node.InnerText = element.FixedValue;
            }
            return node;
        }

        private static string elementName(XmlSchemaElement element)
        {
            // An element given by ref has no Name, only a QualifiedName. Only the local part is
            // compared, so the namespace plays no part in matching.
            return element.QualifiedName.IsEmpty ? element.Name : element.QualifiedName.Name;
        }

        private static XmlSchemaElement findElement(XmlSchemaObjectCollection collection, string name)
        {
            foreach (XmlSchemaObject item in collection)
            {
                XmlSchemaElement element = item as XmlSchemaElement;
                // The first element with the name wins.
                if (element != null && elementName(element) == name)
                {
                    return element;
                }
            }
            return null;
        }

        // the elements a particle allows, looking through sequences, choices and alls
        private static void collectElements(XmlSchemaParticle particle, XmlSchemaObjectCollection into)
        {
            // A null or any other particle (such as xs:any) adds nothing.
            if (particle is XmlSchemaElement)
            {
                into.Add(particle);
            }
            else if (particle is XmlSchemaGroupBase)
            {
                foreach (XmlSchemaObject item in ((XmlSchemaGroupBase)particle).Items)
                {
                    collectElements(item as XmlSchemaParticle, into);
                }
            }
        }

        // the elements a new node is built with: like collectElements, but a choice gives only its first alternative
        private static void collectRequiredElements(XmlSchemaParticle particle, XmlSchemaObjectCollection into)
        {
            if (particle is XmlSchemaChoice)
            {
                XmlSchemaChoice choice = (XmlSchemaChoice)particle;
                // An empty choice adds nothing. Otherwise the first alternative is taken even when
                // it is optional.
                if (choice.Items.Count > 0)
                {
                    collectRequiredElements(choice.Items[0] as XmlSchemaParticle, into);
                }
            }
            else if (particle is XmlSchemaElement)
            {
                into.Add(particle);
            }
            else if (particle is XmlSchemaGroupBase)
            {
                foreach (XmlSchemaObject item in ((XmlSchemaGroupBase)particle).Items)
                {
                    collectRequiredElements(item as XmlSchemaParticle, into);
                }
            }
        }
    }
}
