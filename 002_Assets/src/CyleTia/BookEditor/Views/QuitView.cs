/*
 * Shows a modal quit panel with two states: saving in progress with a spinner, and save failed
 * with retry and close buttons. The panel is created hidden and registered with the given window
 * manager at construction.
 */
using Castle;
using Castle.Events;
using UnityEngine;

namespace CyleTia
{
	public class QuitView
	{
		public const string SavingMessage = "Sending save data to\nBrightfield Academy\n\nDo not turn off device.";
		public const string FailedMessage = "Cloud Save Failed.\n\nYour data has been saved locally.";

		cuiWindowManagerMulti_Unity3DOrtho mgr;
		bool show = false;

		ExpandWindowAnimator showAnim = new ExpandCenter_OutWindowAnimator();

		cuiButton retryButton;
		cuiButton closeButton;
		cuiWindow progressSpinner;
		cuiLabel messageLabel;

		cuiWindow topWindow;

		public QuitView(cuiWindowManagerMulti_Unity3DOrtho mgr)
		{
			this.mgr = mgr;

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor/Resources/Layouts/QuitView/QuitView.xml");

			topWindow = reader.getTopWindow();

			topWindow.Show = show;

			messageLabel = topWindow.getWindowByName("StatusMessage") as cuiLabel;
			retryButton = topWindow.getWindowByName("RetryButton") as cuiButton;
			closeButton = topWindow.getWindowByName("CloseButton") as cuiButton;
			progressSpinner = topWindow.getWindowByName("ProgressSpinner");

			showAnim.Target = topWindow;

			mgr.addTopWindow(topWindow);
		}

		public bool Show
		{
			get { return show; }
			// Showing removes the window from the manager and adds it again, making it the most
			// recently added top window. Hiding only clears the flag.
			set {
				topWindow.Show = value;

				show = value;

				if (topWindow.Show)
				{
					mgr.removeTopWindow(topWindow);
					mgr.addTopWindow(topWindow);
				}
			}
		}

		public void gotoInProgressMessage()
		{
			// Sets the window's visibility directly. The show field behind the Show getter is left
			// unchanged, and the window is not re-added to the manager.
			topWindow.Show = true;

			RetryButton.Show = false;
			CloseButton.Show = false;
			ProgressSpinner.Show = true;

			Message = SavingMessage;
		}

		public void gotoFailedSaveMessage()
		{
			topWindow.Show = true;

			RetryButton.Show = true;
			CloseButton.Show = true;
			ProgressSpinner.Show = false;

			Message = FailedMessage;
		}

		public string Message
		{
			get { return messageLabel.Value; }
			set { messageLabel.Value = value; }
		}

		public cuiWindow TopWindow { get { return topWindow; } }
		public cuiButton RetryButton { get { return retryButton; } }
		public cuiButton CloseButton { get { return closeButton; } }
		public cuiWindow ProgressSpinner { get { return progressSpinner; } }
	}
}
