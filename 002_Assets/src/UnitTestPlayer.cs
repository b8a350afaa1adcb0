/*
 * Replays recorded input streams from the UnitTest folder through the window manager. Start lists
 * every file one level down in that folder, keeps the manager's original input collector, and
 * creates a stream-driven collector. OnGUI shows Run, Pause and Stop buttons. Choosing a file
 * deserializes it into the stream collector, swaps that collector into the manager and plays it.
 * When playback stops, OnStop restores the original collector. During playback a cursor icon is
 * drawn at the last mouse event position.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using CyleTia;
using Castle;
using Castle.Generics;
using Castle.Utilities;


public class UnitTestPlayer : MonoBehaviour
{
	public Texture2D mouseIcon;
	public Texture2D mouseIcon_down;
	public Castle.cuiWindowManagerMulti_Unity3DOrtho mgr;
    public CyleTia.CyviNia app;
    protected Castle.cuiInputCollector orig_collector;
	protected cuiInputCollector_InputStream collector;
	protected PageView_Base view;
	private string[] fileList;
	private cuiMouseEvent curMouse;
    private bool showSectionPageList = false;
    private string BaseDir;
    
    Vector2 scrollPosition = new Vector2();

	public UnitTestPlayer(){}

   

	public void loadTest(string filePath)
	{
		// Ends any replay in progress before its stream is replaced.
		this.collector.stop(string.Empty);
        cuiInputStream con = cauSerializer.deserializeFromFile<cuiInputStream>(filePath);
        this.collector.stream = con;
        this.collector.OnStop += new SenderDelegateResult<AnimationController, string>(OnStop);
       
    }
	

	public void Start(){
        BaseDir = Application.dataPath + "/../UnitTest/";
        this.fileList = getFileList();
        // Kept so OnStop can hand input back to the manager's real collector after a replay.
        this.orig_collector = this.mgr.InputCollector;
		this.collector = new cuiInputCollector_InputStream();
		this.mgr.OnMouseEvent += new Castle.Defines.MouseEventDelegate(this.Mgr_OnMouseEvent);
	}

	private void Mgr_OnMouseEvent(Castle.cuiMouseEvent ev){
		this.curMouse = ev;
	}
	
	void Update () {
	}


	protected void OnGUI()
	{
        // Centres the 750-pixel list: on a 1920-wide screen 960 - 375 gives 585.
        int left_x = Screen.width / 2 - 375;
        GUILayout.BeginArea(new Rect(0,50,50,400));
        if( GUILayout.Button("Run:") )
        {
            showSectionPageList = !showSectionPageList;
        }

        if( GUILayout.Button("Pause") )
            collector.pause( string.Empty );

       if( GUILayout.Button("Stop") )
            stopPlaying();


        GUILayout.EndArea();

        if( showSectionPageList )
        {
            // Leaves 375 pixels of margin with a floor of 375. A 1080-high screen gives 705; a
            // 600-high screen gives 225, which is raised to 375.
            int h = Screen.height - 300 - 75;
            if (h < 375)
                h = 375;

            GUI.Box(new Rect(left_x, 50, 750, h), string.Empty);
            // Content height is 25 per file, so the view scrolls once the list is taller than the
            // box.
            scrollPosition = GUI.BeginScrollView(new Rect(left_x, 50, 750, h), scrollPosition, new Rect(0, 0, 750, fileList.Length*25));

            for (int i = 0; i < fileList.Length; i++)
            {
                // Strips the BaseDir prefix so each button shows the path relative to the UnitTest
                // folder.
                if (GUI.Button(new Rect(0, 25 * i, 750, 25), fileList[i].Remove(0, BaseDir.Length)))
                {
                    showSectionPageList = false;
                    loadTest(fileList[i]);
                    startPlaying();
                }
            }
            GUI.EndScrollView();
        }
        if (collector.State == Castle.cuiAnimatedTexturedWindow.AnimationState.PLAYING)
        {
            // Uses the last event the manager reported, showing the pressed icon while button 0 is
            // down.
            GUI.DrawTexture(new Rect(curMouse.Pos.x, curMouse.Pos.y, 50, 50), (curMouse.buttonDown(0) ? mouseIcon_down : mouseIcon));
        }
    }

	
	private void startPlaying(){

        //Change mgr InputCollector
		this.mgr.InputCollector = this.collector;

		this.collector.play( string.Empty );
        
	}

	private void stopPlaying(){
       
        collector.stop( string.Empty );
		
	}

    
	private void OnStop(AnimationController sender, string anim){
        //Change mgr InputCollector                       
        this.mgr.InputCollector = this.orig_collector;
	}




    /// <summary>
    /// Lists files only in the immediate subfolders of BaseDir. Files sitting directly in BaseDir,
    /// or nested deeper, are not included. This matches the per-session folders UnitTestWriter
    /// creates.
    /// </summary>
    public string[] getFileList()
    {
        string[] files = null;
        files = System.IO.Directory.GetDirectories(BaseDir);

        List<string> fileList = new List<string>();

        for (int i = 0; i < files.Length; i++)
        {
            fileList.AddRange(Directory.GetFiles(files[i]));
        }

        return fileList.ToArray();
    }
}
