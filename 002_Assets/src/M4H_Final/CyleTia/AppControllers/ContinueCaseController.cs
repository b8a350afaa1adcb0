using System;

namespace CyleTia
{
    public class ContinueCaseController : IDisposable
    {
        public ContinueCaseView ccView;

        public ContinueCaseController()
        {
            //Initialize View, listen to its requests
            ccView = new ContinueCaseView();
            ccView.onContinueCaseRequest += new ContinueCaseView.ContinueCaseViewEvent(send_RequestContinueCase);
            ccView.onStartOverCaseRequest += new ContinueCaseView.ContinueCaseViewEvent(send_RequestStartOverCase);
        }

        public delegate void ContinueControllerEvent(ContinueCaseController sender);

        /// <summary>
        /// Raised when the view requests to continue the case. Listen to this event.
        /// </summary>
        public event ContinueControllerEvent RequestContinueCase;

        /// <summary>
        /// Raised when the view requests to start the case over. Listen to this event.
        /// </summary>
        public event ContinueControllerEvent RequestStartOverCase;

        public ContinueControllerEvent RequestOpen;

        public void Dispose()
        {
            if (ccView != null)
                ccView.Dispose();
        }

        private bool _isOpen = false;

        /// <summary>
        /// Open this view.
        /// </summary>
        public void open()
        {
            _isOpen = true;
            ccView.TopWindow.Show = true;
            ccView.Reset();
        }

        /// <summary>
        /// Close this view.
        /// </summary>
        public void close()
        {
            _isOpen = false;
            ccView.TopWindow.Show = false;
        }

        /// <summary>
        /// Gets if this controller is open.
        /// </summary>
        /// <returns></returns>
        public bool isOpen()
        {
            return _isOpen;
        }

        #region Private Functions
        protected void send_RequestContinueCase(ContinueCaseView sender)
        {
            if (RequestContinueCase != null)
                RequestContinueCase(this);
        }
        protected void send_RequestStartOverCase(ContinueCaseView sender)
        {
            if (RequestStartOverCase != null)
                RequestStartOverCase(this);
        }

        #endregion
    }
}
