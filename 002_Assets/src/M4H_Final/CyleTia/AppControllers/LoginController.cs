/*
 * Drives the login screen. It builds a SimpleLoginView and routes the view's login, account-create
 * and debug-skip requests. It runs authentication through the web connection. A login request
 * disables the fields, stores the credentials and starts a short timer whose callback begins
 * authentication. The connection's result is deferred to the window manager's next frame update
 * and then mapped to a view message. Success records the user name and raises RequestClose. Every
 * other outcome re-enables the fields and clears the password. open and close only toggle the top
 * window and the _isOpen flag.
 */
using System;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using UnityEngine;

namespace CyleTia
{
    public class LoginController : IDisposable
    {
        public LaunchView launchView;
        /// <summary>
        /// Web connection supplied by the caller; it performs authentication, reports results
        /// through onAuthentication, and supplies the forgot-password URL and the last error text.
        /// </summary>
        private cmWebConnectionInterface connection;

        public delegate void LoginControllerEvent(LoginController sender);

        public LoginController(cmWebConnectionInterface connection, bool ShowDebugSkip)
        {
            this.connection = connection;

            launchView = new SimpleLoginView();
            launchView.onLoginRequest += login;
            launchView.onAccountCreateRequest += launchBrowser;

		    // The skip request raises RequestClose without any authentication; ShowDebugSkip is
		    // set through a cast because launchView is declared as LaunchView.
		    launchView.debugSkipRequest += debugSkip;
            (launchView as SimpleLoginView).ShowDebugSkip = ShowDebugSkip;
        }

        /// <summary>
        /// Created on the first login request with a 0.1 interval and startAuth as its callback,
        /// then reused by every later attempt.
        /// </summary>
        private SimpleMainThreadTimer connectionLoginDelay;
        /// <summary>
        /// Credentials are kept here between login and the timer callback, since startAuth takes no
        /// arguments.
        /// </summary>
        private string _loginuser;
        private string _loginpassword;

        /// <summary>
        /// Raised when the login succeeds or is skipped. Listen to this event.
        /// </summary>
        public event LoginControllerEvent RequestClose;

        public LoginControllerEvent RequestOpen;

        public void Dispose()
        {
            if (launchView != null)
                launchView.Dispose();
        }

        private void login(LaunchView view, string user, string pass)
        {
            if (connectionLoginDelay == null)
                connectionLoginDelay = new SimpleMainThreadTimer(.1f, new Castle.Generics.Delegate(startAuth));             
                
            // Removing before adding keeps exactly one subscription from this controller, so
            // repeated login attempts do not run the handler several times for one result.
            connection.onAuthentication -= authenticationHandler;
            connection.onAuthentication += authenticationHandler;

            launchView.Message = "Attempting to Login...";
            // Only a non-success result below turns the fields back on, so they stay disabled
            // while an attempt is pending.
            launchView.EnableLoginFields = false;

            this._loginuser = user;
            this._loginpassword = pass;

            // Authentication starts from the timer callback rather than here, after the view has
            // already been given the in-progress message.
            connectionLoginDelay.start();
        }

        private void startAuth()
        {
            connection.startAuthenication(this._loginuser, this._loginpassword);
        }

        private void launchBrowser(LaunchView view)
        {
            // The account-create request opens the connection's forgot-password URL in the system
            // browser.
            Application.OpenURL(connection.ForgotPasswordURL);
        }

        private void authenticationHandler(cmWebConnectionInterface sender, cmWebConnectionState state)
        {
            // The result is not handled in the callback itself; it is queued for the window
            // manager's next frame update, so all view changes happen inside the UI update.
            launchView.TopWindow.WindowManager.OnNextFrameUpdate += () => 
            {
                authenticationHandler_MainThread(sender, state);
            };
        }

        private void authenticationHandler_MainThread(cmWebConnectionInterface sender, cmWebConnectionState state)
        {
            UnityEngine.Debug.Log("Returned login " + state.ToString());
            if (state == cmWebConnectionState.AuthSuccessfull)
            {
                // The stored name comes from the view's Username field, not from the _loginuser
                // saved at login.
                dtManager.getDTManager().getText("User.Name").RawValue = launchView.Username;
                launchView.Message = "Successful Login";
                if (RequestClose != null)
                    RequestClose(this);
            }
            else if (state == cmWebConnectionState.AuthFailed)
            {
                launchView.EnableLoginFields = true;
                // The server's text is shown as it is, unless it is that exact not-found message
                // or an empty one. Both of those get the platform-specific invalid-credentials
                // text: on iPhone and Android it has no link, and elsewhere it carries a markup
                // link to the forgot-password URL.
                switch (sender.AuthenticationMessage)
                {
                    case "Username and password combo not found":
                    case "":
                        if (Project.RuntimePlatform == RuntimePlatform.IPhonePlayer || Project.RuntimePlatform == RuntimePlatform.Android) {
                    		launchView.Message = "Invalid Username/Password Combination. Need help? Ask your teacher to reset your password.";
                    	} else {
                    		launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
                    	}
                        break;
                    default:
                        launchView.Message = sender.AuthenticationMessage;
                        break;
                }
                // Each non-success branch clears the password, so the next attempt needs it typed
                // again.
                launchView.clearPassword();
            }
            else if (state == cmWebConnectionState.ConnectionError)
            {
                launchView.EnableLoginFields = true;
                launchView.Message = "Connection Error: " + connection.LastError;
                launchView.clearPassword();
            }
            else
            {
                // Any other state is treated like a credentials failure, with the same
                // platform-dependent message.
                launchView.EnableLoginFields = true;
                if (Project.RuntimePlatform == RuntimePlatform.IPhonePlayer || Project.RuntimePlatform == RuntimePlatform.Android) {
                	launchView.Message = "Invalid Username/Password Combination. Need help? Ask your teacher to reset your password.";
                } else {
                	launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
                }
                launchView.clearPassword();
            }
            UnityEngine.Debug.Log("returned login DONE");
        }

        private bool _isOpen = false;

        /// <summary>
        /// Open this view.
        /// </summary>
        public void open()
        {
            _isOpen = true;
            launchView.TopWindow.Show = true;
        }

        /// <summary>
        /// Close this view.
        /// </summary>
        public void close()
        {
            _isOpen = false;
            launchView.TopWindow.Show = false;
        }

        private void debugSkip(LaunchView view)
        {
            if(RequestClose != null)
                RequestClose(this);
        }

        /// <summary>
        /// Gets if this controller is open.
        /// </summary>
        /// <returns></returns>
        public bool isOpen()
        {
            return _isOpen;
        }
    }
}
