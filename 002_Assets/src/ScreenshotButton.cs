/*
 * Adds an on-screen button, which F6 toggles when AlwaysShowButton is off, that saves a PNG
 * screenshot into a Screenshots folder beside the data path. A click starts a frame countdown in
 * Update: at 10 it disables the listed behaviours, at 5 it starts the capture coroutine, and at 0
 * it re-enables them. The file name uses the open glossary, guide or case study page when its
 * lookup succeeds, and otherwise only a timestamp.
 */
using CyleTia;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.IO;


public class ScreenshotButton : MonoBehaviour {

	public CyviNia app;
	public MonoBehaviour[] DisableBeforeScreenShot;
	
	public bool AlwaysShowButton = true;
	
	private bool showButton;
	/// <summary>
	/// Frames left in the capture countdown, where 0 means idle.
	/// </summary>
	private int takeScreenshot = 0;

	public int ScaleFactor = 2;
	
	/// <summary>
	/// Only behaviours that were enabled get queued, so ones already disabled stay off afterwards.
	/// </summary>
	private Queue<MonoBehaviour> ReenableAfterScreenShot = new Queue<MonoBehaviour>();
	
	public void OnGUI () {
		if(AlwaysShowButton || showButton){

			// Hiding the button while the countdown runs keeps it out of the shot and stops a
			// second click from restarting it.
			if( takeScreenshot == 0 ) {
				if( GUI.Button(new Rect( (int)(Screen.width*0.7), 0, (int)(Screen.width*0.2), (int)(Screen.height*0.05)), "Screenshot") ) {
					takeScreenshot = 10;
				}
			}
		}
		
	}
	
	public void Update(){
		if( Input.GetKeyDown( KeyCode.F6 ) ) {
			showButton = !showButton;
		}
		
		if( takeScreenshot == 10 ) {
			foreach( MonoBehaviour mono in DisableBeforeScreenShot ) {
				if( mono.enabled ) {
					ReenableAfterScreenShot.Enqueue(mono);
					mono.enabled = false;
				}
			}
		} else if( takeScreenshot == 5 ) {
			StartCoroutine(captureScreenshot());
		}
		
		if( takeScreenshot > 0 ) {
			--takeScreenshot;
			if( takeScreenshot == 0 ) {
				while( ReenableAfterScreenShot.Count > 0 ) {
					ReenableAfterScreenShot.Dequeue().enabled = true;
				}
			}
		} else if( takeScreenshot < 0 ) {
			takeScreenshot = 0;
		}
	}
	
	IEnumerator captureScreenshot() {
		// Waiting for the end of the frame lets the capture include the fully rendered frame.
		yield return new WaitForEndOfFrame();
		try {
			var fileName = Application.dataPath + "/../Screenshots/"+getFileName()+".png";
			if( !Directory.Exists( Application.dataPath + "/../Screenshots/" ) ) {
				Directory.CreateDirectory( Application.dataPath + "/../Screenshots/" );
			}
			Application.CaptureScreenshot( fileName, ScaleFactor );
		} catch ( Exception e ) {
			Debug.LogException( e );
		}
		
	}
		
	private string getFileName() {
		if (app != null) {
			iPage page;
			// The glossary is checked before the guide, and the guide before the case study; a
			// failed page lookup returns just the timestamp without trying the next source.
			if (app.glossary != null && app.glossaryController.isOpen()) {
				if (app.glossary.tryGetPageByUID(app.glossaryController.LastEntryReferenceID, out page)) {
					return EditorProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(page) + "_" + getTimestamp();
				}
			}
			else if (app.guide != null && app.guideController.isOpen) {
				if (app.guide.tryGetPageByUID(app.guide.CurrentPageID, out page)) {
					return EditorProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(page) + "_" + getTimestamp();
				}
			}
			else if (app.casestudy != null) {
				if (app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out page)) {
					return EditorProjectController.CurrentProject.sable_game_name + "_Case_" + getPageName(page) + "_" + getTimestamp();
				}
			}
		}
		return getTimestamp();
	}

	private string getTimestamp() {
        return DateTime.Now.ToString("yyyy MMM dd H.mm.ss");
    }

    private string getPageName(iPage p) {
        if (p != null) {
            // A PageRef takes its name from the page it refers to.
            if (p is PageRef) { // overwrite it if we have a pageRef
                return (((PageRef)p).Page).Name;
            }
            return p.Name;
        }
        return string.Empty;
    }


}
