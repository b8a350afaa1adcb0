/*
 * Builds the menu bar from an XML layout resource, finds its child windows by name and hooks their
 * clicks and slider moves to this view's events. Values from the controller come in through the
 * string and float properties, which write straight into the matching label, button text or
 * slider. Status, exit and quit clicks and volume moves leave the view only as RequestSave,
 * RequestExitMenu, RequestQuit and RequestVolumeChangeEvent. Showing and hiding the options and
 * exit windows is handled here, and these methods keep at most one of the two open.
 */
using System;
using Castle;
using Castle.Generics;
using UnityEngine;

namespace CyleTia.MenuBar
{
	/// <summary>
	/// The menu bar of the case player: a top bar with the user, the case role, the save status (a button that asks for
	/// a save), the last save time, an options button and an exit button; an options window with the music and sound
	/// volumes and the application version; an exit window that confirms quitting.
	/// Layout: a top window "SimpleMenuBar" holding "TopBar", "OptionsWindow" and "ExitWindow" (see the names below).
	/// </summary>
	public class SimpleMenuBarView : IDisposable, MenuBarView
	{
		public const string LayoutPath = "BookEditor/Resources/Layouts/MenuBar/SimpleMenuBar.xml";

		#region Member Fields

		protected cuiWindow menuBar;
		protected cuiWindow topBar;
		protected cuiWindow optionsWindow;
		protected cuiWindow exitWindow;

		protected cuiButton statusButton;
		protected cuiLabel userNameLabel;
		protected cuiLabel caseRoleLabel;
		protected cuiLabel lastSaveTimeLabel;
		protected cuiLabel applicationVersionLabel;
		protected cuiSlider musicSlider;
		protected cuiSlider sfxSlider;

		private string _userName = string.Empty;
		private string _caseRole = string.Empty;
		private string _lastSaveTime = string.Empty;
		private string _statusMessage = string.Empty;
		private string _applicationVersion = string.Empty;

		#endregion

		#region Public methods
		public SimpleMenuBarView()
		{
			cuiLayoutReader_XML xmlReader = new cuiLayoutReader_XML();
			// The names looked up below must match this layout; an "as" cast gives null when the
			// named window is of another type.
			xmlReader.loadFromResource(LayoutPath);
			menuBar = xmlReader.getTopWindow();

			topBar = menuBar.getWindowByName("TopBar");
			optionsWindow = menuBar.getWindowByName("OptionsWindow");
			exitWindow = menuBar.getWindowByName("ExitWindow");

			// Kept in a field because its text is the status message, set through statusMessage.
			statusButton = topBar.getWindowByName("StatusButton") as cuiButton;
			statusButton.onClickDelegate += new SenderDelegate<cuiButton>(onStatusButton);
			(topBar.getWindowByName("OptionsButton") as cuiButton).onClickDelegate += new SenderDelegate<cuiButton>(onOptionsButton);
			(topBar.getWindowByName("ExitButton") as cuiButton).onClickDelegate += new SenderDelegate<cuiButton>(onExitButton);
			userNameLabel = topBar.getWindowByName("UserName") as cuiLabel;
			caseRoleLabel = topBar.getWindowByName("CaseRole") as cuiLabel;
			lastSaveTimeLabel = topBar.getWindowByName("LastSaveTime") as cuiLabel;

			musicSlider = optionsWindow.getWindowByName("MusicVolume") as cuiSlider;
			// Volumes run from 0 to 1 and the slider value is passed on as it is: a slider dragged
			// halfway sends 0.5.
			musicSlider.MinValue = 0f;
			musicSlider.MaxValue = 1f;
			musicSlider.onSliderValueChange += new SenderDelegateResult<cuiSlider, float>(onMusicSlider);
			sfxSlider = optionsWindow.getWindowByName("SFXVolume") as cuiSlider;
			sfxSlider.MinValue = 0f;
			sfxSlider.MaxValue = 1f;
			sfxSlider.onSliderValueChange += new SenderDelegateResult<cuiSlider, float>(onSFXSlider);
			applicationVersionLabel = optionsWindow.getWindowByName("ApplicationVersion") as cuiLabel;
			(optionsWindow.getWindowByName("CloseButton") as cuiButton).onClickDelegate += new SenderDelegate<cuiButton>(onCloseButton);

			(exitWindow.getWindowByName("QuitButton") as cuiButton).onClickDelegate += new SenderDelegate<cuiButton>(onQuitButton);
			(exitWindow.getWindowByName("CancelButton") as cuiButton).onClickDelegate += new SenderDelegate<cuiButton>(onCloseButton);

			// Both windows start hidden, so only the top bar shows until a button opens one.
			optionsWindow.Show = false;
			exitWindow.Show = false;
		}

		public event MenuBarViewEvent RequestQuit;
		public event MenuBarViewEvent RequestExitMenu;
		public event MenuBarViewEvent RequestSave;
		public event RequestVolumeChange RequestVolumeChangeEvent;

		public virtual void Dispose()
		{
			// Destroying the top window takes every window of the layout with it.
			TopWindow.destroy();
		}

		public cuiWindow TopWindow
		{
			get { return menuBar; }
		}

		public string userName
		{
			get { return _userName; }
			set
			{
				// The value is cached so the getter returns the last value set, not the label's
				// text.
				_userName = value;
				userNameLabel.Text.RawValue = value;
			}
		}

		public string caseRole
		{
			get { return _caseRole; }
			set
			{
				_caseRole = value;
				caseRoleLabel.Text.RawValue = value;
			}
		}

		public string lastSaveTime
		{
			get { return _lastSaveTime; }
			set
			{
				_lastSaveTime = value;
				lastSaveTimeLabel.Text.RawValue = value;
			}
		}

		public string statusMessage
		{
			get { return _statusMessage; }
			set
			{
				_statusMessage = value;
				statusButton.Text.RawValue = value;
			}
		}

		public string applicationVersion
		{
			get { return _applicationVersion; }
			set
			{
				_applicationVersion = value;
				applicationVersionLabel.Text.RawValue = value;
			}
		}

		public float MusicVolume
		{
			// Unlike the text properties, the volumes keep no copy and read the slider itself.
			get { return musicSlider.SliderValue; }
			set { musicSlider.SliderValue = value; }
		}

		public float SFXVolume
		{
			get { return sfxSlider.SliderValue; }
			set { sfxSlider.SliderValue = value; }
		}

		/// <summary>
		/// Opens the options window (volumes, version) over the bar.
		/// </summary>
		public void gotoOptionsWindow()
		{
			// The exit window is hidden first so the two windows never show together.
			exitWindow.Show = false;
			optionsWindow.Show = true;
		}

		/// <summary>
		/// Opens the window that asks whether to quit.
		/// </summary>
		public void gotoExitWindow()
		{
			optionsWindow.Show = false;
			exitWindow.Show = true;
		}
		#endregion

		#region Protected Methods

		protected void onStatusButton(cuiButton sender)
		{
			if (RequestSave != null)
			{
				RequestSave(this);
			}
		}

		protected void onOptionsButton(cuiButton sender)
		{
			// A second click on the options button closes the window it opened.
			if (optionsWindow.Show)
			{
				optionsWindow.Show = false;
			}
			else
			{
				gotoOptionsWindow();
			}
		}

		protected void onExitButton(cuiButton sender)
		{
			if (RequestExitMenu != null)
			{
				RequestExitMenu(this);
			}
		}

		protected void onQuitButton(cuiButton sender)
		{
			// The exit window is closed before RequestQuit is raised, so it closes even when
			// nobody handles quitting.
			exitWindow.Show = false;
			if (RequestQuit != null)
			{
				RequestQuit(this);
			}
		}

		protected void onCloseButton(cuiButton sender)
		{
			// Shared by the options CloseButton and the exit CancelButton, so it hides both
			// windows.
			optionsWindow.Show = false;
			exitWindow.Show = false;
		}

		protected void onMusicSlider(cuiSlider sender, float value)
		{
			if (RequestVolumeChangeEvent != null)
			{
				// Only the setting and the new level are sent; the controller stores them in the
				// audio configuration.
				RequestVolumeChangeEvent(OptionSetting.MUSICVOLUME, value);
			}
		}

		protected void onSFXSlider(cuiSlider sender, float value)
		{
			if (RequestVolumeChangeEvent != null)
			{
				RequestVolumeChangeEvent(OptionSetting.SFXVOLUME, value);
			}
		}
		#endregion
	}
}
