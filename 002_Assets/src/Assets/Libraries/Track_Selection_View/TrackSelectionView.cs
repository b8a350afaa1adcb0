/*
 * Builds a track-picking screen from an XML layout, then makes one radio button per track group
 * from a second button layout whenever a track list is assigned. Clicking a button, either
 * directly or through the arrow keys that call click(), stores the matching group on the
 * controller's model and shows the submit button. Space, Backspace, Alpha1 and the submit and back
 * buttons raise OnSubmit or OnBack. Arrow keys rely on moduleButtons and _trackList sharing the
 * same indexes.
 */
using System;
using System.Collections.Generic;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;

namespace CyleTia
{
	public class TrackSelectionView
	{
		public delegate void TrackSelectionViewEvent(TrackSelectionView sender);

		private TrackSelectionController controller;

		//Variables for the top window.
		private cuiWindow topWindow;
		private cuiWindow buttonParent;
		private cuiButton buttonTemplate;

		//Buttons
		public cuiButton submitButton;
		public cuiButton backButton;
		private List<cuiRadioButton> _moduleButtons = new List<cuiRadioButton>();

		//Strings
		public string buttonXMLPath	= "BookEditor/Resources/Layouts/TrackSelectionView/TrackSelectionButton.xml";
		public string viewXMLPath 	= "BookEditor/Resources/Layouts/TrackSelectionView/TrackSelectionView.xml";
		 
		private List<TrackGroup> _trackList = new List<TrackGroup>();

		public TrackSelectionView (TrackSelectionController controller)
		{
			cuiLayoutReader_XML read = new cuiLayoutReader_XML();
			read.loadFromResource(viewXMLPath);

			topWindow = read.getTopWindow();
			buttonParent = topWindow.getWindowByName("TrackButtonGroup");
			submitButton = topWindow.getWindowByName("SubmitButton") as cuiButton;
			submitButton.onReleaseDelegate+=onSubmitButton;
			// Submit stays hidden until a track button is clicked.
			submitButton.Show = false;
			backButton = topWindow.getWindowByName("BackButton") as cuiButton;
			backButton.onReleaseDelegate+=onBackButton_Release;
			backButton.Show = false;
			topWindow.OnKeyEvent += onKeyStroke;

			// The same reader is reused here, and the template's window data is copied for each
			// track button.
			read.loadFromResource(buttonXMLPath);
			buttonTemplate = (read.getTopWindow() as cuiButton);

			this.controller = controller;
		}
		public event TrackSelectionViewEvent OnSubmit;
		public event TrackSelectionViewEvent OnBack;



		private List<cuiRadioButton> moduleButtons
		{
			get { return _moduleButtons; }
			set { _moduleButtons = value; }
		}
		public cuiWindow TopWindow
		{
			get { return topWindow; }
		}
		//This is meant to be a write-only variable.
		public List<TrackGroup> trackList
		{
			set
			{
				_trackList = value;
				// Old buttons are unsubscribed and hidden before the list is cleared, so index i
				// in moduleButtons always pairs with _trackList[i].
				foreach (cuiRadioButton oldButton in moduleButtons) {
					oldButton.onClickDelegate-=onModuleButtonEvent;
					oldButton.Show = false;
				}
				moduleButtons.Clear();
				// Each button is centred horizontally. Its relative y starts centred and is
				// reduced by 1.4 button heights per step from the middle, plus 0.15. For example,
				// with 4 tracks and a relative height of 0.1, button 0 is reduced by
				// 0.1*1.4*2+0.15=0.43 and button 3 by 0.1*1.4*(-1)+0.15=0.01.
				for (int i = 0; i < _trackList.Count; i++) {
					moduleButtons.Add(cuiFactory.make(buttonTemplate.getWindowData(),buttonParent) as cuiRadioButton);
					((cuiRadioButton)moduleButtons[i]).Name 		= _trackList[i].Name + "Button";
					((cuiRadioButton)moduleButtons[i]).Value 		= _trackList[i].Name;
					((cuiRadioButton)moduleButtons[i]).RelativePos 	= new Vector2f(
												(float)
												(buttonParent.Size.x / 2 - ((cuiRadioButton)moduleButtons[i]).Size.x / 2)
												/ buttonParent.Size.x
												, 
												(float)
												(buttonParent.Size.y / 2 - ((cuiRadioButton)moduleButtons[i]).Size.y / 2)
												/ buttonParent.Size.y
													- ( (((cuiButton)moduleButtons[i]).RelativeSize.y * 1.4f * (_trackList.Count / 2.0f - i) + 0.15f) ) );
					moduleButtons[i].onClickDelegate+=onModuleButtonEvent;
				}
			}
		}
		
		/// <summary>
		/// Handles the on key stroke.
		/// Enter or Spacebar - Moves to the next page
		/// Left Arrow - Moves back to TOC
		/// Right Arrow - Selects different track
		/// Left Arrow - Selects different track
		/// More complex keyboard management should be done outside of this class.
		/// </summary>
		/// <param name="ev">Key event.</param>
		protected void onKeyStroke(cuiKeyEvent ev)
		{
			// Keys are ignored while the view is hidden.
			if(TopWindow.Show)
			{
				if (ev.isKey(Keycode.Space, cuiKeyEvent.KeyState.PRESS))
				{
					send_OnSubmit();
				} else if (ev.isKey(Keycode.Backspace, cuiKeyEvent.KeyState.PRESS)) {	
					send_OnBack();
				} else if (ev.isKey(Keycode.Alpha1, cuiKeyEvent.KeyState.PRESS)) {	
					send_OnBack();
				} else if (ev.isKey(Keycode.LeftArrow, cuiKeyEvent.KeyState.PRESS)) {
					// With no current group, left picks the last button; otherwise it picks the
					// previous one, wrapping from the first back to the last.
					int i = moduleButtons.Count - 1;
					if(controller.model.CurrentTrackGroup != null)
						i = _trackList.IndexOf(controller.model.CurrentTrackGroup) - 1;
					if (i < 0) i = moduleButtons.Count - 1;
					moduleButtons[i].click();
				} else if (ev.isKey(Keycode.RightArrow, cuiKeyEvent.KeyState.PRESS)) {	
					// With no current group, right picks the first button; otherwise the modulo
					// wraps from the last to the first.
					int i = 0;
					if(controller.model.CurrentTrackGroup != null)
						i = _trackList.IndexOf(controller.model.CurrentTrackGroup) + 1;
					i = i % _trackList.Count;
					moduleButtons[i].click();
				}
			}
		}

		private void onModuleButtonEvent(cuiButton sender)
		{
			this.submitButton.Show = true;
			
			// The sender's position in moduleButtons gives its track group.
			controller.model.CurrentTrackGroup = _trackList[moduleButtons.IndexOf(sender as cuiRadioButton)];
		}

		private void onSubmitButton(cuiButton sender)
		{
			send_OnSubmit ();
		}
		private void send_OnSubmit()
		{
			if (OnSubmit != null)
				OnSubmit(this);
		}
		private void onBackButton_Release(cuiButton sender)
		{				
			send_OnBack ();
		}
		private void send_OnBack()
		{
			if (OnBack != null)
				OnBack(this);
		}
	}
}
