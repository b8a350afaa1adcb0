/*
 * Runs a cloud save using the quit screen's view and model, without quitting the application. open
 * builds the view on first use, marks the save as in progress and asks the model's save request
 * manager, if there is one, to start a cloud save. The manager's status callback then clears the
 * flag and closes the view on success, or switches the view to its failed-save message. Retry
 * starts the save again, while the close button cancels, clearing the flag and hiding the view.
 */
using System;
using Castle;
using Castle.Generics;
using Castle.Utilities;

namespace CyleTia
{
    public class SaveController : ModuleController
    {
        public QuitView View = null;

        public bool saveInProgress = false;

        public QuitModel Model = new QuitModel();

        public SaveController(cuiWindowManagerMulti_Unity3DOrtho mgr) : base(mgr) { }

        public override void load()
        {
            View = new QuitView(mgr);
            // Both buttons start hidden, though their release handlers are still wired below.
            View.RetryButton.Show = false;
            View.CloseButton.Show = false;

            View.RetryButton.OnReleaseDelegate += retrySave;
            View.CloseButton.OnReleaseDelegate += closeAnyway;
        }

        public override void Dispose(){}

        public override void open()
        {
            // The view is created lazily, so load runs only on the first open while View is still
            // null.
            if (View == null)
                load();

            saveInProgress = true;
            startToSave();
        }

        public void cancel()
        {
            saveInProgress = false;
            close();
        }

        public override void close()
        {
            if (View != null)
                View.TopWindow.Show = false;
        }

        private void startToSave()
        {
            View.gotoInProgressMessage();

            bool didRequestSave = false;
            // With no save request manager, no callback will arrive, so the view stays on its
            // in-progress message until cancel or close is called.
            if (Model.SaveRequestManager != null)
            {
                Model.SaveRequestManager.OnStatusChange += suspendQuit_UntilSuccess;

                didRequestSave = Model.SaveRequestManager.InitiateCloudSave();
            }
        }

        /// <summary>
        /// Delegate function called from SaveRequestManager when sending submission status change.
        /// Shows the failed save message when the savestate could not be sent.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        private void suspendQuit_UntilSuccess(SaveRequestManager.SaveRequestStatus status, string message)
        {
            UnityEngine.Debug.Log("suspendQuit_UntilSuccess: " + status);
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
                saveInProgress = false;
                close();
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
                View.gotoFailedSaveMessage();
        }

        public bool SaveInProgress
        {
            get { return saveInProgress; }
        }

        private void retrySave(cuiButton sender)
        {
            startToSave();
        }

        private void closeAnyway(cuiButton sender)
        {
            cancel();
        }
    }
}
