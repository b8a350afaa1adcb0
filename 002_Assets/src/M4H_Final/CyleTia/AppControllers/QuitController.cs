using System;
using Castle;
using Castle.Generics;
using Castle.Utilities;

namespace CyleTia
{
    public class QuitController : ModuleController
    {        
        public QuitView View = null;

        public bool quitInProgress = false;
        private bool readyToQuit = false;

        public QuitModel Model = new QuitModel();

        public QuitController(cuiWindowManagerMulti_Unity3DOrtho mgr) : base(mgr) { }

        public override void load()
        {
            View = new QuitView(mgr);

            View.RetryButton.OnReleaseDelegate += retrySave;
            View.CloseButton.OnReleaseDelegate += closeAnyway;
        }

        public override void Dispose()
        {

        }

        public override void open()
        {
            if (View == null)
                load();

            quitInProgress = true;
            startToQuit();
        }

		public void cancel()
		{
			quitInProgress = false;
			close();
		}

        public override void close()
        {
            if (View != null)
                View.TopWindow.Show = false;
        }

        private void startToQuit()
        {
            View.gotoInProgressMessage();

			bool didRequestSave = false;
            if (Model.SaveRequestManager != null)
            {
                Model.SaveRequestManager.OnStatusChange += suspendQuit_UntilSuccess;

                didRequestSave = Model.SaveRequestManager.InitiateCloudSave();
            }

			if (!didRequestSave)
			{
				performQuit();
			}
        }

        /// <summary>
        /// Delegate function called from SaveRequestManager when sending submission status change
        /// Pass away and cleanup program, continue until the savestate was successfully sent.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        private void suspendQuit_UntilSuccess(SaveRequestManager.SaveRequestStatus status, string message)
        {
            UnityEngine.Debug.Log("suspendQuit_UntilSuccess: " + status);
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
                performQuit();
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
                View.gotoFailedSaveMessage();
        }

        public bool QuitInProgress
        {
            get { return quitInProgress; }
        }

        public void performQuit()
        {
            foreach (IDisposable modControl in Model.Controllers) // the list also holds the login and continue controllers, which are no ModuleControllers
            {
                try
                {
                    if (modControl != null && modControl != this)
                        modControl.Dispose();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }

            ////Destroys all windows and removes them from the update loop
            try { mgr.destroyAllWindows(); }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            GC.Collect();

            readyToQuit = true;

            UnityEngine.Application.Quit(); // was Process.Kill(): the player quits through the host, which a kill would take down with it
        }

        private void retrySave(cuiButton sender)
        {
            startToQuit();
        }

        private void closeAnyway(cuiButton sender)
        {
            performQuit();
        }

        public bool ReadyToQuit
        {
            get
            {
                return readyToQuit;
            }
        }
    }
}
