/*
 * Builds and runs a modal login screen on the cui window system. It has login and password fields,
 * Login, Guest, Forgot-Password and Quit buttons, and a message overlay with an Ok button. The
 * constructor builds the whole layout once. start() then makes this screen the manager's top
 * window, hiding and reparenting whatever was on top, and end() puts that window back. The Login
 * button, Enter and the Guest button all go through attemptLogin. It starts the connection's
 * authentication and hooks updateLogin to the top window's update event. updateLogin polls the
 * connection until the state leaves ATTEMPT_AUTH, then reports through OnAuthentication and
 * unhooks itself.
 */
using UnityEngine;

using Castle;
using static Castle.Defines;
using Castle.Units;
using Castle.Generics;

public class AuthenticateUser_GUI
{
	/// <summary>
	/// INPUT holds until the first attempt, attemptLogin sets IN_PROGRESS, and updateLogin moves it
	/// to SUCCESS or FAILED when the connection settles.
	/// </summary>
	public enum AuthenticationStatus { INPUT, IN_PROGRESS, SUCCESS, FAILED };
	
	/// <summary>
	/// connection may be null; every use of it below is guarded, so the screen still builds and
	/// shows without one.
	/// </summary>
	public AuthenticateUser_GUI(cuiWindowManager manager, cmWebConnectionInterface connection)
	{
		this.mgr = manager;
		// setupLayout reads mgr (viewport size, key events), so mgr has to be assigned before this
		// call.
		setupLayout();
		this.connection = connection;
	}
	
	public delegate void AuthenticateDelegate(bool success);
	/// <summary>
	/// Raised once per attempt, when the connection's state first leaves ATTEMPT_AUTH, with
	/// connection.AuthenticationSuccess as the argument.
	/// </summary>
	public event AuthenticateDelegate OnAuthentication;
	
	public void start()
	{
		Debug.Log("Auth.start without message");
		start(string.Empty);	
	}
	/// <summary>
	/// Any message other than the empty string opens the overlay and locks both fields read-only
	/// until Ok calls dismissMessage.
	/// </summary>
	public void start(string message)
	{
		prevTopWindow = mgr.getTopWindow();
		mgr.setTopWindow(topWindow);
		
		if (prevTopWindow != null)
		{
			// The old top window is hidden under this screen and remembered, so end() can reattach
			// and show it again.
			prevTopWindow.Parent = topWindow;
			prevTopWindow.Show = false;
		}
		
		topWindow.Show = true;
		mgr.setWindowFocus(loginField);
		
		if (message != string.Empty)
		{
			messageLabel.Value = message;
			messageGroup.Show = true;
			
			loginField.ReadOnly = true;
			passwordField.ReadOnly = true;
		}
	}
	/// <summary>
	/// Undoes start(); call it only after start(), because prevTopWindow is only set there.
	/// </summary>
	public void end()
	{
		if (prevTopWindow != null)
		{
			prevTopWindow.Parent = null;
			prevTopWindow.Show = true;
		}	
		// This runs even when prevTopWindow is null, which leaves the manager with no top window.
		mgr.setTopWindow(prevTopWindow);
		topWindow.Show = false;
	}
	public string LoginName 
	{
		get { return loginField.Value; }
	}
	
	/// <summary>
	/// Kept apart from the button so the setter can store the value even when quitButton is null;
	/// setupLayout applies it when the button is created.
	/// </summary>
	bool showQuit = true;
	public bool ShowQuit 
	{	
		get { return showQuit; }
		set 
		{
			showQuit = value;
			if (quitButton != null)
			{
				quitButton.Show = showQuit;
			}
		}
	}
	
	//////////////////////////////////////////////////////////
	// Private Implementation
	// Callbacks
	protected void onLogin(cuiButton sender)
	{
		attemptLogin(loginField.Value,passwordField.Value);
	}	
	protected void onQuit(cuiButton sender)
	{
		Application.Quit();
	}
			
	protected void onGuestLogin(cuiButton sender)
	{
		// The fields are filled so the user sees which credentials are being sent.
		loginField.Value = "guest";
		passwordField.Value = "guest";
		
		attemptLogin("guest","guest");
	}
	
	protected void onForgotPassword(cuiButton sender)
	{		
		// Without a connection there is no URL to open, so the click does nothing.
		if(connection != null) Application.OpenURL(connection.ForgotPasswordURL);		
	}
	
	// Key Callback
	protected void onKeyStroke(cuiKeyEvent ev)
	{
		// The handler is registered on the manager for every key event, so it only acts while this
		// screen is visible.
		if (topWindow.Show)
		{
			// Tab moves focus forward: login field to password field to Login button, then back to
			// the login field. Shift+Tab walks the same loop in reverse.
			if (ev.isKey(Keycode.TAB,cuiKeyEvent.KeyState.PRESS) &&
				ev.keyDown(Keycode.SHIFT_LEFT) == false &&
				ev.keyDown(Keycode.SHIFT_RIGHT) == false)
			{	
				if (loginField.Focused)
				{
					cuiWindowManager_Unity.get().setWindowFocus(passwordField);
				}
				else if (passwordField.Focused)
				{
					cuiWindowManager_Unity.get().setWindowFocus(loginButton);
					// Putting the button in Hover makes the focused button show its highlighted
					// texture.
					loginButton.State = cuiButton.ButtonState.Hover;
				}
				else 
				{
					cuiWindowManager_Unity.get().setWindowFocus(loginField);
				}
			}
			else if (ev.isKey(Keycode.TAB, cuiKeyEvent.KeyState.PRESS) && 
					(ev.keyDown(Keycode.SHIFT_LEFT) == true || ev.keyDown(Keycode.SHIFT_RIGHT) == true))
			{
				if (loginField.Focused)
				{
					cuiWindowManager_Unity.get().setWindowFocus(loginButton);
					loginButton.State = cuiButton.ButtonState.Hover;
				}
				else if (passwordField.Focused)
				{
					cuiWindowManager_Unity.get().setWindowFocus(loginField);
				}
				else 
				{
					cuiWindowManager_Unity.get().setWindowFocus(passwordField);
				}
			}
			else if (ev.isKey(Keycode.ENTER, cuiKeyEvent.KeyState.PRESS))
			{
				// Enter works from any focused control; attemptLogin drops it while an attempt is
				// already running.
				attemptLogin(loginField.Value,passwordField.Value);
			}	
		}
	}
	
	/// <summary>
	/// Bound to the overlay's Ok button; it reverses what start(message) did to the fields.
	/// </summary>
	protected void dismissMessage(cuiButton sender)
	{
		messageGroup.Show = false;
		
		loginField.ReadOnly = false;
		passwordField.ReadOnly = false;
	}
	/// <summary>
	/// attemptingAuth blocks new attempts until updateLogin reaches a final state. Both values are
	/// trimmed before they go to the connection.
	/// </summary>
	protected void attemptLogin(string user, string password)
	{
		// Authenticate with parameters
		if (attemptingAuth == false)
		{
			attemptingAuth = true;
			
			if(connection != null)connection.startAuthenication(user.Trim(),password.Trim());	
			// Hooking updateLogin first and then calling it directly shows the first "Connecting"
			// text at once, without waiting for the next update.
			topWindow.OnUpdateEvent += updateLogin;
			
			status = AuthenticationStatus.IN_PROGRESS;
			updateLogin();
		}
	}
	/// <summary>
	/// Dots added to "Connecting" while waiting; it keeps its value between attempts.
	/// </summary>
	string ticker = string.Empty;
	protected void updateLogin()
	{
		if(connection == null)
		{
			
			return;
		}
		if (connection.AuthenticationStatus == cmWebConnectionState.ATTEMPT_AUTH)
		{	
			
			errorWindow.Value = "Connecting" + ticker;
			
			// Elapsed time accumulates, and each time it passes 0.75 one dot is added. On the
			// fifth dot the ticker becomes "....." and is cleared, so the label cycles
			// "Connecting" through "Connecting....".
			updateTimer += mgr.getElapsedTime();
			
			if(updateTimer > .75)
			{
				updateTimer = 0;
				ticker += ".";
				
				if (ticker == ".....")
				{
					ticker = string.Empty;
				}
			}
		}
		else
		{
			// Every state other than ATTEMPT_AUTH ends the attempt. A state not tested below
			// leaves the label and status unchanged but still fires the event and unhooks.
			if (connection.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS)
			{
				errorWindow.Value = "Connected!";
				status = AuthenticationStatus.SUCCESS;
			}
			else if (connection.AuthenticationStatus == cmWebConnectionState.AUTH_FAILED)
			{
				status = AuthenticationStatus.FAILED;
				errorWindow.Value = "Error: Your login name and password do not match.";
			}
			else if (connection.AuthenticationStatus == cmWebConnectionState.CANNOT_FIND_SERVER)
			{
				status = AuthenticationStatus.FAILED;
				// The connection's error text is searched for "ProxyNameResolution" so the user is
				// sent to the proxy settings, with the configured proxy shown.
				if (connection.LastError.Contains("ProxyNameResolution"))
				{
					errorWindow.Value = "Error: Could not connect to server [" + connection.URLServer + "] \n Check Proxy Configuration " + connection.ProxyServer;
				}
				else
				{
					errorWindow.Value = "Error: Could not connect to server [" + connection.URLServer + "] \n Check Internet Connection.";
				}
			}
			// The argument comes from the connection, not from the local status field.
			if (OnAuthentication != null) OnAuthentication(connection.AuthenticationSuccess);
			
			// Unhooking and clearing the flag together let the next Login or Enter start a fresh
			// attempt.
			topWindow.OnUpdateEvent -= updateLogin;
			attemptingAuth = false;
		}
	}
	
	public cuiWindow TopWindow { get { return topWindow;}}	
	
	public bool isOpen()
	{
		// Both conditions are needed: the window must be attached to a manager and also visible.
		return (this.topWindow.WindowManager != null && this.topWindow.Show);
	}
	
	public AuthenticationStatus getStatus()
	{
		return status;
	}
	public bool ShowGuestButton
	{
		get {return guestButton.Show;}
		// The Guest and Forgot-Password buttons are placed at the same spot, so this setter always
		// shows exactly one of them.
		set {guestButton.Show = value; forgotPWButton.Show = value == false;}
	}
	///////////////////////////////////////////////////////////////////////////
	// Setup 
	private void setupLayout()
	{	
		
		// Setup the Fonts we are going to use
		dtManager.loadSourceFromResource("CastleResources/Data/castleFonts_df");
		
		// Fonts are looked up by name, so the font data resource has to be loaded before these
		// calls.
		dtFontInterface boldFont = dtManager.getDTManager().getFont("Castle.Login.Bold");
		dtFontInterface font = dtManager.getDTManager().getFont("Castle.Login");
		dtFontInterface buttonFont = dtManager.getDTManager().getFont("Castle.Login.Button");
		
		
	
		// Setup the Top window
		topWindow = cuiWindow.makeWindow(null,"Authentication.TopWindow"); 
		// The top window covers the full viewport; every other widget is sized relative to it or
		// its children.
		topWindow.Size = mgr.getViewport().Resolution;
		
		// Group container
		cuiWindow logingGroup = cuiWindow.makeWindow(topWindow,"Authentication.LoginGroup"); 
		// The login group takes 60% by 50% of the screen, and its border is 110% of the group,
		// centered, so it frames the group on all sides.
		logingGroup.sizeRelativeToParent(0.6f,0.5f);
		cuiSizer.centerOnParent(logingGroup);
		logingGroup.Background = cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty); // black screen
		logingGroup.Background.sizeRelativeToParent(1,1);
		cuiTexturedWindow logingGroupBorder = cuiTexturedWindow.makeTexturedWindow(logingGroup,"CastleResources/Textures/simpleBorder",string.Empty); // border
		logingGroupBorder.sizeRelativeToParent(1.1f,1.1f);
		cuiSizer.centerOnParent(logingGroupBorder);
		
		// Error Window     
		errorWindow = cuiLabel.makeLabel(logingGroup, string.Empty,"Authentication.ErrorLabel");
		// The error label fills the top 30% of the group. The rows below it start at one third and
		// two thirds of the group height; with a 300-pixel group they sit at y=100 and y=200.
		errorWindow.sizeRelativeToParent(1,0.3f);
		errorWindow.Font = boldFont;
		
		
		cuiWindow usernameGroup = cuiWindow.makeWindow(logingGroup); 
		usernameGroup.sizeRelativeToParent(1,0.3f);
		usernameGroup.Pos = new Vector2i(0,(((float)1) * logingGroup.Size.y/(float)3));
		cuiLabel usernameLabel = cuiLabel.makeLabel(usernameGroup, "Login Email:", string.Empty); 
		usernameLabel.Pos = new Vector2i(0,0);
		usernameLabel.sizeRelativeToParent(0.35f,1);
		usernameLabel.Font = boldFont;
		
		loginField = cuiTextField.makeTextField(usernameGroup, string.Empty, "Authentication.Username");
		// The field starts at 40% of the row width and is 60% wide, so it ends at the row's right
		// edge with a gap after the 35%-wide label.
		loginField.Pos = new Vector2i(0.4f*usernameGroup.Size.x,0);
		loginField.sizeRelativeToParent(0.6f,.3f);
		loginField.Font = font;
		loginField.Background = cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty); // black screen
		loginField.Background.sizeRelativeToParent(1,1);
		
		cuiWindow passwordGroup = cuiWindow.makeWindow(logingGroup); 
		passwordGroup.sizeRelativeToParent(1,0.3f);
		passwordGroup.Pos = new Vector2i(0,(((float)2) * logingGroup.Size.y/(float)3));
		cuiLabel passwordLabel = cuiLabel.makeLabel(passwordGroup, "Password:", string.Empty); 
		passwordLabel.Pos = new Vector2i(0,0);
		passwordLabel.sizeRelativeToParent(0.35f,1);
		passwordLabel.Font = boldFont;
		
		passwordField = cuiTextField.makeTextField(passwordGroup, string.Empty, "Authentication.Password");
		passwordField.Pos = new Vector2i(0.4f*passwordGroup.Size.x,0);
		passwordField.sizeRelativeToParent(0.6f,.3f);
		// Password mode is set only on this field; the login field shows its text.
		passwordField.Mode = cuiTextField.TextFieldMode.Password;
		passwordField.Font = font;
		passwordField.Background = cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty); // black screen
		passwordField.Background.sizeRelativeToParent(1,1);
		

		loginButton = cuiButton.makeButton(topWindow, "Login","Authenication.Login");
		loginButton.sizeRelativeToParent(0.5f,0.08f);
		// The button sits just below the login group. With the group at y=150 and 300 high, it is
		// placed at (150+300)*1.05 = 472.
		cuiSizer.centerHorizontalOnParent(loginButton,(int)((logingGroup.Pos.y+logingGroup.Size.y) * 1.05f) );	
		loginButton.onClickDelegate += this.onLogin;
		loginButton.Font = buttonFont;
		loginButton.setTexture(cuiButton.ButtonState.Normal,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty));
		loginButton.setTexture(cuiButton.ButtonState.Hover,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground_Yellow",string.Empty));
		loginButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		loginButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		
		forgotPWButton = cuiButton.makeButton(topWindow, "Forget your Password?","Authenication.ForgotPassword");
		forgotPWButton.sizeRelativeToParent(0.5f,0.08f);
		// Uses the same y formula as the Guest button, so the two overlap and ShowGuestButton
		// picks which is shown.
		cuiSizer.centerHorizontalOnParent(forgotPWButton,(int)((loginButton.Pos.y+loginButton.Size.y) * 1.02f) );	
		forgotPWButton.onClickDelegate += this.onForgotPassword;
		forgotPWButton.Font = buttonFont;
		forgotPWButton.setTexture(cuiButton.ButtonState.Normal,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty));
		forgotPWButton.setTexture(cuiButton.ButtonState.Hover,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground_Yellow",string.Empty));
		forgotPWButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		forgotPWButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		
		// Guest Login button
		this.guestButton = cuiButton.makeButton(topWindow, "Login as Guest","Authenication.GuestLogin");
		this.guestButton.sizeRelativeToParent(0.5f,0.08f);
		cuiSizer.centerHorizontalOnParent(this.guestButton,(int)((loginButton.Pos.y+loginButton.Size.y) * 1.02f) );	
		this.guestButton.onClickDelegate += this.onGuestLogin;
		this.guestButton.Font = buttonFont;
		this.guestButton.setTexture(cuiButton.ButtonState.Normal,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty));
		this.guestButton.setTexture(cuiButton.ButtonState.Hover,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground_Yellow",string.Empty));
		this.guestButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		this.guestButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		// By default the Forgot-Password button shows in this shared slot and the Guest button is
		// hidden.
		this.guestButton.Show = false;
		
		// Message Group
		this.messageGroup = cuiWindow.makeWindow(topWindow,"Authentication.MessageGroup"); 
		// The message group spans the whole top window, so when shown it covers the login controls
		// until Ok is pressed.
		this.messageGroup.sizeRelativeToParent(1,1);
		this.messageGroup.Background = cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty); // black screen
		this.messageGroup.Background.sizeRelativeToParent(1,1);
		cuiTexturedWindow messageGroupBorder = cuiTexturedWindow.makeTexturedWindow(messageGroup,"CastleResources/Textures/simpleBorder",string.Empty); // border
		messageGroupBorder.sizeRelativeToParent(0.6f,0.65f);
		cuiSizer.centerHorizontalOnParent(messageGroupBorder,0.15f);
		
		this.messageLabel = cuiLabel.makeLabel(messageGroupBorder, string.Empty,string.Empty);
		this.messageLabel.RelativePos = new Vector2f(0.05f,0);
		this.messageLabel.sizeRelativeToParent(.9f,.80f);
		this.messageLabel.Font = buttonFont;
		
		// Ok button
		cuiButton okButton = cuiButton.makeButton(messageGroupBorder,"Ok",string.Empty);
		okButton.sizeRelativeToParent(0.3f,0.15f);
		cuiSizer.centerHorizontalOnParent(okButton,.82f);
		okButton.Font = buttonFont;
		okButton.setTexture(cuiButton.ButtonState.Normal,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty));
		okButton.setTexture(cuiButton.ButtonState.Hover,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground_Yellow",string.Empty));
		okButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		okButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		okButton.onClickDelegate += this.dismissMessage;
		
		// Stays hidden until start() gets a non-empty message.
		this.messageGroup.Show = false;
		
		// Quit button
		this.quitButton = cuiButton.makeButton(topWindow, "Quit","Authenication.Quit");
		this.quitButton.sizeRelativeToParent(0.25f,0.08f);
		this.quitButton.onClickDelegate += this.onQuit;
		this.quitButton.Font = buttonFont;
		this.quitButton.setTexture(cuiButton.ButtonState.Normal,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground",string.Empty));
		this.quitButton.setTexture(cuiButton.ButtonState.Hover,cuiTexturedWindow.makeTexturedWindow(null,"CastleResources/Textures/shadeBackground_Yellow",string.Empty));
		this.quitButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		this.quitButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		// At construction this applies the default of showQuit; later changes go through the
		// ShowQuit setter.
		this.quitButton.Show = showQuit;
		
		// Keyboard input
		mgr.OnKeyEvent += onKeyStroke;
	}
	
	// Window Manager
	private cuiWindowManager mgr;
	/// <summary>
	/// Set by start() and given back to the manager by end().
	/// </summary>
	private cuiWindow prevTopWindow;
	
	
	/// <summary>
	/// True from attemptLogin until updateLogin sees a final connection state.
	/// </summary>
	private bool attemptingAuth = false;
		
	// Status variables
	private cmWebConnectionInterface connection;
	/// <summary>
	/// Time gathered toward the next ticker dot, reset to zero each time it passes 0.75.
	/// </summary>
	private float updateTimer = 0;
	// UI Vars
	private cuiWindow topWindow;
	
	private cuiWindow messageGroup;
	
	private cuiLabel messageLabel;
	
	private cuiLabel errorWindow;
	
	private cuiTextField loginField;
	private cuiTextField passwordField;
	
	private cuiButton loginButton;
	private cuiButton guestButton;
	private cuiButton forgotPWButton;
	private cuiButton quitButton;
	
	/// <summary>
	/// Returned by getStatus; only attemptLogin and updateLogin change it.
	/// </summary>
	private AuthenticationStatus status = AuthenticationStatus.INPUT;
}
