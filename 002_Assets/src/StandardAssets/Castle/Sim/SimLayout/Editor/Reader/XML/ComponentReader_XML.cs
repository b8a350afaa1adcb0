/*
 * Builds cuiWindowDataType trees from layout XML taken from the resource pool, a file path or a
 * string. Each loader routes through parseXML, which requires one castleUiLayout element and
 * passes each of its children to read. read dispatches element nodes to readWDT or readWDTRef, and
 * both recurse through read for nested elements. Top-level nodes collect in windowDataType, which
 * only loadFromResource clears, so the other loaders append to earlier results. Reference elements
 * load their target file with a fresh reader and graft that file's first top-level node into the
 * tree under a cuiWindowReferenceType.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml;
using System.IO;
using Castle;
using CyleTia.Sim;
using Castle.Utilities;

namespace CyleTia.Sim
{
    /// <summary>
    /// Loads xml defining Window layout into what is needed in memory. 
    /// </summary>
    public class ComponentReader_XML
	{
        protected bool isResourcePath = false;
        /// <summary>
        /// Top-level nodes in document order. The first is what getTopWindowDataType returns and
        /// what reference elements graft in.
        /// </summary>
        protected List<cuiWindowDataType> windowDataType = new List<cuiWindowDataType>();
        protected string sourcePath = string.Empty;

        public ComponentReader_XML()
        {
        }

        /// <summary>
        /// Return the first top level window in the windows list.
        /// </summary>
        public GameObject getTopWindow()
        {
            GameObject top = null;
            return top;
        }

        public cuiWindowDataType getTopWindowDataType()
        {
            // Null both before any load and after a load that added no top-level nodes.
            if (windowDataType != null && windowDataType.Count > 0)
            {
                return windowDataType[0];
            }
            return null;
        }

        /// <summary>
        /// Return the list of top level windows loaded from resource
        /// </summary>
        public List<GameObject> getWindows()
        {
            List<GameObject> ret = new List<GameObject>();
            for (int count = 0; count < windowDataType.Count; ++count)
            {
                GameObject go = null;
                ret.Add(go);
            }
            return ret;
        }

        /// <summary>
        /// Return the list of top level cuiWindowDataTypes loaded from resource
        /// </summary>
        public List<cuiWindowDataType> getWindowsDataType()
        {
            return windowDataType;
        }

        /// <summary>
        /// Loads layout definition (XML file) from Resources/[filename].
        /// </summary>
        /// <param name="filename"></param>
		public void loadFromResource(string filename, cuiWindowDataType parent = null)
		{
            // Clearing first makes this reader hold only this file's nodes. Each withdraw from
            // caResourcePool is matched by a deposit on every exit: missing asset, parse failure
            // and success.
            windowDataType.Clear();
            var doc = new XmlDocument();
            // With no resolver, DTDs and external entities named in the XML are not fetched.
            doc.XmlResolver = null;
            TextAsset textAsset = null;
            try
            {
                isResourcePath = true;
                sourcePath = filename;
                textAsset = caResourcePool.withdraw<TextAsset>(filename, true, true);
                if (textAsset == null)
                {
                    caResourcePool.deposit<TextAsset>(ref textAsset);
                    return;
                }
                doc.LoadXml(textAsset.text);
            }
            catch (Exception ex)
            {
                // Exceptions from withdraw or LoadXml are logged and swallowed, leaving
                // windowDataType empty.
                Debug.Log("ComponentReader_XML cannot read resource file: ["+filename+"] or [" + sourcePath + "] \nError: " + ex.Message);
                caResourcePool.deposit<TextAsset>(ref textAsset);
                return;
            }
            parseXML( doc, parent);
            caResourcePool.deposit<TextAsset>(ref textAsset);
		}
        
        /// <summary>
        /// Loads layout definition (XML file) from file.
        /// </summary>
        /// <param name="path"></param>
        public void loadFromPath(string path, cuiWindowDataType parent = null)
        {
            // A relative path that is missing from the working directory but present under
            // Application.dataPath is resolved there. Otherwise the path is used unchanged, and
            // doc.Load throws if it cannot read it, since nothing here catches.
            if (!File.Exists(path) && File.Exists(Path.Combine(Application.dataPath, path)))
            {
                path = Path.Combine(Application.dataPath, path);
            }
            sourcePath = path;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            parseXML(doc, parent);
        }

        /// <summary>
        /// Loads layout definition (XML file) from value.
        /// </summary>
        /// <param name="xmlString"></param>
        public void loadValue(string xmlString, cuiWindowDataType parent = null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            parseXML(doc, parent);
        }

        /// <summary>
        /// Helper for [loadFromResource] to parse xml. Parsing xml to create components to 
        /// populate windows.
        /// </summary>
        /// <param name="xmlDoc"></param>
		protected cuiWindowDataType parseXML(XmlDocument xmlDoc, cuiWindowDataType parent = null)
		{
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("castleUiLayout");
            // Zero or several castleUiLayout elements, found at any depth, abort the load with
            // nothing added.
            if (nodeList.Count != 1)
            {
                Debug.Log("OH NO....\nYour XML file is formatted incorrectly");
                return null;
            }
            XmlNode castleUiLayout = nodeList.Item(0);
            foreach (XmlNode child in castleUiLayout.ChildNodes)
            {
                read(child, parent);
            }
            return null;
		}

        protected void read(XmlNode node, cuiWindowDataType parent)
        {
            // Element names outside these two lists, along with text and comment nodes, are
            // ignored together with everything inside them.
            if (node.Name == "GameObject"
                || node.Name == "Component"
                || node.Name == "CustomClass"
                || node.Name == "Transform"
                || node.Name == "Collection"
                )
            {
                readWDT(node, parent);
            }
            if (node.Name == "wdtref" || node.Name == "wdt-ref")
            {
                readWDTRef(node, parent);
            }
        }

        protected void readWDT(XmlNode node, cuiWindowDataType parent)
        {
            if (node.Name == "GameObject"
                || node.Name == "Component"
                || node.Name == "CustomClass"
                || node.Name == "Transform"
                || node.Name == "Collection"
                )
            {
                cuiWindowDataType newComponent;
                // A missing type attribute defaults to the full name of GameObject,
                // UnityEngine.GameObject. The name attribute is required; if it is absent, reading
                // .Value throws.
                if (node.Attributes["type"] != null)
                {
                    newComponent = new cuiWindowDataType(parent, node.Attributes["type"].Value, node.Attributes["name"].Value);
                }
                else
                {
                    newComponent = new cuiWindowDataType(parent, typeof(GameObject).ToString(), node.Attributes["name"].Value);
                }
                if (parent == null)
                {
                    windowDataType.Add(newComponent);
                }
                else
                {
                    // Added straight to the list, since the constructor has already set Parent.
                    parent.children.Add(newComponent);
                }

                XmlAttributeCollection attributes = node.Attributes;
                foreach (XmlAttribute attribute in attributes)
                {
                    switch (attribute.Name)
                    {
                        case "name":
                            newComponent.Name = attribute.Value;
                            break;
                        case "type":
                            newComponent.Type = attribute.Value;
                            break;
                    }
                }

                XmlNodeList childNodes = node.ChildNodes;
                foreach (XmlNode childNode in childNodes)
                {
                    // Property and Field children become attribute pairs rather than nodes, and
                    // both their name and type attributes are required. Example: <Property
                    // name="text" type="string">Go</Property> adds the pair (text, string, Go).
                    // Every other child goes back through read with this node as parent.
                    if (childNode.Name == "Property" || childNode.Name == "Field")
                    {
                        newComponent.attributes.Add(new cuiAttributePair(childNode.Attributes["name"].Value, childNode.Attributes["type"].Value, childNode.InnerText));
                    }
                    else
                    {
                        read(childNode, newComponent);
                    }
                }

            }
            return;
        }

        /// <summary>
        /// Reads <wdt-ref> from XML, which serves as a link between windows. This function
        /// currently does not manage circular references.
        /// </summary>
        /// <param name="node">The XML Node to read from</param>
        /// <param name="parent">The data type the reference is added to</param>
        protected void readWDTRef(XmlNode node, cuiWindowDataType parent)
        {
            if (node.Name == "wdtref" || node.Name == "wdt-ref")
            {
                string path = string.Empty;
                string prefix = string.Empty;
                string replaceName = string.Empty;
                XmlAttributeCollection attributes = node.Attributes;
                // Unknown attributes are ignored. A missing path leaves an empty string, which
                // skips loading and keeps the reference node out of the tree, although its child
                // elements are still read into it.
                foreach (XmlAttribute attribute in attributes)
                {
                    switch (attribute.Name)
                    {
                        case "path":
                            path = attribute.Value;
                            break;
                        case "prefix":
                            prefix = attribute.Value;
                            break;
                        case "name":
                            replaceName = attribute.Value;
                            break;
                    }
                }
                cuiWindowReferenceType wdbRef = new cuiWindowReferenceType(parent, path, replaceName, prefix);
                if (path != string.Empty)
                {
                    TextAsset textAsset = null;
                    ComponentReader_XML LeaderOfThePack = null;
                    // A separate reader keeps the referenced file's nodes out of this reader's
                    // list, and its own parse resolves any references nested in that file.
                    LeaderOfThePack = new ComponentReader_XML();
					textAsset = caResourcePool.withdraw<TextAsset>(path, true, true);
					if (textAsset != null)
					{
						LeaderOfThePack.loadValue(textAsset.text); // does not deal with prefixes
					}
					else
					{
                        Debug.Log(string.Format("LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", UnityPaths.getResourcePathFrom(path)));
						if (!File.Exists(path))
						{
							Debug.Log(string.Format("LayoutReader: could not find [{0}] in Filesystem.", path));
                            Debug.Log(Directory.GetCurrentDirectory().ToString());
						}
						// If the file is absent here, the messages above are only logs.
						// loadFromPath still runs and may find the file under
						// Application.dataPath; otherwise its load throws.
						LeaderOfThePack.loadFromPath(path); // does not deal with prefixes
					}
                    if (LeaderOfThePack.getTopWindowDataType() == null)
                    {
                        Debug.Log(path + " layout did not result in windowdata \n" + UnityPaths.getResourcePathFrom(path));
                    }
                    // Only the referenced file's first top-level node is grafted; its other
                    // top-level nodes are dropped.
                    wdbRef.setDerefWindowDataType(LeaderOfThePack.getTopWindowDataType());
                    if (parent != null) { parent.children.Add(wdbRef); }
                    else { windowDataType.Add(wdbRef); }
                    caResourcePool.deposit<TextAsset>(ref textAsset);

                }
				cuiWindowDataType newWDT = wdbRef;
				if (newWDT == null)
				{
					newWDT = parent;
				}

                // Children that are not wdt-add are read with the reference node as parent, so
                // inline elements are appended after the grafted children.
                XmlNodeList childNodes = node.ChildNodes;
                foreach (XmlNode childNode in childNodes)
                {
                    if (childNode.Name == "wdt-add")
                    {
                        // Finds the node named in the "window" attribute and adds to it the layout
                        // from the file named in the inner text of childNode.
                        string winName = childNode.Attributes["window"].Value;
                        string winPath;
                        string childName;
                        // Example: window="Main:Panel" finds the nearest node named Main below the
                        // reference, then the nearest Panel below that. Each segment must resolve,
                        // because the next search starts from the previous hit.
                        string[] winSplitter = winName.Split(':');
                        winPath = childNode.Attributes["child"].Value;
                        childName = childNode.InnerText;

                        cuiWindowDataType foundWDT = cuiWindowDataType.getNearestWDT(winSplitter[0], wdbRef);
                        for(int i=1; i < winSplitter.Length; ++i)
                        {
                            foundWDT = cuiWindowDataType.getNearestWDT(winSplitter[i], foundWDT);
                        }
                        // Arguments land in constructor order: the inner text becomes the source
                        // path and the child attribute becomes the replacement name, so the
                        // grafted node is known by that attribute's value.
                        cuiWindowReferenceType wdbChildRef = new cuiWindowReferenceType(foundWDT, childName, winPath, prefix);
                        // Runs only when the enclosing reference had a path. The inner-text file
                        // is then loaded the same way, resource pool first and file system second.
                        if (path != string.Empty)
                        {
                            ComponentReader_XML LeaderOfThePack = new ComponentReader_XML();
                            TextAsset textAsset = caResourcePool.withdraw<TextAsset>(childName, true, true);
                            if (textAsset != null)
                            {
                                LeaderOfThePack.loadValue(textAsset.text); // does not deal with prefixes
                            }
                            else
                            {
                                Debug.Log(string.Format("LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", childName));
                                LeaderOfThePack.loadFromPath(childName); // does not deal with prefixes
                            }
                            wdbChildRef.setDerefWindowDataType(LeaderOfThePack.getTopWindowDataType());
                            foundWDT.children.Add(wdbChildRef);
                            caResourcePool.deposit<TextAsset>(ref textAsset);
                        }
                    }
                    else
                    {
                        read(childNode, newWDT);
                    }
                }
            }

            return;
        }
        
        /// <summary>
        /// Finds the child with the given name closest to parent, preferring direct children.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        protected cuiWindowDataType findClosestChild(string name, cuiWindowDataType parent, ref int depth)
        {
            // Returns the shallowest match and writes its depth back through depth, or -1 when
            // nothing matches. Direct children are checked first and report the incoming depth.
            // Otherwise each child's subtree is searched with depth+1, and a later hit replaces an
            // earlier one only when it is strictly shallower, so ties go to the earlier sibling.
            // Example: starting at 0, a grandchild match reports 1.
            cuiWindowDataType closest = null;
            int closestDepth = -1;
            // prefer direct children to indirect children
            foreach (cuiWindowDataType child in parent.children)
            {
                if (child.Name == name)
                {
                    closest = child;
                    closestDepth = depth;
                    break;
                }
            }

            // search children for the Name if we didn't find it in the parent
            if (closest == null)
            {
                foreach (cuiWindowDataType child in parent.children)
                {
                    int layerDepth = depth+1;
                    cuiWindowDataType ret = findClosestChild(name, child, ref layerDepth);
                    if (ret != null)
                    {
                        if (closestDepth == -1)
                        {
                            closest = ret;
                            closestDepth = layerDepth;
                            continue;
                        }
                        if (layerDepth < closestDepth)
                        {
                            closest = ret;
                            closestDepth = layerDepth;
                            continue;
                        }
                    }
                }
            }
            depth = closestDepth;
            return closest;
        }

        private void applyNamePrefix(cuiWindowDataType wdt, string prefix)
        {
            wdt.Name = prefix + wdt.Name;
            foreach (cuiWindowDataType child in wdt.children)
            {
                applyNamePrefix(child, prefix);
            }
        }
    }
}
