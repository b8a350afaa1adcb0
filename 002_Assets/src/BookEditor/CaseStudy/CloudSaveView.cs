/*
 * Builds the cloud-save status panel from an XML layout and exposes its status text and its retry
 * and skip buttons. Dispose destroys the whole window tree.
 */
using Castle;
using UnityEngine;

namespace CyleTia
{
	public class CloudSaveView
	{
		public cuiWindow TopWindow { get { return topWindow; } }

		protected cuiWindow topWindow;
		cuiLabel saveRequestStatusLabel;
		public cuiButton retryButton;
        cuiWindow cogentFractal;
        public cuiButton skipButton;

		public CloudSaveView()
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor/Resources/Layouts/CloudSavingView.xml");

			topWindow = reader.getTopWindow();
			saveRequestStatusLabel = topWindow.getWindowByName("StatusMessage") as cuiLabel;
			retryButton = topWindow.getWindowByName("RetryButton") as cuiButton;
            cogentFractal = topWindow.getWindowByName("CogentFractal");
            skipButton = topWindow.getWindowByName("SkipButton") as cuiButton;
		}

		public virtual void Dispose()
		{
			topWindow.destroy();
		}
		public string SaveRequestStatus
		{
			set
			{
				saveRequestStatusLabel.Text.RawValue = value;
			}
		}

		/// <summary>
		/// Shows either the retry button or the CogentFractal window, never both at once. The
		/// property has a setter only.
		/// </summary>
		public bool ShowRetryButton
		{
			set
			{
				retryButton.Show = value;
                cogentFractal.Show = !value;
			}
		}
	}
}
