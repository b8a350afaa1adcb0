/*
 * Models a case built from sections of pages and tracks guide and glossary state for it. Assigning
 * Sections re-registers every section with the base model, while the page lookups and the
 * prev/next navigation all search the flat page list taken from the base Units. Guide changes are
 * announced through ObservableEvent objects: GuideOpen fires its open or close event on every
 * assignment, and GuideButtonEnabled fires only when set to true. Glossary events are fired on
 * demand through the distribute methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Castle;
using Castle.UI;
using Castle.Serialization;
using Castle.Generics;
using Castle.Audio;
using System.Xml.Serialization;

namespace CyleTia
{
	namespace Case
	{
		[XmlType("CyleTia.Case.Case")]
        public class Case : ModuleModel, iCase
        {
            /// <summary>
            /// Starts true, unlike the other guide flags, which start false; nothing in this class
            /// reacts to it.
            /// </summary>
            bool guideLockOpen = true;

            private ObservableEvent<iCase> _onGuideOpen = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGuideClose = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGuideButtonEnabled = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGlossaryOpen = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGlossaryClose = new ObservableEvent<iCase>();

            private bool guideOpen;
            private bool guideButtonEnabled;
            private bool completed;
            /// <summary>
            /// ShowSyncTutorial is serialized but HasShownSyncTutorial is XmlIgnore, so after
            /// loading, hasShownSyncTutorial is back at its false initializer.
            /// </summary>
            protected bool showSyncTutorial = true;
            protected bool hasShownSyncTutorial = false;

            /// <summary>
            /// Backing list for Sections; the setter stores the caller's list object itself.
            /// </summary>
            private List<Section> sections = new List<Section>();
            private string currentPageID = String.Empty;


            public Case() { }

            public override bool init()
            {
                if (!base.init())
                {
                    // Both counts are checked so that an empty case or an empty first section
                    // skips the unlock instead of indexing out of range.
                    if ((this.sections.Count > 0) && (this.sections[0].iPages.Count > 0))
                    {
                            this.sections[0].iPages[0].locked = false;
                    }

                    return false;
                }
                return true;
            }

            [XmlIgnore]
            public IList<iPage> iPages
            {
                get
                {
                    // Builds a new list on every read by casting each base unit to iPage. A unit
                    // that isn't an iPage makes the cast throw, and changes to the returned list
                    // don't reach the case.
                    return (from p in Units
                            select (iPage)p).ToList();
                }
            }

            [XmlIgnore]
            public IList<iPage> iPagesAll
            {
                get
                {
                    // Returns the same list as iPages, since this class keeps no separate set of
                    // pages.
                    return iPages;
                }
            }
            [XmlArray( "Sections" ), XmlArrayItem("Section", typeof(Section))]
            public List<Section> Sections
            {
                get
                {
                    return sections;
                }
                set
                {
                    // The value must not be null, because clear() runs before the foreach, which
                    // would then throw with the base model already emptied.
                    this.sections = value;
                    // Clearing first keeps the base model from still holding sections of a
                    // previously assigned list.
                    this.clear();
                    foreach (Section s in this.sections)
                    {
                        add(s);
                    }
                }
            }

            [XmlIgnore]
            public IList<iSection> iSections
            {
                get
                {
                    // A copied snapshot wrapped read-only: callers can't add to it, and later
                    // changes to Sections don't show in it.
                    return (from s in Sections select (iSection)s).ToList().AsReadOnly();
                }
            }

            [XmlIgnore]
            public override IList<ContainerModel> Containers
            {
                get { return sections.Cast<ContainerModel>().ToList().AsReadOnly(); }
            }

            /// <summary>
            /// Linear search by UID, where the first section wins if UIDs repeat. Any exception is
            /// swallowed and reported as false with section left null.
            /// </summary>
            public bool tryGetSectionByUID(string uid, out iSection section) 
            {
                section = null;
                try 
                {
                    iSection currentSection = null;
                    for (int i = 0; i < sections.Count; i++)
                    {
                        currentSection = Sections[i];
                        if (currentSection.UID == uid)
                        {
                            section = currentSection;
                            return true;
                        }
                    }
                }
                catch (Exception) {}
                return false;
            }

            /// <summary>
            /// Searches the flattened page list rather than going section by section. iPages is
            /// rebuilt on each Count and index read inside this loop, and any exception, such as a
            /// failed cast there, yields false.
            /// </summary>
            public bool tryGetPageByUID(string uid, out iPage page)
            {
                page = null;
                try
                {
                    iPage current = null;
                    for (int i = 0; i < this.iPages.Count; i++)
                    {
                        current = iPages[i];
                        if (current.UID == uid)
                        {
                            page = current;
                            return true;
                        }
                    }
                }
                catch (Exception) { }
                return false;
            }

            /// <summary>
            /// Same pattern as the UID lookup but over a single snapshot of iPages, matching on
            /// ReferenceID; the first match wins.
            /// </summary>
            public bool tryGetPageByReferenceID(string referenceID, out iPage page)
            {
                page = null;
                try
                {
                    foreach (iPage current in this.iPages)
                    {
                        if (current.ReferenceID == referenceID)
                        {
                            page = current;
                            return true;
                        }
                    }
                }
                catch (Exception) { }
                return false;
            }

            /// <summary>
            /// Pages are matched by UID, not by reference. With pages A, B, C: B gives A and true;
            /// A gives false because it is first; a page not in the case also gives false. No
            /// exceptions are caught here, so a null page throws once there is at least one page to
            /// compare.
            /// </summary>
            public bool tryGetPrevPage(iPage page, out iPage prev)
            {
                prev = null;
                for (int i = 0; i < iPages.Count; i++)
                {
                    if (this.iPages[i].UID == page.UID)
                    {
                        if (i > 0)
                        {
                            prev = this.iPages[i - 1];
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Mirror of tryGetPrevPage: with 3 pages and a match at index 2, the test 3 &gt; 3
            /// fails, so the last page returns false with next left null.
            /// </summary>
            public bool tryGetNextPage(iPage page, out iPage next)
            {
                next = null;
                for (int i = 0; i < iPages.Count; i++)
                {
                    if (this.iPages[i].UID == page.UID)
                    {
                        if (this.iPages.Count > i + 1)
                        {
                            next = this.iPages[i + 1];
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the argument itself when the page list contains it; Contains relies on the
            /// page's equality.
            /// </summary>
            public bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef)
            {
                if (iPagesAll.Contains(pageValue))
                {
                    pageRef = pageValue;
                    return true;
                }
                pageRef = null;
                return false;
            }

            /// <summary>
            /// Stored as given, without checking that a page with this ID exists and without firing
            /// any event.
            /// </summary>
            public string CurrentPageID
            {
                get
                {
                    return currentPageID;
                }
                set
                {
                    currentPageID = value;
                }
            }

            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool GuideOpen
            {
                get
                {
                    return guideOpen;
                }
                set
                {
                    // The field is set before firing, so listeners reading GuideOpen see the new
                    // value. Every assignment fires, even one that repeats the current value.
                    guideOpen = value;
                    if (guideOpen)
                    {
                        this.onGuideOpen.fire(this);
                    }
                    else
                    {
                        this.onGuideClose.fire(this);
                    }
                }
            }

            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool GuideLockOpen 
            {
                get
                {
                    return guideLockOpen;
                }
                set
                {
                    // Plain flag that, unlike GuideOpen, fires no event.
                    guideLockOpen = value;
                }
            }

            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool GuideButtonEnabled 
            {
                get
                {
                    return guideButtonEnabled;
                }
                set
                {
                    guideButtonEnabled = value;
                    // Only a true assignment fires; setting false changes the flag silently.
                    if (guideButtonEnabled) 
                    {
                        this.onGuideButtonEnabled.fire(this);
                    }
                }
            }

            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool Completed 
            {
                get
                {
                    return completed;
                }
                set
                {
                    // Nothing in this class sets this flag or reacts to it.
                    completed = value;
                }
            }

            public bool ShowSyncTutorial
            {
                get
                {
                    return showSyncTutorial;
                }
                set
                {
                    showSyncTutorial = value;
                }
            }
            [XmlIgnore]
            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool HasShownSyncTutorial
            {
                get
                {
                    return hasShownSyncTutorial;
                }
                set
                {
                    hasShownSyncTutorial = value;
                }
            }

            /// <summary>
            /// The event objects are excluded from XML and can be swapped. Assigning a new one
            /// leaves listeners attached to the old object, which gets no further notifications.
            /// </summary>
            [XmlIgnore]
            public ObservableEvent<iCase> onGuideOpen
            {
                get
                {
                    return _onGuideOpen;
                }
                set
                {
                    _onGuideOpen = value;
                }
            }
            [XmlIgnore]
            public ObservableEvent<iCase> onGuideClose
            {
                get
                {
                    return _onGuideClose;
                }
                set
                {
                    _onGuideClose = value;
                }
            }
            [XmlIgnore]
            public ObservableEvent<iCase> onGuideButtonEnabled
            {
                get
                {
                    return _onGuideButtonEnabled;
                }
                set
                {
                    _onGuideButtonEnabled = value;
                }
            }
            [XmlIgnore]
            public ObservableEvent<iCase> onGlossaryOpen
            {
                get
                {
                    return _onGlossaryOpen;
                }
                set
                {
                    _onGlossaryOpen = value;
                }
            }
            [XmlIgnore]
            public ObservableEvent<iCase> onGlossaryClose
            {
                get 
                {
                    return _onGlossaryClose;
                }
                set 
                {
                    _onGlossaryClose = value;
                }
            }

            /// <summary>
            /// Glossary events have no state flag here, so these methods only fire them without
            /// recording whether the glossary is open.
            /// </summary>
            public void distribute_onGlossaryOpen()
            {
                onGlossaryOpen.fire(this);
            }
            public void distribute_onGlossaryClose()
            {
                onGlossaryClose.fire(this);
            }

            /// <summary>
            /// Reorders a page within its section.
            /// </summary>
            public bool tryReorderPageInSection(string pageUID, int newIndex)
            {
                // find the page in a section
                for (int s = 0; s < this.Sections.Count; s++)
                {
                    // Find returns null when this section lacks the page, so the search moves on;
                    // the first section holding the UID is the one reordered.
                    Page page = this.Sections[s].Pages.Find(x=>x.UID==pageUID);
                    if (page != null)
                    {
                        Debug.Log(string.Format("{0} is at index {1}", page.UID, this.Sections[s].Pages.IndexOf(page)));
                        // Remove runs before Insert, so newIndex counts positions in the shortened
                        // list: moving A in [A, B, C] to 2 gives [B, C] and then [B, C, A].
                        // newIndex must lie between 0 and the shortened count inclusive, or Insert
                        // throws after the page has already been removed.
                        this.Sections[s].Pages.Remove(page);
                        this.Sections[s].Pages.Insert(newIndex, page);
                        Debug.Log(string.Format("{0} was moved to index {1}", page.UID, this.Sections[s].Pages.IndexOf(page)));
                        return true;
                    }
                }
                // Reached only when no section holds the UID, and the lists are left unchanged.
                Debug.LogError("Could not reorder page. Did not find it in the case with UID: " + pageUID);
                return false;
            }
        }
    }
}
