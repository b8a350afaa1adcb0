/*
 * Two widgets, one built on PlayerWidget and one on its popup variant, that tie a play button and
 * a replay button to a PlayReplayController. Each button is saved as a WindowPath and looked up on
 * start relative to the top window's parent. The typed button properties rewrite those paths when
 * they are assigned. Start replaces any earlier controller, so repeated starts leave only one.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Serialization;
using Castle.Generics;
using Castle.Layouts;
using CyleTia.Widgets;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PlayReplayWidget")]
	public class PlayReplayWidget : PlayerWidget, iPlayReplayWidget_v1
	{
		// Properties ---------------------------------------------------------------------------

		public WindowPath PlayButtonPath = ((string) "");
		/// <summary>
		/// Starts as an empty path through WindowPath's string conversion, meaning no button until
		/// a path is set or ReplayButton is assigned.
		/// </summary>
		public WindowPath ReplayButtonPath = ((string) "");

		/// <summary>
		/// Caches the lookup results; a failed lookup leaves the earlier value in place instead of
		/// clearing it.
		/// </summary>
		private cuiButton playButton;
		private cuiButton replayButton;

    	/// <summary>
    	/// Nulls the play, pause and stop conditions after the base constructor has run, so none of
    	/// them is set on a new instance.
    	/// </summary>
    	public PlayReplayWidget() : base() {
			this.PlayCondition	= null;
			this.PauseCondition	= null;
			this.StopCondition	= null;
    	}

		public override void start()
		{
			base.start();
			findPlayButton();
			findReplayButton();
			
			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			// Built after both lookups, so the controller is given whichever buttons were found.
			controller = new PlayReplayController(this);
		}
		
		private void findPlayButton()
		{
			if (PlayButtonPath != string.Empty)
			{
				// The lookup is not deep and does not require the element; a window that is not a
				// cuiButton counts as not found.
				cuiWindow playButtonWindow = this.TopWindow.Parent.getWindowByPath(PlayButtonPath, /*shouldRequireElement*/ false, /*deepSearch*/ false);
				if ((playButtonWindow != null) && (playButtonWindow is cuiButton))
				{
					this.playButton = (cuiButton)playButtonWindow;
				}
				else
				{
					Debug.Log("Cannot find PLAYBUTTON at path: " + PlayButtonPath);
				}
			}
			else
			{
				Debug.Log("PLAYBUTTON path is null");
			}
		}
		
		private void findReplayButton()
		{
			if (ReplayButtonPath != string.Empty)
			{
				cuiWindow replayButtonWindow = this.TopWindow.Parent.getWindowByPath(ReplayButtonPath, /*shouldRequireElement*/ false, /*deepSearch*/ false);
				if ((replayButtonWindow != null) && (replayButtonWindow is cuiButton)) {
					this.replayButton = (cuiButton)replayButtonWindow;
				} else {
					// A missing replay button is logged as an error, while a missing play button
					// only gets a plain log.
					Debug.LogError("Cannot find REPLAYBUTTON at path: " + ReplayButtonPath);
				}
			} else {
				Debug.Log("REPLAYBUTTON path is null");
			}
		}

		// ------------------------------------------------------------------------------------------

		#region Section: PlayButton
		[XmlIgnore]
		public cuiButton PlayButton
		{
			get { return playButton; }
			// Assigning a button rewrites the saved path relative to TopWindow.Parent, and null
			// resets it to empty. The button itself is XmlIgnore, so only the path is saved, and
			// TopWindow.Parent must exist when the button is assigned.
			set {
				playButton = value;
				if(playButton != null)
					PlayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(playButton);
				else
					PlayButtonPath = string.Empty;
			}
		}
		#endregion Section: PlayButton
		#region Section: ReplayButton
		[XmlIgnore]
		public cuiButton ReplayButton
		{
			get { return replayButton; }
			set {
				replayButton = value;
				if(replayButton != null)
					ReplayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(replayButton);
				else
					ReplayButtonPath = string.Empty;
			}
		}
		#endregion Section: ReplayButton
	}
	
	/// <summary>
	/// Keeps the same lookup, controller and property logic as PlayReplayWidget, but on the popup
	/// player base.
	/// </summary>
	[XmlType("CyleTia.Widgets.PlayReplayWidget_v1_Popup")]
	public class PlayReplayWidget_v1_Popup : PlayerWidget_v1_Popup, iPlayReplayWidget_v1
	{
		// Properties ---------------------------------------------------------------------------

		public WindowPath PlayButtonPath = ((string)"");
		public WindowPath ReplayButtonPath = ((string)"");

		private cuiButton playButton;
		private cuiButton replayButton;

    	public PlayReplayWidget_v1_Popup() : base() {
			this.PlayCondition	= null;
			this.PauseCondition	= null;
			this.StopCondition	= null;
    	}

		public override void start()
		{
			base.start();
			findPlayButton();
			findReplayButton();
			
			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			controller = new PlayReplayController(this);
			
		}
		
		private void findPlayButton()
		{
			if (PlayButtonPath != string.Empty)
			{
				cuiWindow playButtonWindow = this.TopWindow.Parent.getWindowByPath(PlayButtonPath, /*shouldRequireElement*/ false, /*deepSearch*/ false);
				if ((playButtonWindow != null) && (playButtonWindow is cuiButton))
				{
					this.playButton = (cuiButton)playButtonWindow;
				}
				else
				{
					Debug.Log("Cannot find PLAYBUTTON at path: " + PlayButtonPath);
				}
			}
			else
			{
				Debug.Log("PLAYBUTTON path is null");
			}
		}
		
		private void findReplayButton()
		{
			if (ReplayButtonPath != string.Empty)
			{
				cuiWindow replayButtonWindow = this.TopWindow.Parent.getWindowByPath(ReplayButtonPath, /*shouldRequireElement*/ false, /*deepSearch*/ false);
				if ((replayButtonWindow != null) && (replayButtonWindow is cuiButton)) {
					this.replayButton = (cuiButton)replayButtonWindow;
				} else {
					Debug.LogError("Cannot find REPLAYBUTTON at path: " + ReplayButtonPath);
				}
			} else {
				Debug.Log("REPLAYBUTTON path is null");
			}
		}

		// ------------------------------------------------------------------------------------------

		#region Section: PlayButton
		[XmlIgnore]
		public cuiButton PlayButton
		{
			get { return playButton; }
			set {
				playButton = value;
				if(playButton != null)
					PlayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(playButton);
				else
					PlayButtonPath = string.Empty;
			}
		}
		#endregion Section: PlayButton
		#region Section: ReplayButton
		[XmlIgnore]
		public cuiButton ReplayButton
		{
			get { return replayButton; }
			set {
				replayButton = value;
				if(replayButton != null)
					ReplayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(replayButton);
				else
					ReplayButtonPath = string.Empty;
			}
		}
		#endregion Section: ReplayButton
	}
}
