/*
 * Lays out a progress bar as a column of section buttons. Each section has its own radio-button
 * group of entry buttons, which slides open below the section when that section is unfolded. Entry
 * buttons carry their entry's UID in MessageText, and the show, lock, highlight and press methods
 * all find buttons that way. The entryGroups list is indexed by the same section index as
 * sections, so it has to stay in step with the section list. Sizes are relative: entry heights
 * stretch as the entry group shrinks, and restacking methods rebuild positions top-down whenever
 * sizes or visibility change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CyleTia;
using Castle;
using Castle.Units;

namespace ProgressBar
{
    public class SlideInProgressBarController : ProgressBarController
    {
        /// <summary>
        /// One group per section, added in createSectionEntries; other methods use a section's
        /// index to reach its group.
        /// </summary>
        List<cuiRadioButtonGroup> entryGroups = new List<cuiRadioButtonGroup>();

        public SlideInProgressBarController(List<Section> sections) : base(sections)
        { }

        private bool _expandSectionOnClick = true;
        /// <summary>
        /// The default y of 0.34 matches the divisor in EntryRelativeHeight, so at this size
        /// entries get exactly DefaultEntryRelativeHeight.
        /// </summary>
        private Vector2f entryGroupSize = new Vector2f(1.0f, 0.34f);
        private float defaultEntryRelativeHeight = 0.142f;

        protected override void onPageClick(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonNum)
        {
            // Releasing every other group keeps only one entry selected across all sections, since
            // each group toggles independently.
            for (int i = 0; i < entryGroups.Count; i++)
                if (entryGroups[i] != group)
                    entryGroups[i].release();

            base.onPageClick(group, button, buttonNum);
        }

        protected override void CreateLayout(List<Section> sections)
        {
            base.CreateLayout(sections);

            //Very manual layout and sizing
            progressBar.AutoScrollSize = false;
            progressBar.AutoScrollSizeRecursive = false;

            if (sectionButtonList.Count > 0)
            {
                cuiWindow lastButton = sectionButtonList[sectionButtonList.Count - 1];
                // Scroll size is the extra room needed to bring the last section button's far
                // corner into view. For example, a button at y 0.9 with height 0.2 in a bar of
                // height 1 gives 0.1. With no section buttons, the value set by the base layout is
                // kept.
                progressBar.ScrollSize = (lastButton.Pos + lastButton.Size) - progressBar.Size;
            }
        }

        public void setAutoScrollSize(bool set, bool recursive = false)
        {
            //Don't want to use this, and if it is used, this is a nice break point
        }

        public void expandSectionOnClick(bool set)
        {
            _expandSectionOnClick = set;
        }

        public override float SectionButtonHeight
        {
            get
            {
                return base.SectionButtonHeight;
            }
            set
            {
                base.SectionButtonHeight = value;
                // Entry groups fill the space the section buttons leave free. For example, a
                // button height of 0.1 with 4 sections gives a group height of 0.6.
                EntryGroupRelativeSize = new Vector2f(1, 1.0f - SectionButtonHeight * sections.Count);
            }
        }

        public Vector2f EntryGroupRelativeSize
        {
            get
            {
                return entryGroupSize;
            }
            set
            {
                // Every group is resized, and all its subwindows, hidden ones included, are
                // stacked again from 0 using the new EntryRelativeHeight.
                entryGroupSize = value;

                //Update over-riden value
                for (int i = 0; i < entryGroups.Count; i++)
                {
                    entryGroups[i].RelativeSize = entryGroupSize;
                    float entryY = 0;
                    for (int j = 0; j < entryGroups[i].SubWindows.Count; j++)
                    {
                        entryGroups[i].SubWindows[j].RelativeSize = new Vector2f(1.0f, EntryRelativeHeight);
                        entryGroups[i].SubWindows[j].RelativePos = new Vector2f(0, entryY);
                        entryY += EntryRelativeHeight;
                    }
                }
            }
        }

        //How much each entry should take up at the current pagebar height
        public float DefaultEntryRelativeHeight
        {
            get
            {
                return defaultEntryRelativeHeight;
            }
            set
            {
                defaultEntryRelativeHeight = value;
                // Assigning the property to itself reruns its setter, which applies the new
                // default height to every existing entry.
                EntryGroupRelativeSize = EntryGroupRelativeSize;
            }
        }

        //Each entry height if not max height (such as when scrolled all the way bacl)
        public float EntryRelativeHeight
        {
            get
            {
                // Entries grow as the group shrinks. With the default 0.142, a group height of
                // 0.34 gives 0.142 × 1 = 0.142, and 0.17 gives 0.142 × 1.5 = 0.213.
                return DefaultEntryRelativeHeight * (2.0f - (EntryGroupRelativeSize.y / 0.34f));
            }
        }

        public override cuiWindow getEntry(string uid)
        {
            List<cuiRadioButton> textButtons = SectionArea.getAllSubWindowsByType<cuiRadioButton>();
            // Matches on MessageText, which holds the entry UID. Returns the first match under
            // SectionArea, or null if there is none.
            return textButtons.Find(win => win.MessageText.RawValue == uid);
        }

        protected override void createSectionEntries(Section section, cuiWindow groupParent, float sectionY)
        {
            // The group sits just below its section button and stays hidden until UnfoldMenu shows
            // it. TOGGLE_ONE allows at most one entry selected within the group.
            cuiRadioButtonGroup entryGroup = cuiRadioButtonGroup.makeRadioButtonGroup(groupParent, string.Empty, section.Name + "Entries");
            entryGroup.RelativeSize = EntryGroupRelativeSize;

            Vector2f groupLoc = new Vector2f(0, sectionY + SectionButtonHeight);
            entryGroup.RelativePos = groupLoc;
            entryGroup.Show = false;


            entryGroup.onButtonEvent += onPageClick;
            entryGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.TOGGLE_ONE;

            float entryY = 0;

            foreach(Entry page in section.Entries)
            {
                cuiRadioButton button = null;

                if (page.ButtonRef != string.Empty)
                {
                    // ButtonRef is a text ID. Its text value is the resource path of the button
                    // layout, and the top window of that layout becomes the button.
                    layoutReader.loadFromResource(((dtManager)source).getTextValue(page.ButtonRef), null);
                    button = layoutReader.getTopWindow() as cuiRadioButton;
                }
                if (button == null) //Catch error
                {
                    // Used when ButtonRef is empty or its layout's top window is not a radio
                    // button, so each entry still gets a button.
                    layoutReader.loadFromResource(((dtManager)source).getTextValue("NewProgressBar.ProgressBarPage.MediumGrey"), null);
                    button = layoutReader.getTopWindow() as cuiRadioButton;
                }

                button.Name = page.Name + "EntryButton";
                button.Parent = entryGroup;
                button.RelativeSize = new Vector2f(1.0f, EntryRelativeHeight);
                button.RelativePos = new Vector2f(0, entryY);
                entryY += button.RelativeSize.y;

                button.Show = true;
                // Storing the UID in MessageText is what lets getEntry, ShowButton, LockButton and
                // the other lookups find this button later.
                button.MessageText.RawValue = page.UID;

                SetButtonDisabled(button, page.Locked);

                // The button layout must contain a label named PageTitle, because its text is set
                // without a null check.
                cuiLabel title = button.getSubWindowByName("PageTitle") as cuiLabel;
                title.Text.RawValue = page.Name;

                entryGroup.addSubWindow(button);
            }

            entryGroups.Add(entryGroup);
        }

        /// <summary>
        /// Stacks only visible entry buttons, closing gaps left by hidden ones. For example, three
        /// 0.142-tall buttons with the middle one hidden end up at 0 and 0.142.
        /// </summary>
        protected void redistributeButton()
        {
            foreach (cuiRadioButtonGroup entryGroup in entryGroups)
            {
                float entryY = 0;
                foreach (cuiRadioButton entryButton in entryGroup.RadioButtonWindows)
                {
                    if (entryButton.Show == true)
                    {
                        entryButton.RelativePos = new Vector2f(0, entryY);
                        Debug.Log("button: " + entryButton.MessageText.RawValue + " " + entryY);
                        entryY += entryButton.RelativeSize.y;
                    }
                    else
                    {
                        Debug.LogWarning("button: " + entryButton.MessageText.RawValue + " skip");
                    }
                    
                }
            }
        }

        public override void UnfoldMenu(string UID)
        {
            int i;
            // The section's index is used on sectionGroup's radio buttons, so those buttons must
            // be in section order. Clicking the button runs the normal unfold path.
            for (i = 0; i < sections.Count; i++)
            {
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    sectionGroup.RadioButtonWindows[i].click(true);
                    break;
                }
            }
            // The loop ends with i equal to the count only when no section contains the UID.
            if (i == sections.Count)
                Debug.LogError("Couldn't expand Menu. UID: " + UID + " not found.");
        }
        protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0)
        {
            base.UnfoldMenu(senderIndex, sender, startKey);

            // All groups are hidden first, so at most one section is open after this call.
            for (int i = 0; i < entryGroups.Count; i++)
                entryGroups[i].Show = false;

            if (_expandSectionOnClick == true)
            {
                // Restacking starts from the first button's current y. For example, with 0.1-tall
                // buttons, a 0.6-tall group and sender 1, the buttons go to 0, 0.1, 0.8 and 0.9.
                float sectionY = sectionButtonList[0].RelativePos.y;

                for (int i = 0; i < sectionButtonList.Count; i++)
                {
                    cuiRadioButton sectionButton = sectionButtonList[i];

                    sectionButton.RelativePos = new Vector2f(sectionButton.RelativePos.x, sectionY);
                    sectionY += sectionButton.RelativeSize.y;

                    // {Every section before sender} + {this section's height} + {section's entryHeight} + {every section after o_O}
                    if (i == senderIndex && sections[senderIndex].Entries.Count > 0)
                        sectionY += entryGroups[senderIndex].RelativeSize.y;                    
                }

                // An out-of-range sender, such as -1, still restacks the buttons but opens no
                // group.
                if (senderIndex >= 0 && senderIndex < entryGroups.Count)
                {
                    entryGroups[senderIndex].Show = true;
                    entryGroups[senderIndex].RelativePos = sender.RelativePos + new Vector2f(0, sender.RelativeSize.y);
                }
            }
        }


        public override void ShowButton(string UID, bool show)
        {
            // Searches every button under sectionGroup by MessageText, then restacks the entries
            // so a hidden button leaves no gap.
            cuiWindow pageButton = sectionGroup.getAllSubWindowsByType<cuiButton>().Find(sectionButton => sectionButton is cuiButton && sectionButton.MessageText.RawValue == UID);
            if (pageButton != null)
            {
                pageButton.Show = show;
                redistributeButton();
            }
            else
            {
                Debug.Log("Failed to find Button: " + UID);
            }
        }

        public override void UnlockButton(string UID)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                // An entry match updates both the data and the button and ends the search; a
                // section match only enables the section button and the loop continues.
                if (sections[i].Entries.Exists(page => page.UID == UID)) //Search for entry
                {
                    sections[i].Entries.Find(page => page.UID == UID).Locked = false;

                    cuiRadioButton entryButton = entryGroups[i].RadioButtonWindows.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                    SetButtonDisabled(entryButton, false);

                    break;
                }
                if (sections[i].UID == UID) //Search for section
                {
                    cuiRadioButton sectionButton = sectionButtonList.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                    SetButtonDisabled(sectionButton, false);
                }
            }
        }
        public override void LockButton(string UID)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                // Only entries are locked here; a section UID does not lock its section button.
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    sections[i].Entries.Find(page => page.UID == UID).Locked = true;

                    cuiRadioButton entryButton = entryGroups[i].RadioButtonWindows.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                    Debug.Log(entryButton.Name);
                    SetButtonDisabled(entryButton, true);

                    break;
                }
            }
        }
        public override void HighlightButton(string UID, bool highlightOn = true)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    cuiRadioButton pageButton = entryGroups[i].RadioButtonWindows.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                    // Turning a highlight on also makes the button visible. Turning it off
                    // detaches the highlight only if it is currently on this button, so a
                    // highlight on another button is left in place.
                    if (highlightOn)
                    {
                        pageButton.Show = true;
                        AttachHighlight(pageButton);
                    }
                    else
                        if (highlightWindow.Parent == pageButton)
                        {
                            highlightWindow.Show = false;
                            highlightWindow.Parent = null;
                        }
                    break;
                }
            }
        }
        public void OpenToHighlight()
        {
            for (int i = 0; i < sections.Count; i++)
            {
                // Only a visible highlight that is a direct child of an entry button counts, and
                // the first section that has one is opened.
                if (entryGroups[i].RadioButtonWindows.Exists(rb => rb.SubWindows.Exists(c => c == highlightWindow))
                    && highlightWindow.Show == true)
                {
                    openSection(sections[i].UID);
                    break;
                }
            }
        }

        public override void DepressButton(string UID)
        {
            base.DepressButton(UID);

            for (int i = 0; i < sections.Count; i++)
            {
                // The entry is set to DEPRESSED after the base call, and only the first matching
                // button across all groups is changed.
                cuiRadioButton pageButton = entryGroups[i].RadioButtonWindows.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                if (pageButton != null)
                {
                    pageButton.State = cuiButton.ButtonState.DEPRESSED;
                    break;
                }
            }
        }

        public override void ReleaseButton(string UID)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                // Unlike DepressButton, no base method is called; only the first entry button with
                // this UID is released.
                cuiRadioButton pageButton = entryGroups[i].RadioButtonWindows.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == UID);
                if (pageButton != null)
                {
                    pageButton.State = cuiButton.ButtonState.RELEASED;
                    break;
                }
            }
        }

        public override void ReleaseAllSectionEntries(string UID)
        {
            // Every entry in the section's group is released, whatever its current state.
            int i = sections.FindIndex(section => section.UID == UID);
            foreach (cuiRadioButton entry in entryGroups[i].RadioButtonWindows)
                entry.State = cuiButton.ButtonState.RELEASED;
        }
    }
}
