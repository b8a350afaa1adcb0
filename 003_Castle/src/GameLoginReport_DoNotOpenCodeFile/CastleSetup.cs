/*
 * Configures event logging, the web connection and the screen at startup. Start publishes the
 * instance through get, sets the event priority threshold, loads or builds a connection
 * configuration when CastleUserAuthentication is on, enforces a minimum screen width, and then
 * runs every registerFactoryMethod it finds by reflection. startLocalWriter can be called later to
 * attach file writers to the shared event manager.
 */
using UnityEngine;
using Castle;
using System.IO;
using System;
using System.Xml.Serialization;

public class CastleSetup : MonoBehaviour {
	
	public Castle.cmConfiguration.ServerType connectAPI = Castle.cmConfiguration.ServerType.WEB_SABLE;

	public cmEvent.EventPriority EventPriorityThreshold = cmEvent.EventPriority.NOTICE;

	public cmManager eventManager = cmManager.get();
	public cmWebConnectionInterface castleConnection = null;
	public string applicationName = "stub";
	public string applicationKey = "stub";
	public string appVersion = "0.0";

	public bool DelayLocalWriter = false;
	public string[] inAppPurchaseIDs = null;
	
	/// <summary>
	/// If the authentication check is disabled, web connection will not be possible.
	/// </summary>
	public bool CastleUserAuthentication = true;

	/// <summary>
	/// List the URLs and parameter structure for the game.  Consult the API if these URLs change.
	/// </summary>
    public string stagingBaseURL = "https://www.staging.vendor-learning.example/";
	public string productionBaseURL = "https://www.vendor-learning.example/";
    public string research_url = "https://dev.research-sims.example/castle";
    public string sable_authURL = "/api/v1/tokens";
    public string sable_assignmentURL = "/api/v1/assignments";
	public string sable_forgotPasswordURL = "/users/sign_in";
	public string sable_metricURL = "/api/v1/metrics";
	public string sable_DataSaveURL = "/api/v1/metrics";
	
	public ServerSite site = ServerSite.PRODUCTION;
	public enum ServerSite
	{
		STAGING,
		PRODUCTION
	};
	

	public bool LocalWriter_PackageDirectory = true;
	public bool LocalWriter_UserDirectory = false;
	
	public int MinimumHorizontalResolution = 1024;
	
	/// <summary>
	/// This is set only in Start, so get returns null until that has run.
	/// </summary>
	public static CastleSetup inst = null;
	
	public static CastleSetup get() {
		return inst;
	}

	void Start () {
		
		inst = this;
		cmManager.SetPriorityThreshold(EventPriorityThreshold);

		SessionLogManager.get();
		
        if(CastleUserAuthentication) {
			//check to see if we created a newly customized configuration setup - if so load it
            cmConfiguration cmconfig = null;
            // A configuration that already exists for applicationName is used as found, and the
            // URL fields below are then ignored; a new one is built only when the lookup fails.
            if(!cmFactory.tryFindConfiguration(applicationName,out cmconfig))
			{
				string url = string.Empty;
				
				if(site == ServerSite.PRODUCTION)
                    url = productionBaseURL;
				else
                    url = stagingBaseURL;

                cmconfig = new cmConfiguration();

                cmconfig.Server               = connectAPI;
                cmconfig.AuthenticationURL    = url + sable_authURL;
                cmconfig.AssignmentURL        = url + sable_assignmentURL;
                cmconfig.MetricURL			  = url + sable_metricURL;
				cmconfig.ForgotPasswordURL	  = url + sable_forgotPasswordURL;
                cmconfig.AuthenticationURL    = url + sable_authURL;
				cmconfig.DataSaveURL		  = url + sable_DataSaveURL;

				try
				{
					// A copy is written next to the app data location with ".bck" appended. Any
					// exception is logged rather than rethrown, so the connection is still made
					// below.
					cmConfiguration.Write(cmFactory.getAppDataLocation()+ ".bck",cmconfig);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}

            // cmconfig here is either the configuration that was found or the one just built.
            castleConnection = cmFactory.make(applicationName, applicationKey, cmconfig, appVersion);
		}
		
		// The aspect ratio is kept while the width is raised. For example, an 800x600 screen has a
		// ratio of 1.333, so with a minimum of 1024 it becomes 1024x768.
		if(Screen.width < MinimumHorizontalResolution) {
			float aspectRatio = (float)Screen.width / (float)Screen.height;
			Screen.SetResolution(MinimumHorizontalResolution, (int)(MinimumHorizontalResolution / aspectRatio), Screen.fullScreen);
		}

		detectCustomUIClasses();
	}
	
	public string getVersion() {
		return appVersion;
	}

	public void startLocalWriter(string filePrefix) {
		Debug.Log("startLocalWriter: " + filePrefix);
		if(LocalWriter_PackageDirectory) {
			// With filePrefix "run" and applicationName "stub", the writer prefix is "run_stub".
			cmWriter_Local localWriter = new cmWriter_Local(filePrefix + "_" + applicationName);				
			eventManager.addWriter(localWriter);
		}
		
		// When both flags are set, two writers are added and each event goes to both locations.
		if(LocalWriter_UserDirectory) {
			// This writer targets a folder on the desktop named applicationName plus "Reports",
			// using the same prefix as the package-directory writer.
			cmWriter_Local localWriter2 = new cmWriter_Local(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), applicationName + "Reports"),
				filePrefix + "_" + applicationName);
			
			eventManager.addWriter(localWriter2);
		}
	}

	public void detectCustomUIClasses() {
		System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
		if(assembly != null) {
			foreach(System.Reflection.Module module in assembly.GetModules()) {
				foreach(System.Type type in module.GetTypes()) {
					// Any type in the executing assembly that has a public method with this name
					// is matched. That method is then invoked statically, with no target and no
					// arguments.
					if(type.GetMethod("registerFactoryMethod") != null) {
						type.InvokeMember("registerFactoryMethod", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.InvokeMethod, null, null, null);
					}
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
	 
	}

}
