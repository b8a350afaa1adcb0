/*
 * Startup component for the login scene. On Start it builds the login GUI from the window manager
 * and connection set in the Inspector. When authentication succeeds it loads the next scene in
 * build order.
 */
using UnityEngine;

public class SableAuthStartup : MonoBehaviour {

	public cuiWindowManager_Unity windowMgr;
	public CastleSetup setup;
	
	protected AuthenticateUser_GUI loginGUI;
	
	void Start ()
	{
		loginGUI = new AuthenticateUser_GUI(windowMgr, setup.castleConnection);
        // The handler is attached before start(), so a result raised while the GUI starts is not
        // missed.
        loginGUI.OnAuthentication += new AuthenticateUser_GUI.AuthenticateDelegate(onAuth);
        loginGUI.start();
	}
	
	private void onAuth(bool success) {
		if(success) {
            // Loads the scene whose build index is one past the current scene. On failure nothing
            // happens and the login GUI stays up.
            Application.LoadLevel(Application.loadedLevel + 1);
		}
	}
}
