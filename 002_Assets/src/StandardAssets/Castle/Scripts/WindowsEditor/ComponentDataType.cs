/*
 * Models a layout as a tree of named, typed nodes, each with attribute pairs, stylers and child
 * nodes, plus reference nodes that pull in another layout's top node and then override chosen
 * attributes. Nodes link upward through a parent field that addChild sets and removeChild clears,
 * and nodes built by the copy paths start with no parent. getDereferenceDataType produces a
 * detached deep copy of the tree. Because it is virtual, each reference node in the tree applies
 * its own replacement list to its copy. Replacements find their target first with the
 * colon-separated getWdtByPath and, failing that, with the breadth-first getNearestWDT.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Castle;
using Castle.Utilities;
using UnityEngine;
using CyleTia.Sim;
using Castle.Serialization;

namespace Castle
{
    /// <summary>
    /// cuiWindowDataType represents how all data is represented in the XML file
    /// </summary>
    public class cuiWindowDataType
    {
        /// <summary>
        /// Upward link that removeChild checks before clearing it. It is null for top-level nodes
        /// and for every node built by the copy constructor or getDereferenceDataType.
        /// </summary>
        protected cuiWindowDataType parent;
        protected string type = string.Empty;
        protected string name = string.Empty;
        /// <summary>
        /// Order matters to removeAttribute(string), which drops only the first pair with a given
        /// key.
        /// </summary>
        public List<cuiAttributePair> attributes = new List<cuiAttributePair>();
        public List<cuiWindowDataType> children = new List<cuiWindowDataType>();
        public List<cuiStylerDataType> stylers = new List<cuiStylerDataType>();

        public cuiWindowDataType()
        {
            init(null, string.Empty, string.Empty);
        }

        /// <summary>
        /// Children are copied recursively, but the attribute and styler lists only get new list
        /// objects holding the same item instances, so the original and the copy share
        /// cuiAttributePair objects. Each copied child is a plain cuiWindowDataType with a null
        /// Parent, even when the source child is a reference node. Type and name come from the
        /// fields, not from the overridable Name.
        /// </summary>
        public cuiWindowDataType(cuiWindowDataType copy)
        {
            init(null, copy.type, copy.name);
            this.attributes = new List<cuiAttributePair>(copy.attributes);
            this.stylers = new List<cuiStylerDataType>(copy.stylers);
            this.children = new List<cuiWindowDataType>(copy.children.Count);
            for (int i = 0; i < copy.children.Count; ++i)
            {
                this.children.Add(new cuiWindowDataType(copy.children[i]));
            }
        }

        public cuiWindowDataType(string type, string name)
        {
            init(null, type, name);
        }

        public cuiWindowDataType(cuiWindowDataType parent, string type, string name)
        {
            init(parent, type, name);
        }

        private void init(cuiWindowDataType parent, string type, string name)
        {
            this.parent = parent;
            this.type = type;
            this.name = name;
        }

        public cuiWindowDataType Parent
        {
            get { return parent; }
        }

        protected void setParent(cuiWindowDataType newParent)
        {
            parent = newParent;
        }

        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public void addAttribute(string key, string type, string val)
        {
            attributes.Add(new cuiAttributePair(key, type, val));
        }

        public void addAttribute(string key, string val)
        {
            attributes.Add(new cuiAttributePair(key, val));
        }

        public void addAttribute(cuiAttributePair attr)
        {
            attributes.Add(attr);
        }

        /// <summary>
        /// Removes only the first pair whose Key matches, leaving later duplicates in place, and
        /// does nothing when no key matches.
        /// </summary>
        public void removeAttribute(string key)
        {
            cuiAttributePair toRemove = null;
            foreach (cuiAttributePair attr in attributes)
            {
                if (attr.Key == key)
                {
                    toRemove = attr;
                    break;
                }
            }
            if(toRemove != null)
            {
                attributes.Remove(toRemove);
            }
        }

        /// <summary>
        /// Removes cuiAttributePair from the WDT
        /// </summary>
        /// <param name="attr"> The attribute in the cuiAttributePair to remove</param>
        public void removeAttribute(cuiAttributePair attr)
        {
            attributes.Remove(attr);
        }

        /// <summary>
        /// Re-parents the child without taking it out of an earlier parent's children list, so a
        /// node added twice appears in both lists while Parent names the latest one.
        /// </summary>
        public void addChild(cuiWindowDataType child)
        {
            child.parent = this;
            children.Add(child);
        }

        /// <summary>
        /// Parent is cleared only while it still points here, so removing a child that has since
        /// been added elsewhere leaves its newer parent intact.
        /// </summary>
        public void removeChild(cuiWindowDataType child)
        {
            if(child.Parent == this)
            {
                child.parent = null;
            }
            children.Remove(child);
        }

        /// <summary>
        /// Searches children for the component or window data type with a specific path.
        /// Path is ex. WindowName:fileName:gameObject
        /// </summary>
        /// <param name="path">The path to the thing you're looking for</param>
        /// <param name="top">The top level WDT, like the WindowName in the above example</param>
        /// <returns>WDT off the path, if it exists</returns>
        public static cuiWindowDataType getWdtByPath(string path, cuiWindowDataType top)
        {
            // For "Win:File:Button", a direct child whose name field equals "Button" is returned
            // at once; otherwise a child whose Name equals "Win" is searched again with
            // "File:Button". The last segment is compared with the raw name field and the first
            // with the Name property, which for a reference node may be its replacement name.
            string[] childrenToSearch = path.Split(':');
            cuiWindowDataType toReturn = null;
            if (top != null)
            {
                foreach (cuiWindowDataType child in top.children)
                {
                    if (child.name == childrenToSearch[childrenToSearch.Length - 1])
                    {
                        return child;
                    }
                    else if (child.Name == childrenToSearch[0])
                    {
                        // Scanning continues after this recursive search, so when several children
                        // match the first segment, the value returned comes from the last of them.
                        toReturn = getWdtByPath(path.Substring(path.IndexOf(':') +1), child);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// This finds the closest version of the WDT with the name specified
        /// Best case, it's found in the children, but this moves recursively
        /// like a horizontal breadth-first search.
        /// </summary>
        /// <param name="name">The name of the WDT to search for</param>
        /// <param name="top">The WDT at the top of the hierarchy</param>
        /// <returns>The closest WDT to top that is named </returns>
        public static cuiWindowDataType getNearestWDT(string name, cuiWindowDataType top)
        {
            // Runs a queue-based breadth-first search in which the helper checks one node and
            // hands back its children to append to the queue. Example: top has children A and B,
            // and A has child C. Searching for "C" checks top, then A (the queue becomes B, C),
            // then B, then C. Shallower matches therefore win, and ties go to earlier siblings.
            // Returns null when nothing matches; top must not be null.
            List<cuiWindowDataType> nextLevel;
            cuiWindowDataType ret = getNearestWDT(name, top, out nextLevel);

            while (ret == null && nextLevel.Count > 0)
            {
                List<cuiWindowDataType> thisLevel = null;
                ret = getNearestWDT(name, nextLevel[0], out thisLevel);
                // remove the front of the list because we just looked it up
                nextLevel.RemoveAt(0);
                if (thisLevel.Count > 0)
                {
                    nextLevel.AddRange(thisLevel.GetRange(0, thisLevel.Count));
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks only top itself. On a miss, nextLevel receives top's direct children so the
        /// caller can enqueue them. The list is always new, even on a match.
        /// </summary>
        protected static cuiWindowDataType getNearestWDT(string name, cuiWindowDataType top, out List<cuiWindowDataType> nextLevel)
        {
            nextLevel = new List<cuiWindowDataType>();
            if (top.Name == name)
            {
                return top;
            }
            nextLevel.Capacity = top.children.Count;
            foreach (cuiWindowDataType child in top.children)
            {
                nextLevel.Add(child);
            }
            return null;
        }

        public void replaceAttribute()
        {
        }

        private string ToString(int indent)
        {
            string tabs = new string(' ', indent);
            string ret = string.Empty;
            ret += tabs + "Name: " + Name + "\n";
            foreach (cuiAttributePair attr in attributes)
            {
                ret += tabs + "\t" + attr.Key + ": " + attr.Type + " : " + attr.Value + "\n";
            }
            foreach (cuiWindowDataType compData in children)
            {
                ret += "\n" + compData.ToString(indent + 1);
            }
            ret += "\n";
            return ret;
        }

        /// <summary>
        /// Some Data Types are more shallow copies than others. This gets a deep copy back for all of them.
        /// </summary>
        /// <returns>Returns a deep copy of the cuiWindowDataType it's called on</returns>
        public virtual cuiWindowDataType getDereferenceDataType()
        {
            // Uses the Name property, so a reference node's copy takes its replacement name.
            // Attribute and styler items are shared, as in the copy constructor. Children are
            // copied through the virtual call, so nested reference nodes apply their own
            // replacements.
            cuiWindowDataType newWDT = new cuiWindowDataType(null, Type, Name);
            newWDT.attributes = new List<cuiAttributePair>(attributes);
            newWDT.stylers = new List<cuiStylerDataType>(stylers);
            newWDT.children = new List<cuiWindowDataType>(children.Count);
            for (int i = 0; i < children.Count; ++i)
            {
                newWDT.children.Add(children[i].getDereferenceDataType());
            }
            return newWDT;
        }
    }

    /// <summary>
    /// wdbRef is used as a pointer to a whole window, including components.
    /// </summary>
    public class cuiWindowReferenceType : cuiWindowDataType
    {
        protected cuiWindowDataType sourceWDT;
        public string replacementName = string.Empty;
        public string prefix = string.Empty;
        public string sourcePath = string.Empty;

        public List<cuiAttribute_Replacement> replaceAttributes = new List<cuiAttribute_Replacement>();

        public cuiWindowReferenceType(cuiWindowDataType parent, string sourcePath, string replacementName, string prefix)
            : base(parent, string.Empty, string.Empty)
        {
            this.replacementName = replacementName;
            this.prefix = prefix;
            this.sourcePath = sourcePath;
        }

        public string ReplacementName { get { return replacementName; } }
        public string Prefix { get { return prefix; } }
        public string SourcePath { get { return sourcePath; } }

        /// <summary>
        /// Only the getter is overridden. Setting Name writes the inherited name field, but reads
        /// keep returning replacementName while it is non-empty.
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.replacementName != string.Empty)
                {
                    return this.replacementName;
                }
                return base.Name;
            }
        }

        /// <summary>
        /// Takes over deref's name and type, appends its attributes and stylers, and moves its
        /// children under this node. addChild repoints each child's Parent here, although the
        /// children also stay in deref's own list. When deref is itself a reference node, the cast
        /// selects the protected overload so its pending replacements are added too.
        /// </summary>
        public void setDerefWindowDataType(cuiWindowDataType deref)
        {
            name = deref.Name;
            type = deref.Type;
            attributes.AddRange(deref.attributes);
            stylers.AddRange(deref.stylers);
            foreach (cuiWindowDataType child in deref.children)
            {
                this.addChild(child);
            }
            if (deref is cuiWindowReferenceType)
            {
                setDerefWindowDataType((cuiWindowReferenceType)deref);
            }
            sourceWDT = deref;
        }

        protected void setDerefWindowDataType(cuiWindowReferenceType deref)
        {
            replaceAttributes.AddRange(deref.replaceAttributes);
        }

        public void addReplaceAttribute(string _windowName, string _attributeName, string _type, string _value)
        {
            addReplaceAttribute(new cuiAttribute_Replacement(_windowName, _attributeName, _type, _value));
        }

        public void addReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Add(replace);
        }

        public void removeReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Remove(replace);
        }

        public void removeReplaceAttribute(string _windowName, string _attributeName)
        {
            cuiAttribute_Replacement toRemove = null;
            foreach (cuiAttribute_Replacement replace in replaceAttributes)
            {
                if (replace.window == _windowName && replace.attr == _attributeName)
                {
                    toRemove = replace;
                    break;
                }
            }

            if (toRemove != null)
            {
                removeReplaceAttribute(toRemove);
            }
        }

        /// <summary>
        /// Replacements run on the detached copy, so the referenced source tree is left unchanged.
        /// Each one removes the first attribute with the same key and adds a new pair with the
        /// replacement's type and value; when no such key exists, it simply adds the pair. A
        /// replacement whose window resolves neither as a path nor as a nearest name is skipped.
        /// getNearestWDT compares the whole window string, so a colon path that getWdtByPath misses
        /// is not split again.
        /// </summary>
        public override cuiWindowDataType getDereferenceDataType()
        {
            cuiWindowDataType newWDT = base.getDereferenceDataType();

            // apply the changes
            foreach (cuiAttribute_Replacement replace in replaceAttributes)
            {
                cuiWindowDataType foundWDT = cuiWindowDataType.getWdtByPath(replace.window, newWDT);
                if (foundWDT == null)
                {
                    foundWDT = cuiWindowDataType.getNearestWDT(replace.window, newWDT);
                }
                if (foundWDT != null)
                {
                    foundWDT.removeAttribute(replace.attr);
                    foundWDT.addAttribute(replace.attr, replace.type, replace.Value);
                }
            }

            return newWDT;
        }
    }

    /// <summary>
    /// An attribute name, its type and its value.
    /// </summary>
    public class cuiAttributePair
    {
        public string attr;
        public string type;
        public string value;

        public cuiAttributePair()
        {
        }

        /// <summary>
        /// Leaves type null.
        /// </summary>
        public cuiAttributePair(string _attributeName, string _value)
        {
            attr = _attributeName;
            value = _value;
        }

        public cuiAttributePair(string _attributeName, string _type, string _value)
        {
            attr = _attributeName;
            type = _type;
            value = _value;
        }

        public string Key
        {
            get { return attr; }
        }
        public string Type
        {
            get { return type; }
        }
        public string Value
        {
            get { return value; }
        }
    }

    public class cuiAttribute_Replacement : cuiAttributePair
    {
        /// <summary>
        /// Target node for the replacement. getDereferenceDataType reads it first as a
        /// colon-separated path and then as a single node name.
        /// </summary>
        public string window;

        public cuiAttribute_Replacement(string _windowName, string _attributeName, string _value)
            : base(_attributeName, _value)
        {
            window = _windowName;
        }

        public cuiAttribute_Replacement(string _windowName, string _attributeName, string _type, string _value)
            : base(_attributeName, _type, _value)
        {
            window = _windowName;
        }
    }
}
