/*
 * Holds four layout strings for a guide view as XML-serializable settings; both constructors pass
 * the fixed name "GuideViewConfiguration" to the base configuration.
 */
#region Using Directives

using System;
using System.Xml.Serialization;
using static Castle.Defines;
using CyleTia.Configuration;
using UnityEngine;

#endregion


namespace CyleTia.Configuration
{
    /// <summary>
    /// Sets the XML type name explicitly, so serialized data keeps this full dotted name.
    /// </summary>
    [XmlTypeAttribute("CyleTia.Configuration.GuideViewConfiguration")]
    public class GuideViewConfiguration : ProjectConfiguration
    {
        public String NativeLayout;
        public String Aspect16x9Layout;
        public String LayoutCreator_11x10Layout;
        public String FullScreenLayout;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialize; fields stay null
        /// until filled.
        /// </summary>
        public GuideViewConfiguration () : base("GuideViewConfiguration")
        {
            
        }

        /// <summary>
        /// Copies each argument into its field unchanged.
        /// </summary>
        public GuideViewConfiguration (String NativeLayout, String Aspect16x9Layout, String LayoutCreator_11x10Layout, String FullScreenLayout) : base("GuideViewConfiguration") {
            this.NativeLayout = NativeLayout;
            this.Aspect16x9Layout = Aspect16x9Layout;
            this.LayoutCreator_11x10Layout = LayoutCreator_11x10Layout;
            this.FullScreenLayout = FullScreenLayout;
        }
    }
}
