/*
 * Holds a list of named color pairs that XML serialization reads and writes. Each ColorSet keeps
 * both colors only as strings, which are all that gets persisted, and turns them into Color32
 * values when the typed properties are read.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle;

namespace CyleTia
{
    public class ColorScheme : Castle.Serialization.iSerializable
    {
        [XmlArray("Colors"), XmlArrayItem("ColorSet")]
        public List<ColorSet> Colors;
        
        public class ColorSet
        {
            public string name = string.Empty;
            public string primary_color = string.Empty;
            public string secondary_color = string.Empty;

            /// <summary>
            /// The string is converted again on every read, and nothing is cached.
            /// </summary>
            [XmlIgnore]
            public Color32 PrimaryColor
            {
                get
                {
                    return dtFactory.makeColor32(primary_color);
                }
            }
            [XmlIgnore]
            public Color32 SecondaryColor
            {
                get
                {
                    return dtFactory.makeColor32(secondary_color);
                }
            }
        }
    }
}
