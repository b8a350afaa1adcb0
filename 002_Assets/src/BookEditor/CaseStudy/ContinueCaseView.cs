/*
 * Builds the continue-or-start-over panel from an XML layout and turns button clicks into two
 * events. Starting over takes two clicks, because the first button only reveals a warning and the
 * real start-over button. Both requests change the clicked button's caption to Loading... and
 * raise their event on the window manager's next frame update, not during the click.
 */
using Castle;
using Castle.Generics;

namespace CyleTia {
    public class ContinueCaseView {
		public delegate void ContinueCaseViewEvent(ContinueCaseView sender);
		public event ContinueCaseViewEvent onContinueCaseRequest;
		public event ContinueCaseViewEvent onStartOverCaseRequest;		

		public cuiWindow TopWindow { get { return topWindow; } }
		protected cuiWindow topWindow;

		protected cuiButton continueButton;
		protected cuiButton startOverFirstButton;
		protected cuiButton startOverButton;

		protected cuiWindow startOverWarning;

		public ContinueCaseView()
		{
			dtManager.loadSourceFromResource("Data/LoginFont.xml");

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor/Resources/Layouts/ContinueCaseView.xml");

			topWindow = reader.getTopWindow();
			continueButton = (cuiButton)topWindow.getWindowByName("ContinueButton");
			continueButton.onClickDelegate += new SenderDelegate<cuiButton>(ContinueCase);
			
			startOverFirstButton = (cuiButton)topWindow.getWindowByName("StartOverFirstButton");
			startOverFirstButton.onClickDelegate += new SenderDelegate<cuiButton>(OnStartOverFirst);
			
			startOverWarning = topWindow.getWindowByName("StartOverMoreInfo");

			startOverButton = (cuiButton)topWindow.getWindowByName("StartOverButton");
			startOverButton.onClickDelegate += new SenderDelegate<cuiButton>(StartOverCase);
		}

		/// <summary>
		/// First step of starting over: hides itself and reveals the warning and the confirming
		/// button. It raises no event.
		/// </summary>
		void OnStartOverFirst(cuiButton sender)
		{
			startOverFirstButton.Show = false;
			startOverWarning.Show = true;
			startOverButton.Show = true;
		}

		public virtual void Dispose()
		{
			topWindow.destroy();
		}

		protected void ContinueCase(cuiButton sender)
		{
			sender.Text.RawValue = "Loading...";
			// The event field is read when the deferred delegate runs. A listener added after the
			// click but before that frame still receives the request.
			TopWindow.WindowManager.OnNextFrameUpdate += delegate {
				if (onContinueCaseRequest != null) { onContinueCaseRequest(this); }
			};
		}

		protected void StartOverCase(cuiButton sender)
		{
			sender.Text.RawValue = "Loading...";
			TopWindow.WindowManager.OnNextFrameUpdate += delegate {
				if (onStartOverCaseRequest != null)	{ onStartOverCaseRequest(this);	}
			};
		}

		/// <summary>
		/// Restores the caption that ContinueCase replaced with Loading....
		/// </summary>
		public void Reset()
		{
			continueButton.Text.RawValue = "Continue";
		}
    }
}
