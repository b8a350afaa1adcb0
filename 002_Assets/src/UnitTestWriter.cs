/*
 * Records window manager input into XML files that UnitTestPlayer can replay. Start creates a
 * UnitTest subfolder named after the session's start time. Record saves any current take, starts a
 * new cuiInputStream named after the open module and page, and begins recording. Pause stops
 * recording without saving. End stops recording, serializes the stream to SavePath and drops it.
 * getCurrentModuleModel and getCurrentPage check the glossary first, then the guide, then the case
 * study.
 */
using UnityEngine;
using System.IO;
using System;
using System.Xml.Serialization;
using CyleTia;
using CyleTia.Actions;
using CyleTia.Rule;
using Castle;
using Castle.Utilities;
using CyleTia.Case;


public class UnitTestWriter : MonoBehaviour
{
    
    public CyviNia app;
    public Castle.cuiWindowManagerMulti_Unity3DOrtho WindowManager;
    protected iPage page;
    protected string SavePath;
    protected SimpleCaseStudyView view;
    protected cuiInputStream InputStream;
    private string TestDirectory = string.Empty;

    //module and page name, module name, or the game name
    private string getFileName()
    {
        // A module named Glossary on page Intro gives "Glossary_Intro". A module with no page
        // gives just its name. With neither, the project's game name is used.
        if (getCurrentModuleModel() != null && getCurrentPage() != null)
        {
          return getCurrentModuleModel().Name + "_" + getCurrentPage().Name;
        }
        if (getCurrentModuleModel() != null)
        {
            return getCurrentModuleModel().Name;
        }

        return CyleTia.EditorProjectController.CurrentProject.sable_game_name;
    }

    private string getTimestamp()
    {
        // Uses dots instead of colons in the time, since colons are not allowed in Windows folder
        // names.
        return System.DateTime.Now.ToString("yyyy MMM dd H.mm.ss");
    }
    private void Start()
    {
        // Each session writes into its own timestamped folder one level below UnitTest, which is
        // where UnitTestPlayer looks.
        TestDirectory = Application.dataPath + "/../UnitTest/" + getTimestamp() + "/";
        
        if (!Directory.Exists(TestDirectory))
        {
            Directory.CreateDirectory(TestDirectory);
        }
        Debug.Log("UnitTestWriter started. " + TestDirectory);
        
    }


    //returns only a module, will be null if a module is not open. 
    //modules include the case study, the glossary and the guide
    protected iModuleModel getCurrentModuleModel()
    {
        if (app != null)
        {
            // The glossary wins only while its controller is open, and the guide likewise. The
            // case study is returned whenever it exists, open or not.
            if (app.glossary != null && app.glossaryController.isOpen())
            {
                return app.glossary;
            }
            else if (app.guide != null && app.guideController.isOpen)
            {
                return app.guide;
            }
            else if (app.casestudy != null)
            {
                return app.casestudy;
            }
        }

        return null;
    }


    //returns the page, will be null if page is not open
    protected iPage getCurrentPage()
    {
        iPage page = null;

        if (app != null)  
        {
            if (app.glossary != null && app.glossaryController.isOpen()) 
            { 
                app.glossary.tryGetPageByUID(app.glossaryController.LastEntryReferenceID, out page);
            }
            else if (app.guide != null && app.guideController.isOpen)
            {
                app.guide.tryGetPageByUID(app.guide.CurrentPageID, out page);
            }
            else if (app.casestudy != null)
            {
                app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out page);
            }
        }

        return page;
    }


    protected void OnGUI()
    {

        GUILayout.BeginArea(new Rect(0, 50, 50, 400));
        if (GUILayout.Button("Record"))
        {
            // Any stream already in progress is saved first, so pressing Record twice keeps the
            // first take.
            endTest();
            startTest(getFileName());
            InputStream.StartRecording();
        }

        // The button is evaluated before the null check so it is always drawn. Pausing keeps the
        // stream in memory for End or the next Record to save.
        if (GUILayout.Button("Pause") && InputStream != null)
            InputStream.StopRecording();

        if (GUILayout.Button("End"))
            endTest();


        GUILayout.EndArea();

    }


    public void startTest(string saveName)
    {
        // The name is fixed when recording starts, reflecting the module and page open at that
        // moment.
        SavePath = TestDirectory + saveName + ".xml";
        InputStream = new cuiInputStream(this.WindowManager);
    }
    
    
    private void endTest()
    {
        if (InputStream != null)
        {
            InputStream.StopRecording();
            try 
            {
                Debug.Log(string.Format("Serializing InputStream. [{0}] ",SavePath ));
                Debug.Log(string.Format("Serializing InputStream. [{0}] mouseEvents.Count: ",SavePath ) +InputStream.MouseEventsList.Count);
                Debug.Log("Serializing InputStream. keyEventsList.Count: " + InputStream.KeyEventsList.Count);
                // Failures are logged rather than thrown, and the stream is cleared either way, so
                // a failed take is discarded.
                cauSerializer.serializeToFile(InputStream, SavePath, null, false, true);
                
            }
            catch (Exception e)
            {
                Debug.LogError("UnitTestWriter failed to serialize the events to the following path: " + SavePath);
                Debug.LogError("error: " + e);
            }
            InputStream = null;
        }
    }


    


    void Update()
    {
    }
}
