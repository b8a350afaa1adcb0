/*
 * Main menu bar view contract, distinct from the Book namespace's MenuBarView of the same name.
 * Quit, exit-menu and save requests arrive as events, and text properties show user, role, last
 * save, status and version. Volume changes come through RequestVolumeChange, which names the
 * volume by OptionSetting and the new level as a float.
 */
using Castle;
using System;
using UnityEngine;

namespace CyleTia.MenuBar
{
	public interface MenuBarView : IDisposable
	{
		event MenuBarViewEvent RequestQuit;
		event MenuBarViewEvent RequestExitMenu;
		event MenuBarViewEvent RequestSave;

		string userName { get; set; }
		string caseRole { get; set; }
		string lastSaveTime { get; set; }
		string statusMessage { get; set; }
		string applicationVersion { get; set;  }

		event RequestVolumeChange RequestVolumeChangeEvent;
		float MusicVolume { get; set; }
		float SFXVolume { get; set; }

		cuiWindow TopWindow { get; }
		void gotoOptionsWindow();
		void gotoExitWindow();
	}
	/// <summary>
	/// The sender is this namespace's MenuBarView, not the Book one.
	/// </summary>
	public delegate void MenuBarViewEvent(MenuBarView sender);

	public delegate void RequestVolumeChange(OptionSetting whichVolume, float newLVL);

	public enum OptionSetting
	{
		SFXVOLUME,
		MUSICVOLUME
	};

	public enum Status { NONE, LOADING, ERROR, SAVED, SAVING, REQUEST_SAVE, CLOUD_SYNCING, REQUEST_SYNC, SYNCED };
}
