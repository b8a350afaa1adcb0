/*
 * Groups cuiRadioButton windows and applies the selection policy chosen by SelectionOptions.
 * handleButtonClick and handleButtonRelease receive button clicks and releases, and validateClick
 * answers whether a requested state change is allowed. A click sets CurrentSelection, which
 * presses the chosen button and copies or aliases its message into CurrentSelectionMessage. The
 * policy then presses or releases the other buttons, and onButtonEvent fires with the table, the
 * button and its index. Locked blocks selection and message changes and suppresses the event,
 * while the attribute methods read and write SelectionOptions, ReadOnly and the message text.
 */
namespace Castle
{
    using System;
    using System.Collections.Generic;


    public class cuiRadioButtonTable : Table, cuiRadioButtonGroupInterface
    {
        /// <summary>
        /// Members are written out with ToString and read back with Enum.Parse, so layouts refer to
        /// them by name.
        /// </summary>
        public enum SelectionOptions
        {
            MutuallyExclusive,
            MutuallyExclusive_PreventRelease,
            Checkbox,
            ProgressiveFill,
            OrderedChecklist,
            Locked
        }

        private bool readOnly = false;
        private SelectionOptions selectionOption;

        protected cuiRadioButton currentSelection = null;
        protected dtTextInterface currentSelectionMessage = null;
        /// <summary>
        /// List order defines the button index used by ProgressiveFill, OrderedChecklist, getButton
        /// and onButtonEvent.
        /// </summary>
        protected List<cuiRadioButton> radioButtonWindows = new List<cuiRadioButton>();

        protected cuiRadioButtonTable(cuiWindow parent, String uid, String name) : base(parent, name)
        {
            // An empty uid gives a local, empty message with no manager; any other uid binds the
            // message to the dtManager under that uid. The assignment goes through the property,
            // and it succeeds here because selectionOption still holds its default,
            // MutuallyExclusive, not Locked.
            if (uid == String.Empty)
            {
                CurrentSelectionMessage = dtText.makeText(null, String.Empty, String.Empty);
            }
            else
            {
                CurrentSelectionMessage = dtText.makeText(dtManager.getDTManager(), uid, String.Empty);
            }
        }


        ////////////////////////////////////
        // Static Methods

        public new static void registerFactoryMethod()
        {
            // Registered under two type names so a layout may use either. new hides the Table
            // registration method of the same name.
            cuiFactory.addMakeTypeFunction("RadioButtonTable", (cuiFactory.MakeWindowType)makeRadioButtonTable);
            cuiFactory.addMakeTypeFunction("cuiRadioButtonTable", (cuiFactory.MakeWindowType)makeRadioButtonTable);
        }

        /// <param name="name">The identifier to assign to this window.</param>
        /// <param name="attributes">OPTIONAL - Attributes / cuiWindow controller specfications to apply to the new window.</param>
        public static cuiRadioButtonTable makeRadioButtonTable(String name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiRadioButtonTable newWindow = null;

            // This factory passes an empty uid, so the message starts local and empty until a
            // dtText attribute replaces it.
            newWindow = new cuiRadioButtonTable(parent, string.Empty, name);
            if (attributes != null)
                newWindow.setWindowDataAttributes(attributes);


            return newWindow;
        }


        public Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
        {
            get { return _onButtonEvent; }
            set { _onButtonEvent = value; }
        }
        private Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent = new Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();

        public cuiRadioButton getButton(int button)
        {
            // Plain list indexing, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            return RadioButtonWindows[button];
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;

                // Pushed to each button currently in the list. Buttons added later keep their own
                // setting until ReadOnly is set again.
                for (int i = 0; i < RadioButtonWindows.Count; i++)
                {
                    RadioButtonWindows[i].ReadOnly = readOnly;
                }
            }
        }

        /// <summary>
        /// Released contained radio buttons.
        /// </summary>
        public void release()
        {
            for (int r = 0; r < RadioButtonWindows.Count; ++r)
            {
                RadioButtonWindows[r].release();
            }
        }

        public SelectionOptions SelectionOption
        {
            get { return selectionOption; }
            set
            {
                // The body runs only on an actual change, so assigning the same option again does
                // not release or disable buttons again.
                if (selectionOption != value)
                {
                    selectionOption = value;

                    if (selectionOption == SelectionOptions.MutuallyExclusive)
                    { // depress buttons (for things like loot crate)
                        // Switching to MutuallyExclusive releases every button except the current
                        // selection, leaving at most that one pressed.
                        foreach (cuiRadioButton btn in radioButtonWindows)
                        {
                            if (CurrentSelection != btn)
                            {
                                btn.release();
                            }
                        }
                    }
                    else if (selectionOption == SelectionOptions.Locked)
                    { // lock and disabled choices (for things like cuteness contest)
                        // Locked sets every button to Disabled, and nothing in this setter
                        // restores their states when the option later changes.
                        for (int i = 0; i < radioButtonWindows.Count; ++i)
                        {
                            radioButtonWindows[i].State = cuiButton.ButtonState.Disabled;
                        }
                    }
                }
            }
        }

        public String CurrentMessage
        {
            get
            {
                if (CurrentSelectionMessage != null)
                {
                    return CurrentSelectionMessage.Value;
                }

                return string.Empty;
            }
        }

        public cuiRadioButton CurrentSelection
        {
            get { return currentSelection; }
            set
            {
                // While Locked, every assignment is ignored.
                if (SelectionOption != SelectionOptions.Locked)
                {
                    // Verify value is same as parent controller.

                    if (radioButtonWindows.Contains(value) == true)
                    {
                        // click is called only when the button is not already depressed, so a
                        // selection made from a press that already happened does not click the
                        // button a second time.
                        if (value.State != cuiButton.ButtonState.Depressed)
                        { 
                            // Depress the input radio button.  (User clicked on this button).
                            value.click();
                        }

                        currentSelection = value;

                        if (CurrentSelectionMessage != null && currentSelection != null)
                        {
                            // A local message is copied by value. A managed one is stored as an
                            // alias built by dtTextAlias.makeAlias instead of a copied value.
                            if (currentSelection.MessageText.isLocal() == true)
                            {
                                CurrentSelectionMessage.RawValue = currentSelection.MessageText.Value;
                            }
                            else
                            {
                                CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelection.MessageText);
                            }
                        }
                    }
                    else if (value == null)
                    {
                        // Release all radio button windows.
                        if (currentSelection != null)
                        {
                            // Assigning null releases the old selection and empties the message.
                            // The message is dereferenced here without a null check, so it must
                            // already be set.
                            currentSelection.release();
                        }

                        currentSelection = null;
                        CurrentSelectionMessage.RawValue = string.Empty;
                    }
                }
            }
        }

        public dtTextInterface CurrentSelectionMessage
        {
            get { return currentSelectionMessage; }
            set
            {
                if (SelectionOption != SelectionOptions.Locked)
                {
                    currentSelectionMessage = value;

                    // Replacing the message object refills it from the current selection, so a new
                    // text object at once holds the selected button's message.
                    if (currentSelectionMessage != null && currentSelection != null)
                    {
                        if (currentSelection.Text.isLocal() == true)
                        {
                            currentSelectionMessage.RawValue = currentSelection.MessageText.Value;
                        }
                        else
                        {
                            currentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelection.MessageText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collection of radio button windows.
        /// </summary>
        public List<cuiRadioButton> RadioButtonWindows
        {
            get { return radioButtonWindows; }
        }

        string cuiRadioButtonGroupInterface.Name => Name;

        /// <summary>
        /// Radio button group interface method handler.
        /// </summary>
        /// <param name="buttonSender">The depressed radio button.</param>
        public void handleButtonClick(cuiButton buttonSender)
        {
            // The sender must be a cuiRadioButton or the cast throws, and a button not in the list
            // gets index -1.
            cuiRadioButton btn = (cuiRadioButton)buttonSender;
            int index = RadioButtonWindows.IndexOf(btn);

            if (SelectionOption != SelectionOptions.Locked)
            {
                // Selection is updated before the policy below, which may press or release other
                // buttons.
                CurrentSelection = btn;
            }

            // The exclusive modes release every other button, but only when the clicked button
            // ended up depressed.
            if ((SelectionOption == SelectionOptions.MutuallyExclusive
                    || SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease)
                && btn.State == cuiButton.ButtonState.Depressed)
            { // make sure other buttons are released.
                foreach (cuiRadioButton rb in radioButtonWindows)
                {
                    if (btn != rb)
                    {
                        rb.release();
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.ProgressiveFill)
            { // press buttons up to the clicked one, release the rest.
                // ProgressiveFill presses everything up to and including the clicked index.
                // Example: with four buttons, clicking index 1 clicks buttons 0 and 1 and releases
                // 2 and 3.
                for (int i = 0; i < radioButtonWindows.Count; ++i)
                {
                    if (i <= index)  // clicked the second button and we are lvl 3.
                    {          // press the first 2
                        radioButtonWindows[i].click();
                    }
                    else
                    {                 // release the last 1
                        radioButtonWindows[i].release();
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.OrderedChecklist)
            { // ensure proper order...
                // Under OrderedChecklist, a click on the first button changes no other state.
                if (index == 0)
                {
                    // noop
                }
                else
                {
                    // Each button whose predecessor is not depressed is reset to Normal. The check
                    // reads states this same loop just updated, so a gap cascades down the list.
                    // Example: with buttons 0 and 1 Normal, clicking button 2 leads i = 1 to reset
                    // button 1; then i = 2 sees button 1 not depressed and resets button 2,
                    // undoing the click.
                    for (int i = 1; i < radioButtonWindows.Count; ++i)
                    {
                        if (radioButtonWindows[i - 1].State != cuiButton.ButtonState.Depressed)
                        {
                            radioButtonWindows[i].State = cuiButton.ButtonState.Normal;
                        }
                    }
                }
            }

            // Listeners get the table, the button and its index, which is -1 if the button is not
            // in the list. Nothing fires while Locked.
            if (SelectionOption != SelectionOptions.Locked && onButtonEvent != null)
            {
                onButtonEvent.fire(this, btn, index);
            }
        }

        /// <summary>
        /// Radio button group interface method handler.
        /// </summary>
        /// <param name="buttonSender">The released radio button.</param>
        public void handleButtonRelease(cuiButton buttonSender)
        {
            cuiRadioButton btn = (cuiRadioButton)buttonSender;
            int index = RadioButtonWindows.IndexOf(btn);

            if (SelectionOption == SelectionOptions.ProgressiveFill)
            { // press buttons up to the released one, release the rest.
                // Releasing under ProgressiveFill presses everything up to the released index
                // again, so a filled button cannot be released by itself. Releasing index 1 of
                // four leaves buttons 0 and 1 pressed and 2 and 3 released.
                for (int i = 0; i < radioButtonWindows.Count; ++i)
                {
                    if (i <= index)  // released the second button and we are lvl 3.
                    {          // press the first 2
                        radioButtonWindows[i].click();
                    }
                    else
                    {                 // release the last 1
                        radioButtonWindows[i].release();
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.OrderedChecklist && (index + 1) < radioButtonWindows.Count)
            { // if next button is already clicked, we simply reacquired the button.
                // If the following button is still depressed, the released one is forced back to
                // Depressed, so an item cannot be unchecked while a later one stays checked. The
                // bounds check above exempts the last button.
                if (radioButtonWindows[index + 1].State == cuiButton.ButtonState.Depressed)
                {
                    btn.State = cuiButton.ButtonState.Depressed;
                }
            }

            if (SelectionOption != SelectionOptions.Locked && onButtonEvent != null)
            {
                onButtonEvent.fire(this, btn, index);
            }
        }

        /// <summary>
        /// Check for consistency.
        /// </summary>
        public bool validateClick(cuiRadioButton sender, cuiButton.ButtonState state)
        {
            // Rejects every change while Locked, and under MutuallyExclusive_PreventRelease
            // rejects a change to Normal, which keeps a pressed button pressed. All other
            // combinations are allowed.
            return !((state == cuiButton.ButtonState.Normal
                        && SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease)
                    || SelectionOption == SelectionOptions.Locked);
        }

        public void ReleaseButtonsAndSelection()
        {
            for (int i = 0; i < radioButtonWindows.Count; ++i)
            {
                // currentSelection is cleared inside the loop, so with an empty list it keeps its
                // value. The message text is not cleared in either case.
                radioButtonWindows[i].release();
                currentSelection = null;
            }
        }

        public override Type getUnityType()
        {
            // Returns the runtime type, so a subclass reports its own type.
            return this.GetType();
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();


            // A local message is written as plain text and a managed one as a DT text reference,
            // mirroring the dtText branch of setWindowDataAttributes.
            if (CurrentSelectionMessage != null)
            {
                if (CurrentSelectionMessage.isLocal() == true)
                {
                    attributes.Add(cuiFactory.makeTextAttr(CurrentSelectionMessage.Value));
                }
                else
                {
                    attributes.Add(cuiFactory.makeDTTextAttr(CurrentSelectionMessage));
                }
            }

            // Stored by enum name, which setWindowDataAttributes parses back with Enum.Parse.
            attributes.Add(new cuiAttributePair("SelectionOptions", SelectionOption.ToString()));
            attributes.Add(cuiFactory.makeAttr("ReadOnly", ReadOnly));


            return attributes;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            // Base attributes are applied first, then the pairs below are handled in list order.
            base.setWindowDataAttributes(attributes);

            // Create specific overrides.
            cuiAttributePair pair = null;
            for (int i = 0; i < attributes.Count; ++i)
            {
                pair = attributes[i];
                if (pair.Key == "SelectionOptions")
                {
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // that is not a SelectionOptions member.
                    SelectionOption = (SelectionOptions)System.Enum.Parse(typeof(SelectionOptions), pair.Value);
                }
                else if (pair.Key == "ReadOnly")
                {
                    ReadOnly = cuiFactory.parseBool(pair.Value);
                }
                else if (pair.Key == "dtText" && pair.Value != string.Empty)
                {
                    // A non-empty dtText value is looked up in the manager and created there if
                    // missing. The message setter ignores assignments while Locked, so a
                    // SelectionOptions pair set to Locked listed before dtText leaves the old
                    // message in place.
                    dtTextInterface text = dtManager.getDTManager().getText(pair.Value, true);

                    if (text == null)
                    {
                        text = dtText.makeText(dtManager.getDTManager(), pair.Value, string.Empty);
                    }

                    CurrentSelectionMessage = text;
                }
            }

        }
    }
}
