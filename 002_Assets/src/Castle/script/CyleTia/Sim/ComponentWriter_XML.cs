/*
 * Builds an XML description of a Unity object hierarchy by walking GameObjects, Transforms and
 * components with reflection. Each write overload creates a new document in xmlDoc, with an XML
 * declaration and a castleUiLayout root, and hands the input to a readWDT overload.
 * saveToPath(string) and getValue only read that stored document, so a write call must come first.
 * The readWDT overloads call each other: GameObjects lead to their iSimState components and child
 * GameObjects, components and iSerializable values lead to their public members, and Transforms
 * lead to their child Transforms. Array and collection members go through handleArray and
 * handelCollection, which can call readWDT again for the items they hold.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;



using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System;
using System.Globalization;
using Castle.Serialization;

namespace CyleTia.Sim{
    public class ComponentWriter_XML {
        /// <summary>
        /// Holds the document built by the most recent write call, and each write replaces it. It
        /// stays null until the first write, so saveToPath(string) and getValue rely on an earlier
        /// write or saveToPath(GameObject/Transform) call.
        /// </summary>
        protected XmlDocument xmlDoc;
        public ComponentWriter_XML() {
        }

        /// <summary>
        /// The document for a GameObject root nests every iSimState component and child GameObject
        /// below a single GameObject element under castleUiLayout.
        /// </summary>
        public void write(GameObject topWindow) {
            xmlDoc = new XmlDocument();
            // The declaration is appended before the root element because XmlDocument only accepts
            // a declaration as the first node of the document.
            XmlNode metaNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
            XmlNode GameObject = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
            xmlDoc.AppendChild(metaNode);
            xmlDoc.AppendChild(GameObject);
            readWDT(xmlDoc, GameObject, topWindow);
        }

        /// <summary>
        /// Same document shape as the GameObject overload, but the tree below the root is made of
        /// Transform elements, so only the transform data and the child hierarchy are recorded and
        /// no components are.
        /// </summary>
        public void write(Transform topWindow) {
            xmlDoc = new XmlDocument();
            XmlNode metaNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
            XmlNode GameObject = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
            xmlDoc.AppendChild(metaNode);
            xmlDoc.AppendChild(GameObject);
            readWDT(xmlDoc, GameObject, topWindow);
        }

        /// <summary>
        /// Each listed component becomes a sibling Component element directly under castleUiLayout,
        /// in list order. An empty list yields a document holding only the declaration and an empty
        /// root.
        /// </summary>
        public void write(List<Component> windows) {
            xmlDoc = new XmlDocument();
            XmlNode metaNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
            XmlNode GameObject = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
            xmlDoc.AppendChild(metaNode);
            xmlDoc.AppendChild(GameObject);
            foreach(var wdt in windows) {
                readWDT(xmlDoc, GameObject, wdt);
            }
        }
        /// <summary>
        /// Rebuilds the document from the given root and then writes it to the file path, replacing
        /// whatever xmlDoc held before.
        /// </summary>
        public void saveToPath(GameObject topWindow, string resourcePath) {
            write(topWindow);
            xmlDoc.Save(resourcePath);
        }

        public void saveToPath(Transform topWindow, string resourcePath) {
            write(topWindow);
            xmlDoc.Save(resourcePath);
        }

        /// <summary>
        /// Saves the stored document without rebuilding it, so the file reflects whatever the last
        /// write call produced.
        /// </summary>
        public void saveToPath(string resourcePath) {
            xmlDoc.Save(resourcePath);
        }

        /// <summary>
        /// Returns the whole stored document as one string, including the declaration.
        /// </summary>
        public string getValue() {
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Creates a GameObject element carrying only a name attribute. When parent is null the
        /// element stays detached, but it is still filled and returned. Components are written
        /// before child GameObjects, and children follow transform order, so sibling order in the
        /// XML matches the hierarchy.
        /// </summary>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, GameObject wdt) {
            XmlNode GameObject = xmlDoc.CreateNode(XmlNodeType.Element, "GameObject", null);
            if(parent != null) {
                parent.AppendChild(GameObject);
            }
            XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            name.Value = wdt.name;
            GameObject.Attributes.Append(name);
            // Only components that implement iSimState are kept and are then cast back to
            // Component. For example, an object holding a Transform, a renderer and one iSimState
            // script yields a single Component element, unless the other two also implement that
            // interface.
            Component[] components = wdt.GetComponents<UnityEngine.Component>().OfType<iSimState>().Cast<Component>().ToArray();
            for(int i = 0; i < components.Length; i++) {
                readWDT(xmlDoc, GameObject, components[i]);
            }
            for(int i = 0; i < wdt.transform.childCount; i++) {
                readWDT(xmlDoc, GameObject, wdt.transform.GetChild(i).gameObject);
            }
            return GameObject;
        }

        /// <summary>
        /// Writes a Component element with the owning GameObject's name, because Component.name
        /// returns that name, and the component's full type name. It then writes public instance
        /// properties first and public instance fields second. Each member whose type sits in the
        /// namespace exactly named UnityEngine, or which carries XmlIgnore, is skipped. Each
        /// remaining member is routed to a nested CustomClass, Collection, Property or Field
        /// element.
        /// </summary>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, UnityEngine.Component wdt) {
            Debug.LogWarning(wdt.name + ": read Component");
            XmlNode Component = xmlDoc.CreateNode(XmlNodeType.Element, "Component", null);
            if(parent != null) {
                parent.AppendChild(Component);
            }
            XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            name.Value = wdt.name;
            XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            type.Value = wdt.GetType().ToString();
            Component.Attributes.Append(name);
            Component.Attributes.Append(type);
            // Inherited public properties are included, so members such as name and tag, of type
            // System.String, pass the namespace filter and are written as Property elements next
            // to the component's own members.
            foreach(var property in wdt.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
                // The comparison is exact, so types from sub-namespaces such as UnityEngine.UI are
                // not skipped, while Vector3, GameObject or Transform members are.
                if(property.PropertyType.Namespace != "UnityEngine") {
                    if(property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0)
                        continue;
                    // Interfaces are matched by full name here. If the getter returns null, a
                    // fresh instance from the public parameterless constructor is serialized
                    // instead, without being stored back on the component. A type lacking such a
                    // constructor makes GetConstructor return null, and the Invoke call then
                    // throws.
                    if(property.PropertyType.GetInterface("Castle.Serialization.iSerializable") != null) {
                        object obj = property.GetGetMethod().Invoke(wdt, null);
                        if(obj == null) {
                            obj = property.PropertyType.GetConstructor(new Type[0]).Invoke(null);
                        }
                        readWDT(xmlDoc, Component, property.Name, obj);
                    } else if(property.PropertyType.IsArray) {
                        handleArray(xmlDoc, Component, property, property.GetValue(wdt, null));
                    } else if(property.PropertyType.GetInterface("ICollection") != null) {
                        handelCollection(xmlDoc, Component, property, property.GetValue(wdt, null));
                    } else {
                        XmlNode member = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                        XmlAttribute memberName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute memberType = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        memberName.Value = property.Name;
                        memberType.Value = property.PropertyType.ToString();
                        member.Attributes.Append(memberName);
                        member.Attributes.Append(memberType);
                        // The text comes from ToString under the current culture, so floats may
                        // use a comma as the decimal mark. A null value is written as a single
                        // space rather than left empty.
                        member.InnerText = property.GetValue(wdt, null) != null ? property.GetValue(wdt, null).ToString() : " ";
                        Component.AppendChild(member);
                    }
                }
            }
            // Fields test array and collection before iSerializable, which is the reverse of the
            // property order. A type that is both a collection and iSerializable is therefore
            // written as a Collection when it is a field and as a CustomClass when it is a
            // property.
            foreach(var field in wdt.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                if(field.FieldType.Namespace != "UnityEngine") {
                    if(field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0)
                        continue;
                    Debug.Log(field.FieldType);
                    Debug.Log(field.FieldType.IsArray);
                    Debug.Log(field.FieldType.IsGenericType);
                    if(field.FieldType.IsArray) {
                        handleArray(xmlDoc, Component, field, field.GetValue(wdt));
                    } else if(field.FieldType.GetInterface("ICollection") != null) {
                        handelCollection(xmlDoc, Component, field, field.GetValue(wdt));
                    } else if(field.FieldType.GetInterface("Castle.Serialization.iSerializable") != null) {
                        // Unlike the property branch, a null iSerializable field is replaced by a
                        // new instance that is assigned back to the component, so writing XML
                        // changes the live object.
                        if(field.GetValue(wdt) == null) {
                            field.SetValue(wdt, field.FieldType.GetConstructor(new Type[0]).Invoke(null));
                        }
                        readWDT(xmlDoc, Component, field.Name, field.GetValue(wdt));
                    } else {
                        // Plain fields take the same shape as plain properties, with a name, the
                        // full type name and ToString text, but use a Field element so a reader
                        // can tell the two member kinds apart.
                        XmlNode member = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                        XmlAttribute memberName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute memberType = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        memberName.Value = field.Name;
                        memberType.Value = field.FieldType.ToString();
                        member.Attributes.Append(memberName);
                        member.Attributes.Append(memberType);
                        member.InnerText = field.GetValue(wdt) != null ? field.GetValue(wdt).ToString() : " ";
                        Component.AppendChild(member);
                    }
                }
            }
            return Component;
        }

        /// <summary>
        /// A null array produces no element and returns null. Otherwise a Collection element with
        /// the field name and the array's assembly-qualified type holds one Field per item, named
        /// by its index. For example, int[] {3, 5} gives Field name "0" text "3" and Field name "1"
        /// text "5", both typed System.Int32.
        /// </summary>
        static XmlNode handleArray(XmlDocument xmlDoc, XmlNode parent, FieldInfo info, object obj) {
            if(obj == null) return null;
            Debug.Log(obj.GetType());
            System.Collections.IList objList = obj as System.Collections.IList;
            XmlNode CustomClass = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            if(parent != null) {
                parent.AppendChild(CustomClass);
            }
            XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            name.Value = info.Name;
            XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            type.Value = info.FieldType.AssemblyQualifiedName;
            CustomClass.Attributes.Append(name);
            CustomClass.Attributes.Append(type);

            for(int i = 0; i < objList.Count; ++i) {
                XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                memberName_1.Value = i.ToString();
                // Every item is written as ToString text, so arrays of GameObjects or
                // iSerializable objects do not recurse into readWDT the way list items do.
                memberType_1.Value = info.FieldType.GetElementType().ToString();
                member_1.Attributes.Append(memberName_1);
                member_1.Attributes.Append(memberType_1);
                member_1.InnerText = objList[i] != null ? objList[i].ToString() : " ";
                CustomClass.AppendChild(member_1);
            }
            return CustomClass;
        }

        /// <summary>
        /// Mirrors the FieldInfo version, taking the name and type from the property so array
        /// properties and array fields produce the same XML shape.
        /// </summary>
        static XmlNode handleArray(XmlDocument xmlDoc, XmlNode parent, PropertyInfo info, object obj) {
            if(obj == null) return null;
            Debug.Log(obj.GetType());
            System.Collections.IList objList = obj as System.Collections.IList; 
            XmlNode CustomClass = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            if(parent != null) {
                parent.AppendChild(CustomClass);
            }
            XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            name.Value = info.Name;
            XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            type.Value = info.PropertyType.AssemblyQualifiedName;
            CustomClass.Attributes.Append(name);
            CustomClass.Attributes.Append(type);

            for(int i = 0; i < objList.Count; ++i) {
                XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);

                XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                memberName_1.Value = i.ToString();
                memberType_1.Value = info.PropertyType.GetElementType().ToString();
                member_1.Attributes.Append(memberName_1);
                member_1.Attributes.Append(memberType_1);
                member_1.InnerText = objList[i] != null ? objList[i].ToString() : " ";
                CustomClass.AppendChild(member_1);
            }
            return CustomClass;
        }
        /// <summary>
        /// A null collection produces nothing. Otherwise a Collection element is appended at once,
        /// and the content depends on the declared field type. Generic lists are handled item by
        /// item, and all other collections, such as dictionaries, are handled entry by entry across
        /// their generic arguments.
        /// </summary>
        static XmlNode handelCollection(XmlDocument xmlDoc, XmlNode parent, FieldInfo info, object obj) {
            if(obj == null) return null;
            XmlNode CustomClass = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            if(parent != null) {
                parent.AppendChild(CustomClass);
            }
            // Each list item is dispatched by its runtime type. A GameObject becomes a GameObject
            // element, an iSerializable becomes a CustomClass named by the item's type, and an
            // iSimState becomes a Component element. Anything else, including null items, becomes
            // a Field named "object" that is typed by the list's first generic argument.
            if(info.FieldType.GetInterface("IList") != null && info.FieldType.IsGenericType) {
                System.Collections.IList objList = obj as System.Collections.IList;
                XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                name.Value = info.Name;
                XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                type.Value = info.FieldType.AssemblyQualifiedName;
                CustomClass.Attributes.Append(name);
                CustomClass.Attributes.Append(type);
                for(int i = 0; i < objList.Count; ++i) {
                    Debug.Log(objList[i] != null ? objList[i].GetType() : null);
                    if(objList[i] != null && objList[i].GetType() == typeof(GameObject)) {
                        readWDT(xmlDoc, CustomClass, objList[i] as GameObject);
                    } else if(objList[i] != null && objList[i].GetType().GetInterface("Castle.Serialization.iSerializable") != null) {
                        if(objList[i] == null) {
                            objList[i] = info.FieldType.GetConstructor(new Type[0]).Invoke(null);
                        }
                        readWDT(xmlDoc, CustomClass, objList[i].GetType().ToString(), objList[i]);
                    } else if(objList[i] != null && objList[i].GetType().GetInterface("iSimState") != null) {
                        Debug.Log(objList[i]);
                        if(objList[i] == null) {
                            Debug.Log("null");
                        }
                        readWDT(xmlDoc, CustomClass, objList[i] as UnityEngine.Component);
                    } else {
                        XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);

                        XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        memberName_1.Value = "object";
                        memberType_1.Value = info.FieldType.GetGenericArguments()[0].ToString();
                        member_1.Attributes.Append(memberName_1);
                        member_1.Attributes.Append(memberType_1);
                        member_1.InnerText = objList[i] != null ? objList[i].ToString() : " ";
                        CustomClass.AppendChild(member_1);
                    }
                }
            } else {
                // The type attribute drops everything from the backtick on. For example,
                // System.Collections.Generic.Dictionary`2[System.String,System.Int32] becomes
                // System.Collections.Generic.Dictionary, so the generic arguments only appear on
                // the child Field elements.
                System.Collections.ICollection objList = obj as System.Collections.ICollection;
                XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                name.Value = info.Name;
                XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                type.Value = info.FieldType.ToString().Split('`')[0];
                CustomClass.Attributes.Append(name);
                CustomClass.Attributes.Append(type);
                Debug.Log(objList.Count);
                Debug.Log(info.FieldType.GetGenericArguments().Length);
                foreach(object i in objList) {
                    // The inner loop runs once per generic argument, so an entry of a two-argument
                    // type is examined twice, with n as 0 and 1, and n picks the entry's nth
                    // public property.
                    for(int n = 0; n < info.FieldType.GetGenericArguments().Length; n++) {
                        Debug.Log(info.Name + " : " + info.FieldType.GetGenericArguments()[n]);
                        // For a GameObject argument, the entry's nth property value is read as the
                        // GameObject to serialize after its member names are logged.
                        if(info.FieldType.GetGenericArguments()[n] == typeof(GameObject)) {
                            for(int j = 0; j < i.GetType().GetProperties().Length; j++) {
                                Debug.Log(i.GetType().GetProperties()[j].Name);
                            }
                            for(int j = 0; j < i.GetType().GetFields().Length; j++) {
                                Debug.Log(i.GetType().GetFields()[j].Name);
                            }
                            readWDT(xmlDoc, CustomClass, i.GetType().GetProperties()[n].GetValue(i, null) as GameObject);
                        } else if(info.FieldType.GetGenericArguments()[n].GetInterface("Castle.Serialization.iSerializable") != null) {
                        } else if(entryValue(i, n) != null && entryValue(i, n).GetType().GetInterface("iSimState") != null) {
                            readWDT(xmlDoc, CustomClass, i.GetType().GetProperties()[n].GetValue(i, null) as UnityEngine.Component);
                        }
                        else {
                            // Even n is labelled Key and odd n Value. For a Dictionary<string,int>
                            // holding "a" to 1, the result is Field Key typed System.String with
                            // text "a" and Field Value typed System.Int32 with text "1", with both
                            // texts produced by entryText.
                            XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);

                            XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                            XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                            memberName_1.Value = (n % 2 == 0) ? "Key" : "Value";
                            memberType_1.Value = info.FieldType.GetGenericArguments()[n].ToString();
                            member_1.Attributes.Append(memberName_1);
                            member_1.Attributes.Append(memberType_1);
                            member_1.InnerText = entryText(i, n);
                            CustomClass.AppendChild(member_1);
                        }
                    }
                }
            }
            return CustomClass;
        }
        /// <summary>
        /// Property counterpart of the FieldInfo version. Declared type, name and generic arguments
        /// come from the PropertyInfo, and items are dispatched the same way.
        /// </summary>
        static XmlNode handelCollection(XmlDocument xmlDoc, XmlNode parent, PropertyInfo info, object obj) {
            if(obj == null) return null;
            XmlNode CustomClass = xmlDoc.CreateNode(XmlNodeType.Element, "Collection", null);
            if(parent != null) {
                parent.AppendChild(CustomClass);
            }
            // Generic list branch, with the same per-item routing as the field version:
            // GameObject, iSerializable, iSimState, then a plain "object" Field.
            if(info.PropertyType.GetInterface("IList") != null && info.PropertyType.IsGenericType) {
                System.Collections.IList objList = obj as System.Collections.IList;
                XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                name.Value = info.Name;
                XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                type.Value = info.PropertyType.AssemblyQualifiedName;
                CustomClass.Attributes.Append(name);
                CustomClass.Attributes.Append(type);
                for(int i = 0; i < objList.Count; ++i) {
                    Debug.Log(objList[i] != null ? objList[i].GetType() : null);
                    if(objList[i] != null && objList[i].GetType() == typeof(GameObject)) {
                        readWDT(xmlDoc, CustomClass, objList[i] as GameObject);
                    } else if(objList[i] != null && objList[i].GetType().GetInterface("Castle.Serialization.iSerializable") != null) {
                        if(objList[i] == null) {
                            objList[i] = info.PropertyType.GetConstructor(new Type[0]).Invoke(null);
                        }
                        readWDT(xmlDoc, CustomClass, objList[i].GetType().ToString(), objList[i]);
                    } else if(objList[i] != null && objList[i].GetType().GetInterface("iSimState") != null) {
                        Debug.Log(objList[i]);
                        if(objList[i] == null) {
                            Debug.Log("null");
                        }
                        readWDT(xmlDoc, CustomClass, objList[i] as UnityEngine.Component);
                    } 
                    else {
                        XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);

                        XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        memberName_1.Value = "object";
                        memberType_1.Value = info.PropertyType.GetGenericArguments()[0].ToString();
                        member_1.Attributes.Append(memberName_1);
                        member_1.Attributes.Append(memberType_1);
                        member_1.InnerText = objList[i] != null ? objList[i].ToString() : " ";
                        CustomClass.AppendChild(member_1);
                    }
                }
            } else {
                // Non-list branch: the type name is cut at the backtick and each entry is written
                // once per generic argument, with Key and Value labels alternating by n.
                System.Collections.ICollection objList = obj as System.Collections.ICollection;
                XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                name.Value = info.Name;
                XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                type.Value = info.PropertyType.ToString().Split('`')[0];
                CustomClass.Attributes.Append(name);
                CustomClass.Attributes.Append(type);
                Debug.Log(objList.Count);
                Debug.Log(info.PropertyType.GetGenericArguments().Length);
                foreach(object i in objList) {
                    for(int n = 0; n < info.PropertyType.GetGenericArguments().Length; n++) {
                        Debug.Log(info.Name + " : " + info.PropertyType.GetGenericArguments()[n]);
                        if(info.PropertyType.GetGenericArguments()[n] == typeof(GameObject)) {
                            for(int j = 0; j < i.GetType().GetProperties().Length; j++) {
                                Debug.Log(i.GetType().GetProperties()[j].Name);
                            }
                            for(int j = 0; j < i.GetType().GetFields().Length; j++) {
                                Debug.Log(i.GetType().GetFields()[j].Name);
                            }
                            readWDT(xmlDoc, CustomClass, i.GetType().GetProperties()[n].GetValue(i, null) as GameObject);
                        } else if(info.PropertyType.GetGenericArguments()[n].GetInterface("Castle.Serialization.iSerializable") != null) {
                        } else if(entryValue(i, n) != null && entryValue(i, n).GetType().GetInterface("iSimState") != null) {
                            readWDT(xmlDoc, CustomClass, i.GetType().GetProperties()[n].GetValue(i, null) as UnityEngine.Component);
                        }
                        else {
                            XmlNode member_1 = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);

                            XmlAttribute memberName_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                            XmlAttribute memberType_1 = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                            memberName_1.Value = (n % 2 == 0) ? "Key" : "Value";
                            memberType_1.Value = info.PropertyType.GetGenericArguments()[n].ToString();
                            member_1.Attributes.Append(memberName_1);
                            member_1.Attributes.Append(memberType_1);
                            member_1.InnerText = entryText(i, n);
                            CustomClass.AppendChild(member_1);
                        }
                    }
                }
            }
            return CustomClass;
        }

        /// <summary>
        /// Returns the nth public property value of a collection entry. It returns null for a null
        /// entry, for n past the property count, or for an indexed property that would need
        /// arguments. Its callers only use it to test whether that value implements iSimState.
        /// </summary>
        private static object entryValue(object i, int n) {
            if(i == null) return null;
            PropertyInfo[] props = i.GetType().GetProperties();
            return n < props.Length && props[n].GetIndexParameters().Length == 0 ? props[n].GetValue(i, null) : null;
        }

        /// <summary>
        /// KeyValuePair entries give their Key text for n == 0 and their Value text for any other
        /// n. Other entry types give the whole entry's ToString whatever n is. A null entry or null
        /// part becomes a single space.
        /// </summary>
        private static string entryText(object i, int n) {
            if(i == null) return " ";
            Type t = i.GetType();
            if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(KeyValuePair<,>)) {
                object v = t.GetProperty(n == 0 ? "Key" : "Value").GetValue(i, null);
                return v != null ? v.ToString() : " ";
            }
            return i.ToString();
        }

        /// <summary>
        /// Writes a Transform element that records only position, rotation and localScale, and then
        /// recurses into child Transforms in index order. Components on the object are not written
        /// on this path. Position and rotation are Unity's world-space values, not the local ones.
        /// </summary>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, Transform wdt) {
            XmlNode Transform = xmlDoc.CreateNode(XmlNodeType.Element, "Transform", null);
            if(parent != null) {
                parent.AppendChild(Transform);
            }
            XmlAttribute name = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            name.Value = wdt.name;
            XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            type.Value = wdt.GetType().ToString();
            Transform.Attributes.Append(name);
            Transform.Attributes.Append(type);
            foreach(var property in wdt.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
                if(property.Name == "position" || property.Name == "rotation" || property.Name == "localScale") {
                    // A property whose type implements iSerializable becomes a nested CustomClass
                    // instead of a comma-separated Property.
                    if(property.PropertyType.GetInterface("Castle.Serialization.iSerializable") != null) {
                        readWDT(xmlDoc, Transform, property.Name, property.GetGetMethod().Invoke(wdt, null));
                    } else {
                        XmlNode member = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                        XmlAttribute memberName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                        XmlAttribute memberType = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                        memberName.Value = property.Name;
                        memberType.Value = property.PropertyType.ToString();
                        member.Attributes.Append(memberName);
                        member.Attributes.Append(memberType);

                        var temp = property.GetValue(wdt, null);
                        // Vectors are written with the invariant culture as "x,y,z", so (1.5, 0,
                        // -2) gives "1.5,0,-2" in any locale. Quaternions add w as a fourth value.
                        // Any other value type leaves the Property element without text.
                        if(temp.GetType() == typeof(Vector3)) {
                            Vector3 v3 = (Vector3)temp;
                            member.InnerText = v3.x.ToString(CultureInfo.InvariantCulture) + "," + v3.y.ToString(CultureInfo.InvariantCulture) + "," + v3.z.ToString(CultureInfo.InvariantCulture);
                        } else if(temp.GetType() == typeof(Quaternion)) {
                            Quaternion quat = (Quaternion)temp;
                            member.InnerText = quat.x.ToString(CultureInfo.InvariantCulture) + "," + quat.y.ToString(CultureInfo.InvariantCulture) + "," + quat.z.ToString(CultureInfo.InvariantCulture) + "," + quat.w.ToString(CultureInfo.InvariantCulture);
                        }
                        Transform.AppendChild(member);
                    }
                }
            }
            for(int i = 0; i < wdt.childCount; ++i) {
                readWDT(xmlDoc, Transform, wdt.GetChild(i));
            }
            return Transform;
        }

        /// <summary>
        /// Writes a CustomClass element named by the caller, which passes either a member name or
        /// an item's type name. A null value gets a type of a single space and no children. Member
        /// routing matches the component overload, except that null iSerializable members are
        /// passed on as null and not constructed.
        /// </summary>
        public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, string name, object wdt) {
            XmlNode CustomClass = xmlDoc.CreateNode(XmlNodeType.Element, "CustomClass", null);
            if(parent != null) {
                parent.AppendChild(CustomClass);
            }
            if(wdt == null) {
                Debug.Log(name);
            }
            XmlAttribute xmlname = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
            xmlname.Value = name;
            XmlAttribute type = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
            type.Value = wdt != null ? wdt.GetType().ToString() : " ";
            CustomClass.Attributes.Append(xmlname);
            CustomClass.Attributes.Append(type);
            if(wdt != null) {
                // The parameterless GetProperties and GetFields also return public static members,
                // so static values of the class are written next to instance ones.
                foreach(var property in wdt.GetType().GetProperties()) {
                    if(property.PropertyType.Namespace != "UnityEngine") {
                        if(property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0)
                            continue;
                        if(property.PropertyType.GetInterface("Castle.Serialization.iSerializable") != null) {
                            readWDT(xmlDoc, CustomClass, property.Name, property.GetGetMethod().Invoke(wdt, null));
                        } else if(property.PropertyType.IsArray) {
                            handleArray(xmlDoc, CustomClass, property, property.GetValue(wdt, null));
                        } else if(property.PropertyType.GetInterface("ICollection") != null) {
                            handelCollection(xmlDoc, CustomClass, property, property.GetValue(wdt, null));
                        } else {
                            XmlNode member = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
                            XmlAttribute memberName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                            XmlAttribute memberType = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                            memberName.Value = property.Name;
                            memberType.Value = property.PropertyType.ToString();
                            member.Attributes.Append(memberName);
                            member.Attributes.Append(memberType);
                            // A null plain property is logged with its name, type and owner before
                            // being written as a single-space Property.
                            if(property.GetValue(wdt, null) == null) {
                                Debug.Log(property.Name);
                                Debug.Log(property.PropertyType);
                                Debug.Log(wdt);
                                Debug.Log(property.GetValue(wdt, null));
                            }
                            member.InnerText = property.GetValue(wdt, null) != null ? property.GetValue(wdt, null).ToString() : " ";
                            CustomClass.AppendChild(member);
                        }
                    }
                }
                // Fields check iSerializable first here, unlike the component overload, so the
                // routing order matches the properties of this overload.
                foreach(var field in wdt.GetType().GetFields()) {
                    if(field.FieldType.Namespace != "UnityEngine") {
                        if(field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0)
                            continue;
                        if(field.FieldType.GetInterface("Castle.Serialization.iSerializable") != null) {
                            readWDT(xmlDoc, CustomClass, field.Name, field.GetValue(wdt));
                        } else if(field.FieldType.IsArray) {
                            handleArray(xmlDoc, CustomClass, field, field.GetValue(wdt));
                        } else if(field.FieldType.GetInterface("ICollection") != null) {
                            handelCollection(xmlDoc, CustomClass, field, field.GetValue(wdt));
                        } else {
                            XmlNode member = xmlDoc.CreateNode(XmlNodeType.Element, "Field", null);
                            XmlAttribute memberName = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
                            XmlAttribute memberType = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
                            memberName.Value = field.Name;
                            memberType.Value = field.FieldType.ToString();
                            member.Attributes.Append(memberName);
                            member.Attributes.Append(memberType);
                            member.InnerText = field.GetValue(wdt) != null ? field.GetValue(wdt).ToString() : " ";
                            CustomClass.AppendChild(member);
                        }
                    }
                }
            }
            return CustomClass;
        }
    }
}
