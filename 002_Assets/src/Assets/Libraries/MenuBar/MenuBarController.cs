using System;
using Castle;
using CyleTia.Configuration;

namespace CyleTia.MenuBar
{
	/// <summary>
	/// Keeps the menu bar view in step with its <see cref="MenuBar"/> model (on the next frame after a change), turns the
	/// volume sliders into audio configuration changes, and passes the save and exit requests of the view on.
	/// </summary>
	public class MenuBarController
	{
		public delegate bool LastSaveTimeDelegate(out DateTime time);
		public delegate void MenuBarController_RequestVolumeChange(MenuBarController sender, AudioConfiguration audioConfig);
		public delegate void MenuBarController_RequestSave(MenuBarController sender, Status status);

		/// <summary>
		/// Asked for the time of the last save, shown on the bar.
		/// </summary>
		public event LastSaveTimeDelegate RequestLastSaveTime;
		/// <summary>
		/// Sent when the user moved a volume, or when the model got another audio configuration.
		/// </summary>
		public event MenuBarController_RequestVolumeChange OnVolumeChange;
		/// <summary>
		/// Sent when the user pressed the status button, with the status at that time.
		/// </summary>
		public event MenuBarController_RequestSave OnRequestSave;

		public MenuBarView menubarView;

		private MenuBar model;
		private cuiWindowManagerMulti_Unity3DOrtho mgr;
		private AudioConfiguration shownAudioConfig;

		public MenuBarController(MenuBar menuBar, cuiWindowManagerMulti_Unity3DOrtho mgr)
		{
			this.model = menuBar;
			this.mgr = mgr;

			menubarView = new SimpleMenuBarView();
			menubarView.RequestExitMenu += new MenuBarViewEvent(view_RequestExitMenu);
			menubarView.RequestSave += new MenuBarViewEvent(view_RequestSave);
			menubarView.RequestVolumeChangeEvent += new RequestVolumeChange(view_RequestVolumeChange);
			mgr.addTopWindow(menubarView.TopWindow);

			shownAudioConfig = model.AudioConfig;
			model.OnChange += new MenuBar.MenuBarEvent(model_OnChange);
			updateView();
		}

		/// <summary>
		/// Opens the exit window of the menu bar (asks whether to quit).
		/// </summary>
		public void OpenExitWindow()
		{
			updateLastSaveTime();
			menubarView.gotoExitWindow();
		}

		private void view_RequestExitMenu(MenuBarView sender)
		{
			OpenExitWindow();
		}

		private void view_RequestSave(MenuBarView sender)
		{
			if (OnRequestSave != null)
			{
				OnRequestSave(this, model.Status);
			}
		}

		private void view_RequestVolumeChange(OptionSetting whichVolume, float newLVL)
		{
			if (whichVolume == OptionSetting.MUSICVOLUME)
			{
				model.AudioConfig.MusicVolume = newLVL;
			}
			else if (whichVolume == OptionSetting.SFXVOLUME)
			{
				model.AudioConfig.SFXVolume = newLVL;
			}
			if (OnVolumeChange != null)
			{
				OnVolumeChange(this, model.AudioConfig);
			}
		}

		private void model_OnChange(MenuBar sender)
		{
			// the model may change from a save thread: the view is updated on the next frame
			mgr.OnNextFrameUpdate += updateView;
		}

		private void updateView()
		{
			menubarView.userName = model.Username;
			menubarView.caseRole = model.CaseRole;
			menubarView.applicationVersion = model.ApplicationVersion;
			menubarView.statusMessage = getStatusMessage(model.Status);
			if (model.AudioConfig != null)
			{
				menubarView.MusicVolume = model.AudioConfig.MusicVolume;
				menubarView.SFXVolume = model.AudioConfig.SFXVolume;
			}
			updateLastSaveTime();

			if (model.AudioConfig != shownAudioConfig)
			{
				shownAudioConfig = model.AudioConfig;
				if (OnVolumeChange != null && shownAudioConfig != null)
				{
					OnVolumeChange(this, shownAudioConfig);
				}
			}
		}

		private void updateLastSaveTime()
		{
			DateTime time;
			if (RequestLastSaveTime != null && RequestLastSaveTime(out time))
			{
				menubarView.lastSaveTime = (time == new DateTime()) ? string.Empty : time.ToString("g");
			}
		}

		private static string getStatusMessage(Status status)
		{
			switch (status)
			{
			case Status.LOADING: return "Loading...";
			case Status.ERROR: return "Save failed";
			case Status.SAVED: return "Saved";
			case Status.SAVING: return "Saving...";
			case Status.REQUEST_SAVE: return "Save";
			case Status.CLOUD_SYNCING: return "Sending save...";
			case Status.REQUEST_SYNC: return "Send save";
			case Status.SYNCED: return "Saved to server";
			default: return string.Empty;
			}
		}
	}
}
