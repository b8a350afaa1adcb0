/*
 * Builds the login screen and turns user actions into LaunchView events. It picks a mobile layout
 * on Android and iOS players and the default layout elsewhere. The login button and the Return key
 * raise onLoginRequest with the trimmed username and password, while the register and debug-skip
 * buttons raise their own events. Tab and Shift+Tab move focus among the username field, the
 * password field and the login button. EnableLoginFields ties the login button's Blocked state to
 * making both text fields read-only.
 */
using System;
using Castle;
using Castle.Generics;
using UnityEngine;
using Defines = Castle.Defines;

namespace CyleTia
{
	public class SimpleLoginView : IDisposable,LaunchView
	{
		public event LaunchViewLoginEvent onLoginRequest;

		public event LaunchViewEvent onAccountCreateRequest;
		public event LaunchViewEvent debugSkipRequest;

		protected cuiWindow loginWindow;
		protected cuiWindow sableAccount;

		protected cuiTextControlDynamic username;
		protected cuiTextControlDynamic password;

		protected cuiButton loginButton;
		protected cuiButton registerButton;

		protected cuiTextControl message;

		protected cuiTextControl applicationName;
		protected cuiTextControl appDescription;

		protected cuiButton debugSkip;


		public SimpleLoginView()
		{
			dtManager.loadSourceFromResource("Data/LoginFont.xml");

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				reader.loadFromResource("BookEditor/Resources/Layouts/LoginView/Mobile/SimpleLoginView.xml");
			}
			else
			{
				reader.loadFromResource("BookEditor/Resources/Layouts/LoginView/Default/SimpleLoginView.xml");
			}

			loginWindow = reader.getTopWindow();
			loginWindow.OnKeyEvent += onKeyStroke;

			loginButton = (cuiButton)loginWindow.getWindowByName("SubmitButton");
			loginButton.onClickDelegate += login;

			// Each input is the first dynamic text control found under the window named User or
			// Pass.
			username = loginWindow.getWindowByName("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0];
			password = loginWindow.getWindowByName("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0];

			message = loginWindow.getWindowByName("LocalAccountMessage") as cuiTextControl;
			message.Value = string.Empty;
			message.Show = true;

			appDescription = loginWindow.getWindowByName("AppDescription") as cuiTextControl;
			appDescription.Value = string.Empty;
			appDescription.Show = true;

			applicationName = loginWindow.getWindowByName("ApplicationName") as cuiTextControl;
			applicationName.Value = "Brightfield Login";
			applicationName.Show = true;

			registerButton = (cuiButton)loginWindow.getWindowByName("RegisterButton");
			registerButton.onClickDelegate += requestSABLEAcccount;


            // Runs before debugSkip is looked up and touches only the login button and the two
            // text fields.
            EnableLoginFields = true;

			debugSkip = (cuiButton)loginWindow.getWindowByName("Debug Skip");
			debugSkip.onClickDelegate += DebugClose;
			debugSkip.Show = true;
		}

		/// <summary>
		/// Lets callers hide the debug skip button, which the constructor shows.
		/// </summary>
		public bool ShowDebugSkip
		{
			get { return debugSkip.Show; }
			set { debugSkip.Show = value; }
		}

		protected void DebugClose(cuiButton sender)
		{
			if (debugSkipRequest != null) { debugSkipRequest(this); }
		}
		
		public virtual void Dispose()
		{
			loginWindow.destroy();
		}

		protected void login(cuiButton sender)
		{
			// Both values are trimmed. Username is already trimmed by its getter, but Password is
			// trimmed only here, so the Password property still returns any surrounding spaces.
			if (onLoginRequest != null) { onLoginRequest(this, Username.Trim(), Password.Trim()); }
		}

		protected void onKeyStroke(cuiKeyEvent ev)
		{
			if (TopWindow.Show)
			{
                // Tab without Shift moves forward: username to password, password to the login
                // button (drawn pressed), and anything else to username.
                if (ev.isKey(Defines.Keycode.Tab, cuiKeyEvent.KeyState.Up) && !ev.keyDown(Defines.Keycode.LeftShift) && !ev.keyDown(Defines.Keycode.RightShift))
				{
					if (username.Focused)
					{
						cuiWindowManager_Unity.get().setWindowFocus(password);
					}
					else if (password.Focused)
					{
						cuiWindowManager_Unity.get().setWindowFocus(loginButton); 
						loginButton.State = cuiButton.ButtonState.Down;
					}
					else
					{
						cuiWindowManager_Unity.get().setWindowFocus(username);
					}					
				}
                else if (ev.isKey(Defines.Keycode.Tab, cuiKeyEvent.KeyState.Up) && (ev.keyDown(Defines.Keycode.LeftShift) || ev.keyDown(Defines.Keycode.RightShift)))
				{
					if (loginButton.Focused)
					{
						cuiWindowManager_Unity.get().setWindowFocus(loginButton);
						loginButton.State = cuiButton.ButtonState.Down;
					}
					else if (password.Focused)
					{
						cuiWindowManager_Unity.get().setWindowFocus(username);
					}
					else
					{
						cuiWindowManager_Unity.get().setWindowFocus(password);
					}
				}
				else if (ev.isKey(Defines.Keycode.Return,cuiKeyEvent.KeyState.Up)) 
				{
					// Submits with a null sender, which login never reads.
					login(null);
				}
			}
		}

		protected void requestSABLEAcccount(cuiButton sender)
		{
			if (onAccountCreateRequest != null) { onAccountCreateRequest(this); }
		}

		public string Username
        {
            get {return username.Value.Trim(); }
        }

		public string Password
        {
            get { return password.Value; }
        }

		public string Message
		{
			get { return message.Value; }
			// The getter reads Value, while the setter writes Text.RawValue.
			set { message.Text.RawValue = value; }
		}

		public string ApplicationName
		{
			get { return applicationName.Value; }
			set { applicationName.Text.RawValue = value; }
		}

		public string AppDescription
		{
			get { return appDescription.Value; }
			set { appDescription.Text.RawValue = value; }
		}

        public bool EnableLoginFields
        {
            // Reports false only for the Blocked state. Normal, Down and any other state count as
            // enabled.
            get { return loginButton.State == cuiButton.ButtonState.Blocked ? false : true; }
            set
            {
                if (value)
                {
                    this.loginButton.State = cuiButton.ButtonState.Normal;
                    this.username.ReadOnly = false;
                    this.password.ReadOnly = false;
                }
                else
                {
                    this.loginButton.State = cuiButton.ButtonState.Blocked;
                    this.username.ReadOnly = true;
                    this.password.ReadOnly = true;
                }
            }
        
        }

		public void clearPassword()
		{
			// Clears only the password text and leaves the username as typed.
			password.Text.RawValue = string.Empty;
		}

		public void clearFields()
		{
			username.Text.RawValue = string.Empty;
			password.Text.RawValue = string.Empty;
		}

		public cuiWindow TopWindow { get { return loginWindow; } }
	}
}
