/*
 * Unity test harness that sizes the window manager's viewport to the screen, builds a case study
 * view and loads the case from the current project's case module. After a frame countdown in
 * Update it opens the chosen section and page, and OnGUI buttons save the case to a Temp folder
 * beside the data path as case.xml or reload it from there.
 */
using UnityEngine;
using System.Collections.Generic;
using CyleTia.Case;
using Castle.Units;
using CyleTia;

using Castle.Utilities;

using System.IO;
using Castle.Widgets.DynamicFonts;
using System.Xml.Serialization;

using CyleTia.Guide;

public class CasePageTester : MonoBehaviour {	
	public int Section;
	public int Page;
	public cuiWindowManager_Unity mgr;
	SimpleCaseStudyView view;
	Case _case;
	int counter = 15;	// depending on startup time. This fixed the case where the background of the case is missing.
	
	void Start () {		
		mgr.Viewport.Resolution 		= new Vector2i((int) Screen.width, (int) Screen.height);
		mgr.Viewport.ScreenSize 		= new Vector2i((int) Screen.width, (int) Screen.height);
		mgr.Viewport.ViewportRegion 	= new Regioni(0, 0, (int) Screen.width, (int) Screen.height);
		mgr.Viewport.CastleSpaceCenter 	= new Vector2i((int) (mgr.Viewport.ViewportRegion.Size.x * 0.5f), (int) (mgr.Viewport.ViewportRegion.Size.y * 0.5f));
		
		view = new SimpleCaseStudyView();
		mgr.setTopWindow(view.TopWindow);
		
		// With several case modules the last one deserialized is kept; with none, _case stays
		// null.
		foreach (Module m in EditorProjectController.CurrentProject.Module) 
			if (m.Type == Module.ModuleType.CaseModule) {
				_case = m.deserializeModel() as Case;
				if (_case == null) Debug.Log("no case found!");
		}			
	}
	
	void Update() {
		// Starting from 15, openPage runs on the sixteenth Update call, when counter reaches 0;
		// counter then settles at -2 and nothing more happens.
		if (counter== 10) {
			counter--;
		} else if (counter == 0) {			
			openPage();
			counter--;
		} else if (counter >= -1) {
			counter--;
		}		
	}
	
	void OnGUI() {
		if (GUI.Button(new Rect(200,0,100,25), "Save Case")) {			
			SerializeCase();
			Debug.Log("Save Case Temp");			
		} else if (GUI.Button(new Rect(300, 0, 100, 25), "Load Case")) {
			Debug.Log("Load Case Temp");
			
			// clear
			view.CurrentPage = null;
			view.CurrentCase = null;
			_case.Dispose();
			_case = null;
			
			string path = UnityPaths.Join(new string[] { 
				Application.dataPath,
				"..",
				"Temp"				
			});
			_case = cauSerializer.deserializeFromFile<Case>(path + "/case.xml");
			_case.init();
			openPage();
		}
	}
	
	void openPage() {
		view.CurrentCase = _case;
		// If Section or Page is out of range, the view gets the case but no page.
		if (_case.iSections.Count > Section && _case.iSections[Section].iPages.Count > Page) {
			try {
				view.CurrentPage = _case.iSections[Section].iPages[Page];
				// Only unfinished pages start their blocks, and each block's ShowNext is routed to
				// the logging handler.
				if (!view.CurrentPage.isCompleted) 
					for (int i = 0; i < view.CurrentPage.Block.Count; i++) {
						view.CurrentPage.Block[i].ShowNext += page_blockCondition;
						view.CurrentPage.Block[i].start(view.CurrentPage);
					}
			} catch (System.Exception ex) {
				Debug.LogError("could not start page: " + ex.Message + "\n" + ex.StackTrace);
			}
		} 
	}
	
	protected void page_blockCondition(BlockCondition b, CyleTia.BlockConditionMessage m) {
		Debug.Log("Block Message Received: " + m.Name + " " + m.GetType().ToString() + " from Block condition: " + b.Name + " " + b.GetType().ToString());
	}
	
	void SerializeCase() {			
		string path = UnityPaths.Join(new string[] { 
			Application.dataPath,
			"..",
			"Temp"
		});
		
		// The Temp folder is not created here; saving needs it to exist already.
		if (Directory.Exists(path)) {
			// The file is rewritten once for each case module, always with the same case.
			foreach (Module m in EditorProjectController.CurrentProject.Module) 
				if (m.Type == Module.ModuleType.CaseModule) {
				List<System.Type> knownTypes = new List<System.Type>();
				knownTypes.Add(typeof(Case));
				
				cauSerializer.serializeToFile<Case>(_case, path + "/case.xml");
			}
		} else {
			Debug.LogError("Cannot serialize Case. Directory doesn't exist. Ignore if you are in editor and didn't enter a username.");
		}
	}
}
