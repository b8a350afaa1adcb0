/*
 * Builds a 400x350 dialog window with a text label above one or two buttons, and reports which
 * button was pressed through the onDialogClose event. The makers construct it directly, wrapping a
 * plain string in a dtText first. The constructor places the label and then calls createButtons,
 * which records the DialogType in type and wires the buttons to onButtonA and onButtonB. Those
 * handlers turn a click into a DialogResponse and pass it, with the dialog, to the subscribed
 * handlers.
 */
using UnityEngine;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// cuiDialog
	/// </summary>
	public class cuiDialog : cuiWindow
	{
		#region data

		//----------------------------------------------------------------------
		// data
		//----------------------------------------------------------------------

		public enum DialogType {
			YES_NO,
            OK,
            OK_CANCEL,
		}
		/// <summary>
		/// OK shares value 0 with YES, and CANCEL shares 1 with NO, so a response only tells the
		/// first button from the second; a handler that tests for OK also matches a YES click.
		/// </summary>
		public enum DialogResponse {
			YES = 0, OK = 0,
			NO = 1, CANCEL = 1,
		}

		protected cuiLabel label;
		protected cuiButton aButton;
		protected cuiButton bButton;
		protected cuiDialog.DialogType type = DialogType.YES_NO;
		
		#endregion data
		
		#region make

		//----------------------------------------------------------------------
		// make
		//----------------------------------------------------------------------

		/// <summary>
		/// Makes a cuiDialog.
		/// </summary>
		/// <returns>The dialog.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="text">Text.</param>
		/// <param name="type">Type.</param>
		/// <param name="name">Name.</param>
		public static cuiDialog makeDialog(cuiWindow parent, dtTextInterface text, cuiDialog.DialogType type, string name = "") {
			cuiDialog retval = new cuiDialog (parent, text, type, name);
			return retval;
		}

		/// <summary>
		/// Makes a cuiDialog.
		/// </summary>
		/// <returns>The dialog.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="val">Value.</param>
		/// <param name="type">Type.</param>
		/// <param name="name">Name.</param>
		public static cuiDialog makeDialog(cuiWindow parent, string val, cuiDialog.DialogType type, string name = "") {
			dtText text = dtText.makeText(null, string.Empty, string.Empty);
			text.RawValue = val;
			return makeDialog (parent, text, type, name);
		}

		/// <summary>
		/// Creates new dialog.
		/// </summary>
		/// <param name="parent">the parent.</param>
		/// <param name="text">the dtText.</param>
		/// <param name="type">the type.</param>
		/// <param name="name">the name.</param>
		protected cuiDialog (cuiWindow parent, dtTextInterface text, cuiDialog.DialogType type, string name) : base (parent, name) {
			// size
			this.Pos = new Vector2i (400, 350);
			// Pos and Size are both (400, 350). The label is sized 400x300 to fill the space above
			// the button row, which sits at y 300.
			this.Size = new Vector2i(400, 350);
			// do magic
			label = cuiLabel.makeLabel (this, text);
			// size of the text is specific to default size of dialog
			label.Size = new Vector2i (400, 300);
			createButtons (type);
		}
		
		#endregion

		#region events

		//----------------------------------------------------------------------
		// events
		//----------------------------------------------------------------------
		
		public event Defines.OnDialogEvent onDialogClose;
		/// <summary>
		/// This property can only be written: each assignment adds another handler instead of
		/// replacing one, and none can be removed through it.
		/// </summary>
		public Defines.OnDialogEvent OnDialogClose {
			set { onDialogClose += value; }
		}

		#endregion
		
		#region functions

		//----------------------------------------------------------------------
		// functions
		//----------------------------------------------------------------------
		private void createButtons(cuiDialog.DialogType type) {
			this.type = type;
			
			// An OK dialog gets a single 100x50 button, and its position is not set here.
			if (type == DialogType.OK) {
				aButton = cuiButton.makeButton (this, "Ok");
				aButton.Size = new Vector2i(100, 50);
				aButton.OnClickDelegate += onButtonA;
			} else if (type == DialogType.OK_CANCEL) {
				aButton = cuiButton.makeButton (this, "Ok");
				bButton = cuiButton.makeButton (this, "Cancel");
				aButton.OnClickDelegate += onButtonA;
				bButton.OnClickDelegate += onButtonB;
			} else if (type == DialogType.YES_NO) {
				aButton = cuiButton.makeButton (this, "Yes");
				bButton = cuiButton.makeButton (this, "No");
				aButton.OnClickDelegate += onButtonA;
				bButton.OnClickDelegate += onButtonB;
			}

			// Both two-button types share this layout: 100x50 buttons at x 0 and x 300 on row y
			// 300, so the second button's right edge meets the dialog's 400 width.
			if (type != DialogType.OK) {
				aButton.Size = new Vector2i (100, 50);
				bButton.Size = new Vector2i (100, 50);
				aButton.Pos = new Vector2i (0, 300);
				bButton.Pos = new Vector2i (300, 300);
			}
		}

		private void onButtonA(cuiButton sender) {
			// Every branch yields value 0, since YES equals OK, so the first button reports 0
			// whatever the type; likewise onButtonB always reports 1.
			DialogResponse r = DialogResponse.YES;
			if (type == DialogType.OK_CANCEL) {
				r = cuiDialog.DialogResponse.YES;
			} else if (type == DialogType.YES_NO) {
				r = cuiDialog.DialogResponse.YES;
			}
			// The event is raised only when a handler is subscribed, and nothing else happens on
			// click, so closing the dialog is left to the handler.
			if (onDialogClose != null) {
				onDialogClose (this, r);
			}
		}

		private void onButtonB(cuiButton sender) {
			DialogResponse r = DialogResponse.NO;
			if (type == DialogType.YES_NO) {
				r = DialogResponse.NO;
			}
			if (onDialogClose != null) {
				onDialogClose (this, r);
			}
		}
		
		#endregion
	}
}
