/*
 * Container for case pages that registers them with the base container and exposes them as iPage
 * and iUnitModel views. Subsection and locked hide the base members with new and always read
 * false, since their setters never store a value. Title maps onto the base Name, and the explicit
 * iSection members forward colors and access level to members reached through this.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.UI;
using Castle.Serialization;
using Castle.Generics;
using CyleTia;

namespace CyleTia
{
	namespace Case
	{
        [XmlType("CyleTia.Case.Section")]
        public class Section : ContainerModel, iSection
        {
            private List<Page> pages = new List<Page>();

            [XmlArray("Pages"), XmlArrayItem("Page", typeof(Page))]
            public List<Page> Pages
            {
                get
                {
                    return pages;
                }
                set
                {
                    // The list is stored as given and must not be null; clear() followed by add()
                    // keeps the base container in step with it.
                    this.pages = value;
                    this.clear();
                    foreach (Page p in this.pages)
                    {
                        add(p);
                    }
                }
            }
            
            private bool _Subsection = false;
            /// <summary>
            /// new only hides the base member for code holding a Section reference; through the
            /// base type or an interface, the base member is used. Assigning true just logs.
            /// </summary>
            public new bool Subsection
            {
                get
                {
                    return _Subsection;
                }
                set
                {
                    if (value == true)
                    {
                        Debug.Log("Case.Section does not support Subsection==true");
                    }
                }
            }

            private bool _locked = false;
            /// <summary>
            /// Works like Subsection: it reads false, and a true assignment only logs.
            /// </summary>
            public new bool locked
            {
                get
                {
                    return _locked;
                }
                set
                {
                    if (value == true)
                    {
                        Debug.Log("Case.Section does not support locked==true");
                    }
                }
            }
            [XmlIgnore]
            public IList<iPage> iPages
            {
                get
                {
                    // Returns a fresh read-only copy on each read, with every page cast to iPage.
                    return (from p in Pages
                            select (iPage)p).ToList().AsReadOnly();
                }
            }


            [XmlIgnore]
            public override IList<iUnitModel> Units
            {
                get
                {
                    // Replaces the base units with a read-only copy of pages taken at each read.
                    return pages.Cast<iUnitModel>().ToList().AsReadOnly();
                }
            }


            #region iSection implementation

            
            public Section() {}
            
            public string Title
            {
                get
                {
                    return base.Name;
                }
                set
                {
                    base.Name = value;
                }
            }
            string iSection.TOC_Color
            {
                get
                {
                    return this.TOC_Color;
                }
            }
            string iSection.Entry_Color
            {
                get
                {
                    return this.Entry_Color;
                }
            }
            AccessLevelRight iSection.AccessLevel
            {
                get
                {
                    return this.AccessLevel;
                }
            }

            #endregion
        }
    }
}
