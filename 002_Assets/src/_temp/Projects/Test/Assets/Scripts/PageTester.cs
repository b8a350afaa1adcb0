/*
 * Unity test harness that shows one guide page: Start fits the viewport to the screen, makes a
 * native-aspect guide view the top window and loads the guide from the project's guide module. A
 * frame countdown opens the page picked by Section and Page once, and two buttons save or reload
 * the guide through Temp/guide.xml.
 */
using UnityEngine;
using System.Collections.Generic;

using Castle;
using Castle.Units;
using Castle.Utilities;

using CyleTia;
//using CyleTia.Resources;
using CyleTia.Guide;
using CyleTia.Case;

public class GuidePageTester : MonoBehaviour
{
	/// <summary>
	/// Zero-based indices into guide.Sections and that section's Pages; out-of-range values make
	/// openPage do nothing.
	/// </summary>
	public int Section = 0;
	public int Page = 0;
	public cuiWindowManager_Unity mgr;
	SimpleGuideView guideView;
	Guide guide;
	/// <summary>
	/// Update decrements this each frame and opens the page when it reaches 0, on the 16th Update
	/// call, then stops at -2.
	/// </summary>
	int counter = 15;

	void Start ()
	{
		mgr.Viewport.Resolution = new Vector2i(Screen.width,Screen.height);
		mgr.Viewport.ScreenSize = new Vector2i(Screen.width,Screen.height-36);//projectTopMenubarHeight
		mgr.Viewport.ViewportRegion = new Regioni(0,18,Screen.width,Screen.height-36);
		// Centre is half the region size, truncated to int; a region of 1024x732 gives (512, 366).
		mgr.Viewport.CastleSpaceCenter = new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x*.5f),(int)(mgr.Viewport.ViewportRegion.Size.y*.5f));

		guideView = new SimpleGuideView(SimpleGuideView.SupportedAspectRatio.Native);
		mgr.setTopWindow(guideView.TopWindow);


		// If more than one guide module exists, the last one deserialized is kept.
		foreach(Module m in EditorProjectController.CurrentProject.Module)
		{
			if(m.Type == Module.ModuleType.GuideModule)
			{
				guide = m.deserializeModel() as Guide;
				if(guide==null)
					Debug.Log ("no guide found!");
			}

		}
	}
		
	void OnGUI ()
	{
		if (GUI.Button(new Rect(200, 0, 100, 25), "Save Guide"))
		{
			SerializeGuide();
			Debug.Log("Save GuideTemp");
		}
		else if(GUI.Button(new Rect(300, 0, 100, 25), "Load Guide"))
		{
			Debug.Log("Load Guide Temp");

			// The view's page and guide are cleared before the old guide is disposed, so the view
			// holds no reference to it.
			guideView.CurrentPage=null;
			guideView.CurrentGuide =null;

			if(guide!=null)
			{
				guide.Dispose();
			  	guide = null;
			}
			
			string temp = UnityPaths.Join(new string[]{Application.dataPath,"..","Temp"});

			guide = Castle.Utilities.cauSerializer.deserializeFromFile<Guide>( temp+ "/guide.xml");
			guide.init();

				openPage ();

		}
	}

	void Update()
	{
		if(counter == 10)
		{
			counter --;
		}
		else if(counter == 0)
		{
			openPage();
			counter--;
		}
		else if(counter >= -1)
		{
			counter--;
		}
	}

	void openPage()
	{
		guideView.CurrentGuide = guide;
		if(guide.Sections.Count > Section)
		{
			if(guide.Sections[Section].Pages.Count > Page)
			{

				guideView.CurrentPage = guide.Sections[Section].Pages[Page];

				if(!guideView.CurrentPage.isCompleted)
				{
					for(int x=0; x<guideView.CurrentPage.Block.Count; x++)
					{
						guideView.CurrentPage.Block[x].start(guideView.CurrentPage);
					}
				}

			}
		}
	}

	void SerializeGuide()
	{
		string content = UnityPaths.Join(new string[]{Application.dataPath,"..","Temp"});
		if(System.IO.Directory.Exists(content))
		{
			// The guide is written once per guide module found, always to the same guide.xml that
			// Load Guide reads.
			foreach(Module m in EditorProjectController.CurrentProject.Module)
			{
				if(m.Type == Module.ModuleType.GuideModule)
				{
					List<System.Type> dep = new List<System.Type>();
					dep.Add(typeof(Case));

					Castle.Utilities.cauSerializer.serializeToFile<Guide>(guide, content + "/guide.xml", null, false, true);
				}
			}
		}
		else
		{
			Debug.LogError("Cannot serialize Case. Directory doesn't exist. Ignore if you are in editor and didn't enter a username.");
		}
	}
}
