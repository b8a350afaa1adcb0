/*
 * Tracked variant of the case that keeps the same guide and glossary flags and events as Case but
 * holds no section list of its own. Page reordering works on the sections of the base CurrentTrack
 * and then calls that track's RefreshPageList. The iCase members for lookup, navigation, page
 * lists and Completed are explicit implementations that forward to same-named members reached
 * through this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
        [XmlType("CyleTia.Case.Case_v3")]
        public class Case_v3 : DistributedTrackedModuleModel, iCase
        {
            /// <summary>
            /// Starts true while the other guide flags start false; nothing here reacts to it.
            /// </summary>
            bool guideLockOpen = true;

            /// <summary>
            /// Each event object is created up front, so the setters and distribute methods can
            /// fire without null checks.
            /// </summary>
            private ObservableEvent<iCase> _onGuideOpen = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGuideClose = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGuideButtonEnabled = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGlossaryOpen = new ObservableEvent<iCase>();
            private ObservableEvent<iCase> _onGlossaryClose = new ObservableEvent<iCase>();

            private bool guideOpen;
            private bool guideButtonEnabled;
            protected bool showSyncTutorial = true;
            /// <summary>
            /// HasShownSyncTutorial is XmlIgnore, so this reverts to false when a case is
            /// deserialized, whereas ShowSyncTutorial is saved.
            /// </summary>
            protected bool hasShownSyncTutorial = false;
            
            public Case_v3() { }

            [Castle.Serialization.Attribute("EditorHide", "", null)]
            public bool GuideOpen
            {
                get
                {
                    return guideOpen;
                }
                set
                {
                    // The field is set before firing so listeners see the new value. Every
                    // assignment fires open or close, even when the value is unchanged.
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
                    // Only a true assignment fires onGuideButtonEnabled; false is stored silently.
                    guideButtonEnabled = value;
                    if (guideButtonEnabled)
                    {
                        this.onGuideButtonEnabled.fire(this);
                    }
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
            /// Replacing an event object strands listeners subscribed to the previous one.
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
            /// These methods fire glossary events without storing any glossary state.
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
            /// Reorders a page within its section of the current track.
            /// </summary>
            public bool tryReorderPageInSection(string pageUID, int newIndex)
            {
                // Only CurrentTrack is searched and changed; no other track is touched here.
                for (int s = 0; s < this.CurrentTrack.Sections.Count; s++)
                {
                    // Refs are matched by UID, while the log lines print PageRefID; the first
                    // section holding the UID is the one reordered.
                    PageRef page = this.CurrentTrack.Sections[s].PageRefs.Find(x => x.UID == pageUID);
                    if (page != null)
                    {
                        Debug.Log(string.Format("{0} is at index {1}", page.PageRefID, this.CurrentTrack.Sections[s].PageRefs.IndexOf(page)));
                        // Because Remove runs before Insert, newIndex counts within the shortened
                        // list: refs [X, Y, Z] with X moved to 1 become [Y, Z] and then [Y, X, Z].
                        // An index above the shortened count makes Insert throw after the ref is
                        // already removed, and RefreshPageList is then skipped.
                        this.CurrentTrack.Sections[s].PageRefs.Remove(page);
                        this.CurrentTrack.Sections[s].PageRefs.Insert(newIndex, page);
                        Debug.Log(string.Format("{0} was moved to index {1}", page.PageRefID, this.CurrentTrack.Sections[s].PageRefs.IndexOf(page)));
                        // Called only after a successful move, once the ref sits at its new index.
                        this.CurrentTrack.RefreshPageList();
                        return true;
                    }
                }
                // No section of the current track held the UID, so nothing was changed.
                Debug.LogError("Could not reorder page. Did not find it in the current track with UID: " + pageUID);
                return false;
            }
            /// <summary>
            /// An explicit implementation can't be reached by simple name through this, so this
            /// call resolves to a member of the class itself rather than recursing.
            /// </summary>
            bool iCase.tryGetSectionByUID(string uid, out iSection section)
            {
                return this.tryGetSectionByUID(uid, out section);
            }
            bool iCase.tryGetPageByUID(string uid, out iPage page)
            {
                return this.tryGetPageByUID(uid, out page);
            }
            bool iCase.tryGetPrevPage(iPage page, out iPage prev)
            {
                return this.tryGetPrevPage(page, out prev);
            }
            bool iCase.tryGetNextPage(iPage page, out iPage next)
            {
                return this.tryGetNextPage(page, out next);
            }
            bool iCase.tryGetPageByReferenceID(string referenceID, out iPage page)
            {
                return this.tryGetPageByReferenceID(referenceID, out page);
            }
            bool iCase.tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef)
            {
                return this.tryGetPageRefByPageValue(pageValue, out pageRef);
            }
            /// <summary>
            /// The page and section lists come straight from the forwarded members, so any snapshot
            /// or copy behaviour is theirs.
            /// </summary>
            IList<iPage> iCase.iPagesAll
            {
                get
                {
                    return this.iPagesAll;
                }
            }
            IList<iPage> iCase.iPages
            {
                get
                {
                    return this.iPages;
                }
            }
            IList<iSection> iCase.iSections
            {
                get
                {
                    return this.iSections;
                }
            }
            /// <summary>
            /// Completed has no field in this class, so both accessors forward to the Completed
            /// member reached through this.
            /// </summary>
            bool iCase.Completed
            {
                get
                {
                    return this.Completed;
                }
                set
                {
                    this.Completed = value;
                }
            }
        }
    }
}
