/*
 * Presents a list of items as radio buttons cloned from a template layout and records the choice
 * in the controller's model. Setting ItemList creates one button per item in order, so
 * moduleButtons[i] stands for itemList[i]. Clicking a button writes that item to
 * controller.model.CurrentItem and shows the submit button. Submit and back are raised as events,
 * either from button releases or from keys while the window is shown, and the arrow keys move the
 * selection with wrap-around.
 */
using System;
using System.Collections.Generic;
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Events;
using Castle.Generics;
using Castle.Units;
using Castle.Layouts;

namespace CyleTia {
    public class ListSelectionView
    {
			public delegate void ListSelectionViewDelegate(ListSelectionView sender);
		    public event ListSelectionViewDelegate OnSubmit;
			public event ListSelectionViewDelegate OnBack;

			public cuiButton submitButton;
            public cuiButton backButton;

            private List<cuiRadioButton> _moduleButtons = new List<cuiRadioButton>();
            private ListSelectionController controller;
            private Configuration.ListSelectionViewConfiguration configuration;

            protected cuiWindow topWindow;
            protected cuiLabel instructionLabel;
            protected cuiLabel titleLabel;
            private cuiButton buttonTemplate;
            private cuiWindow buttonParent;

            private List<ListSelectionItem> itemList = new List<ListSelectionItem>();
            /// <summary>
            /// A null configuration is replaced with the default layout paths. One reader is used
            /// twice: topWindow is taken from the view layout before the reader loads the button
            /// template.
            /// </summary>
            public ListSelectionView(ListSelectionController controller, Configuration.ListSelectionViewConfiguration configuration = null) {
                if (configuration == null) {
                    configuration = new Configuration.ListSelectionViewConfiguration();
                }
                this.configuration = configuration;
                cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
                reader.loadFromResource(this.configuration.ViewXMLPath);

                topWindow = reader.getTopWindow();
                buttonParent = topWindow.getWindowByName("ButtonGroup");
                titleLabel = topWindow.getWindowByName("Title") as cuiLabel;
                instructionLabel = topWindow.getWindowByName("InstructionLabel") as cuiLabel;
                submitButton = topWindow.getWindowByName("SubmitButton") as cuiButton;
	            submitButton.onReleaseDelegate += onSubmitButton_Release;
	            // Submit stays hidden until an item is clicked, but the Return key submits
	            // regardless.
	            submitButton.Show = false;
	            backButton = topWindow.getWindowByName("BackButton") as cuiButton;
	            backButton.onReleaseDelegate += onBackButton_Release;
	            backButton.Show = false;
	            TopWindow.OnKeyEvent += onKeyStroke;
	            
				reader.loadFromResource(this.configuration.ButtonXMLPath);
	            
	            buttonTemplate = reader.getTopWindow() as cuiRadioButton;

                this.controller = controller;                
            }

            List<cuiRadioButton> moduleButtons {
                get { return this._moduleButtons; }
                set { _moduleButtons = value; }
            }

            public string InstructionLabelValue {
                get { return instructionLabel.Text.RawValue; }
                set { instructionLabel.Text.RawValue = value; }
            }

            public string TitleLabelValue {
                get { return titleLabel.Text.RawValue; }
                set { titleLabel.Text.RawValue = value; }
            }

            public cuiWindow TopWindow {
                get { return topWindow; }
            }

            public List<ListSelectionItem> ItemList {
                set {
                    itemList = value;
                    // Each new button is appended at position i, keeping the index pairing that
                    // the key and click handlers depend on.
                    for (int i = 0; i < itemList.Count; i++) {
                        moduleButtons.Add(cuiFactory.make(buttonTemplate.getWindowData(),buttonParent) as cuiRadioButton);
                        moduleButtons[i].Name = itemList[i].Name + "Button";
                        moduleButtons[i].Value = itemList[i].Name;

                        // Buttons are centred horizontally. Vertically, 1.4 button heights times
                        // (count/2 - i), plus 0.15, is subtracted from the centre. With 4 items
                        // and a relative height of 0.1, the offsets are -0.43, -0.29, -0.15 and
                        // -0.01, so neighbouring buttons sit 0.14 apart.
                        moduleButtons[i].RelativePos = new Vector2f(
                            (buttonParent.Size.x / 2 - moduleButtons[i].Size.x / 2) / (float)buttonParent.Size.x,
						    (buttonParent.Size.y / 2 - moduleButtons[i].Size.y / 2) / (float)buttonParent.Size.y - (moduleButtons[i].RelativeSize.y * 1.4f * (((float)itemList.Count / 2.0f) - i) + 0.15f)
						    
                           );
                        
                        moduleButtons[i].onClickDelegate += onModuleButtonEvent;
                        // Only the caption is shortened, and Value keeps the full name. With the
                        // default limit of 45, a 50-character name keeps 43 characters plus three
                        // dots, or plus two if its 43rd character is already a dot.
                        if (moduleButtons[i].Value.Length > configuration.TruncuateNamesLongerThan) {
                            moduleButtons[i].Text.RawValue = moduleButtons[i].Value.Substring(0,configuration.TruncuateNamesLongerThan-2);
                            if (moduleButtons[i].Text.RawValue[configuration.TruncuateNamesLongerThan - 3] == '.') {
                                moduleButtons[i].Text.RawValue += "..";
                            } else {
                                moduleButtons[i].Text.RawValue += "...";
                            }
                        }
                    }
                }
            }

         protected void onKeyStroke(cuiKeyEvent ev)
	{
		if (TopWindow.Show)
		{
			// Keys act on release and are ignored while the view is hidden. Alpha1 and KeypadPlus
			// both go back.
			if (ev.isKey(Keycode.Return,cuiKeyEvent.KeyState.Up))
			{
				send_OnSubmit();
			}
			else if (ev.isKey(Keycode.Alpha1,cuiKeyEvent.KeyState.Up))
			{
				send_OnBack();
			}
			else if (ev.isKey(Keycode.KeypadPlus,cuiKeyEvent.KeyState.Up))
			{
				send_OnBack();
			}
			else if (ev.isKey(Keycode.LeftArrow,cuiKeyEvent.KeyState.Up))
			{
				// Previous item with wrap-around. From index 0 the index becomes -1 and is reset
				// to the last button. With no current item it starts at the last button.
				int index = moduleButtons.Count - 1;
				
				if (controller.model.CurrentItem != null)
				{
					index = itemList.IndexOf(controller.model.CurrentItem) - 1;
				}

				if (index < 0)
				{
					index = moduleButtons.Count - 1;
				}

				moduleButtons[index].click(true);
			}
			else if (ev.isKey(Keycode.RightArrow,cuiKeyEvent.KeyState.Up))
			{
				// Next item. The modulo wraps the last index back to 0, and with no current item
				// the first button is chosen.
				int index = 0;

				if (controller.model.CurrentItem != null)
				{
					index = itemList.IndexOf(controller.model.CurrentItem) + 1;
				}

				index = index % itemList.Count;
				moduleButtons[index].click(true);
			}
		}
	}

	private void onModuleButtonEvent(cuiButton sender)
	{
		submitButton.Show = true;

		// The sender's position in moduleButtons picks the matching item, which relies on both
		// lists sharing indices.
		controller.model.CurrentItem = itemList[moduleButtons.IndexOf((cuiRadioButton)sender)];
	}

	private void onSubmitButton_Release(cuiButton sender)
	{	

		send_OnSubmit();
	}

	private void onBackButton_Release(cuiButton sender)
	{	
		send_OnBack();
	}

	private void send_OnBack()
	{
		if (OnBack != null) OnBack(this);
	}

	private void send_OnSubmit()
	{
		if (OnSubmit != null) OnSubmit(this);
	}
    }
}
