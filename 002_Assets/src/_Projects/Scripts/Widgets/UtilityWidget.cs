/*
 * Declares a Widget subclass with no added members, serialized under a fixed XML type name.
 */
using UnityEngine;
using Castle.Utilities;
using Castle;
using Castle.Generics;
using Castle.ObjectExtension;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
    [XmlType("CyleTia.Widgets.UtilityWidget")]
    public class UtilityWidget : Widget
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public UtilityWidget() : base() { }
    }
}
