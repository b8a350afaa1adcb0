/*
 * Joins a CloudSaveView window to a threaded SaveRequestManager that saves to a given file path
 * over a web connection. InitiateSaveRequest shows the window, then starts the request. The
 * manager reports through OnStatusChange, whose handler copies the status text into the view and
 * toggles the retry button. Retry hides the button and asks the manager to retry. Skip cancels
 * connections and finishes at once. On finish, RequestClose is raised on the window manager's next
 * frame update rather than inside the manager's callback.
 */
using System;
using Castle;
using Castle.Generics;
using UnityEngine;

namespace CyleTia {
  public class CloudSaveController : IDisposable {

    public CloudSaveView view;

    public SaveRequestManager requestManager;

    public delegate void CloudSaveControllerEvent(CloudSaveController sender);
    public event CloudSaveControllerEvent RequestClose;
    public CloudSaveControllerEvent RequestOpen;


    public CloudSaveController(cmWebConnection_SableAPI_v2 connection, string filePath) {
      view = new CloudSaveView();
      view.retryButton.onReleaseDelegate += this.OnSaveRequestRetry;
      view.skipButton.onReleaseDelegate += this.OnSaveRequestSkip;
      requestManager = new SaveRequestManager_Threaded(connection, filePath);

      requestManager.OnStatusChange += this.UpdateStatus;
      requestManager.OnFinished += this.OnFinishRequest;
    }

    void OnFinishRequest() {
      if (this.RequestClose != null) {
        // The null check runs when the handler is queued, and listeners then run from the window
        // manager's frame update instead of from wherever OnFinished was raised.
        this.view.TopWindow.WindowManager.OnNextFrameUpdate += delegate {
          RequestClose(this);
        };
      }
    }

    void Initialize() {

    }

    /// <summary>
    /// Only the view is disposed; the request manager and its event subscriptions are left as they
    /// are.
    /// </summary>
    public void Dispose() {
      if (this.view != null) {
        this.view.Dispose();
      }
    }

    public void InitiateSaveRequest() {
      // The window is opened before the request starts, so the first status update already has a
      // visible view to write into.
      this.open();
      this.requestManager.InitiateSaveRequest();
    }


    public void UpdateStatus(SaveRequestManager.SaveRequestStatus newMessage, string status) {
      this.view.SaveRequestStatus = status;

      // Only FailedGetAttempts and FailedGettingProgress offer a retry; FailedWritingFile keeps
      // the button hidden like the success and pending states.
      switch (newMessage) {
        case SaveRequestManager.SaveRequestStatus.GettingAttempts:
          this.view.ShowRetryButton = false;
          break;
        case SaveRequestManager.SaveRequestStatus.FailedGetAttempts:
          this.view.ShowRetryButton = true;
          break;
        case SaveRequestManager.SaveRequestStatus.SuccessWithAttempts:
          this.view.ShowRetryButton = false;
          break;
        case SaveRequestManager.SaveRequestStatus.GettingProgress:
          this.view.ShowRetryButton = false;
          break;
        case SaveRequestManager.SaveRequestStatus.FailedGettingProgress:
          this.view.ShowRetryButton = true;
          break;
        case SaveRequestManager.SaveRequestStatus.SuccessWithProgress:
          this.view.ShowRetryButton = false;
          break;
        case SaveRequestManager.SaveRequestStatus.SuccessWritingFile:
          this.view.ShowRetryButton = false;
          break;
        case SaveRequestManager.SaveRequestStatus.FailedWritingFile:
          this.view.ShowRetryButton = false;
          break;
        default:
          this.view.ShowRetryButton = false;
          break;
      }
    }

    private void OnSaveRequestSkip(Castle.cuiButton sender) {
      this.requestManager.CancelConnections(sender);
      // Skipping goes through the same finish path as a completed request, so RequestClose fires
      // on the next frame.
      OnFinishRequest();
    }

    private void OnSaveRequestRetry(Castle.cuiButton sender) {
      // The button hides itself during the retry; a later failure status from the manager shows it
      // again.
      sender.Show = false;
      this.requestManager.OnRetryFailedClick(sender);
    }

    public void close() {
      this.view.TopWindow.Show = false;
    }

    public void open() {
      this.view.TopWindow.Show = true;
    }
  }
}
