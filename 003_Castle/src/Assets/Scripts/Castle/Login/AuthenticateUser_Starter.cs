/*
 * Starts an authentication GUI when the scene begins, using the assigned window manager and
 * castleSetup's connection, and closes it after a successful login.
 */
using UnityEngine;
using Castle;

public class AuthenticateUser_Starter : MonoBehaviour {

	protected interface CastleSetupTemp
	{
		Castle.cmWebConnectionInterface castleConnection{get;}	
	}
	public cuiWindowManager_Unity manager;
	public MonoBehaviour castleSetup;
	protected AuthenticateUser_GUI authGUI = null;
	// Use this for initialization
	
	void Start () 
	{
		// castleSetup must hold a CastleSetup, or this cast throws.
		authGUI = new AuthenticateUser_GUI(manager,((CastleSetup)castleSetup).castleConnection);
		authGUI.OnAuthentication += onAuth;
		
		
		authGUI.start();
	}
	
	void onAuth(bool success)
	{
		// A failed attempt leaves the GUI open.
		if(success)
		{
			authGUI.end();	
		}
	}
}
