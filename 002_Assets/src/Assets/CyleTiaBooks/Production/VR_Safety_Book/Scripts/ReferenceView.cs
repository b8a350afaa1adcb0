/*
 * PeriodicTableView shows periodic table entries as a column of radio-style buttons. The
 * constructor loads an XML layout and looks up the term group and the scrolling container by name.
 * LoadEntryButtons must run before DisplayEntry, because it creates entryButtons and
 * entryDictionary. DisplayEntry uses both to select the matching button and show the entry as the
 * current page.
 */
using System;
using dtTools.Input;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using CyleTia;
using CyleTia.References;
using static Castle.Defines;
using Castle.Units;
using System.Linq;
using UnityEngine;


namespace CyleTia.References
{
    public class PeriodicTableView : PageView_Base, IDisposable, IReferenceView
    {
        #region Fields
        private Castle.cuiScrollingWindow entriesList;
        private Castle.cuiScrollingWindow entryContainer;

        private List<cuiButton> entryButtons;

        private cuiRadioButtonGroup termGroup;

        /// <summary>
        /// Maps each ReferenceID to its entry. When two entries share an ID, the first one is kept
        /// and later ones are only logged.
        /// </summary>
        public Dictionary<string, PeriodicEntry> entryDictionary;

        private Castle.cuiWindow topWindow;

        #endregion
        #region Constructors

        public PeriodicTableView() : base()
        {
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(UnityEngine.Application.dataPath + "/BookEditor/Resources/Layouts/SimplePeriodicTableView.xml");

            topWindow = reader.getTopWindow();
            termGroup = topWindow.getSubWindowByName("TermGroup") as cuiRadioButtonGroup;
            entryContainer = topWindow.getWindowByName("LeftScrollingWindow") as Castle.cuiScrollingWindow;
            // Single selection means that choosing one entry button leaves no other button
            // selected.
            termGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.Single;
        }			

        #endregion

        public event ReferenceViewEvent requestClose;

        protected override void handlePageChange(iPage currentPage)
        {
            Debug.Log("PeriodicTableView.handlePageChange");
        }

        #region Destructor
        public virtual void Dispose()
        {
            TopWindow.destroy();
        }
        #endregion

        #region PageView_Base Specific Overrides

        /// <summary>
        /// The layout root returned here is the window that Dispose destroys.
        /// </summary>
        public override cuiWindow TopWindow
        {
            get 
            {
                return topWindow;
            }

        }
        /// <summary>
        /// Returns the window named LeftScrollingWindow, which the constructor finds.
        /// </summary>
        public override cuiWindow ContentArea
        {
            get { return entryContainer;}
        }
        protected override cuiColorWindow BackgroundColor
        {
            get { return null;}
        }

        /// <summary>
        /// Only the first section of the model is read. Each call replaces both collections, but it
        /// adds new buttons to termGroup without removing the buttons already there.
        /// </summary>
        public void LoadEntryButtons(iReference glossary) {
            entryButtons = new List<cuiButton>();
            entryDictionary = new Dictionary<string, PeriodicEntry>();

            List<PeriodicEntry> entries = ((glossary as PeriodicTableModel).Sections[0] as PeriodicSection).Entries.Cast<PeriodicEntry>().ToList();
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(UnityEngine.Application.dataPath + "/BookEditor/Resources/Layouts/GlossaryButton.xml");


            for (int i = 0; i < entries.Count; i++)
            {
                cuiButton entryButton = reader.getTopWindow() as cuiButton;

                (entryButton.getWindowByName("Label") as cuiLabel).Text.RawValue = entries[i].Name;

                termGroup.addSubWindow(entryButton);

                // Buttons stack down the group by index, keeping their x. With a button height of
                // 30, the button at i = 2 sits at y = 60.
                entryButton.RelativePos = new Vector2f(entryButton.RelativePos.x, entryButton.RelativeSize.y * i);
                entryButton.MessageText.RawValue = "periodicTable://" + entries[i].ReferenceID;;

                entryButtons.Add(entryButton);

                // A button is still created for a duplicate ID, but the dictionary keeps pointing
                // at the first entry with that ID.
                if(!entryDictionary.ContainsKey(entries[i].ReferenceID))
                {
                    entryDictionary.Add(entries[i].ReferenceID, entries[i]);
                }
                else
                {
                    Debug.LogWarning("duplicate glossary ReferenceID: " + entries[i].ReferenceID);
                }
            }
        }

        /// <summary>
        /// Holds the last ID that DisplayEntry actually showed. It stays empty until an ID is found
        /// in the dictionary.
        /// </summary>
        string lastReferenceID = string.Empty;
        public void DisplayEntry(string referenceID) {
            Debug.Log ("DisplayEntry: " + entryDictionary.ContainsKey(referenceID)+" : " + referenceID);
            foreach(var v in entryDictionary){
                Debug.Log (v.Key);
            }
            // IDs missing from the dictionary change nothing: the selection, the page and
            // lastReferenceID all stay as they were.
            if (entryDictionary.ContainsKey (referenceID)) {

                for (int i = 0; i < entryButtons.Count; i++)
                {
                    // Buttons are matched by label text against the entry's Name, not by ID. If
                    // two entries share a name, the first button with that name is selected.
                    if ((entryButtons [i].getWindowByName ("Label") as cuiLabel).Text.RawValue == entryDictionary [referenceID].Name) {
                        if (termGroup.CurrentSelection != null)
                            termGroup.CurrentSelection.release (false);
                        // The cast requires every button built from GlossaryButton.xml to be a
                        // cuiRadioButton.
                        termGroup.CurrentSelection = (cuiRadioButton)entryButtons [i];
                        break;
                    }
                }

                Debug.Log(referenceID);
                Debug.Log(entryDictionary[referenceID]);

                // The entry object itself becomes the current page.
                CurrentPage = entryDictionary [referenceID];
                lastReferenceID = referenceID;

            }
        }

        public string CurrentEntryReferenceID { 
            // Casts the current page to Entry, and returns an empty string when there is no page.
            get { return CurrentPage != null ? ((Entry)CurrentPage).ReferenceID : string.Empty; } }

        public string LastEntryReferenceID { get{ return lastReferenceID; } }

        /// <summary>
        /// These explicit interface members forward directly to the base class's CurrentPage and
        /// DestroyPageWindowOnEnd.
        /// </summary>
        iPage IReferenceView.CurrentPage 
        {
            get{  return CurrentPage; } 
            set{  CurrentPage = value; } 
        }

        bool IReferenceView.DestroyPageWindowOnEnd 
        { 
            get{ return DestroyPageWindowOnEnd; } 
            set{ DestroyPageWindowOnEnd = value; } 
        }


        #endregion
    }
}
