/*
 * This page counts a displayed text value from StartingCount to EndingCount over
 * AnimationLength_Sec seconds. The count starts when Trigger_Counter fires while the movie window
 * is stopped. doneLoading resolves the event and attaches the handler. The handler adds two
 * per-frame callbacks to TopWindow's update event: one advances animationTimer and removes both
 * callbacks once the time is up, and the other writes the interpolated value.
 */
using System.Xml.Serialization;

using DG.Tweening;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using Castle.Internet;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia;
using CyleTia.Sim;
using CyleTia.ProjectEditor;
using CyleTia.Widgets;
using CyleTia.Widgets.SerialData;
using CyleTia.WindowMessaging;
using UnityEngine;

using Castle.ProjectCreator;
	[XmlType("M9_Question_1_PAGE")]

public class M9_Question_1_PAGE : CyleTia.Guide.Page
{
	public dtTextAlias WaterConcentration_TextID = new dtTextAlias("M9_WaterConcentration");
	
	public ConditionalEvent Trigger_Counter = new ConditionalEvent();
	public WindowPath MoviePath = new WindowPath();
	
	/// <summary>
	/// With the defaults the value falls from 70 to 30 over 10 seconds, which is 4 per second.
	/// </summary>
	public int StartingCount = 70;
	public int EndingCount = 30;
	public float AnimationLength_Sec = 10;
	
	protected float animationTimer;
	
	public M9_Question_1_PAGE() :
			base("M9_Question_1_PAGE", 
			     "Project/Guide_Osmosis/Resources/Layouts//135c74ab_Layout.xml", 
			     "Project/Guide_Osmosis/Resources/Text//135c74ab_MainText.xml", 
			     "Project/Guide_Osmosis/Resources/Text//135c74ab_EtcText.xml")
	{
	}
	
	public M9_Question_1_PAGE(string name, 
			string defaultLayout, 
			string defaultMainText, 
			string defaultEtcText) : 
			base(name,
			     defaultLayout,
			     defaultMainText, 
			     defaultEtcText)
	{
	}
	
	public override void init()
	{
		base.init();
	}
	
	protected override void loadUI()
	{
		base.loadUI();
	}
	
	protected override void doneLoading()
	{
		base.doneLoading();
		Trigger_Counter.resolve(ObservableEventPathResolverDel);
		((ObservableEventBase)Trigger_Counter.Event).onFire += Trigger_Counter_ObservedEvent_onFire;
	}
	
	void Trigger_Counter_ObservedEvent_onFire (ObservableEventBase sender)
	{
		if(MoviePath.getWindow<cuiMovieTexturedWindow>().State == cuiMovieTexturedWindow.MovieState.STOPPED)
		{
			//Register the event handler.
			TopWindow.OnWindowUpdateEvent -=  OnUpdate_TextAnimation;
			TopWindow.OnWindowUpdateEvent -= updateTextValue;
			
			// The two removals just above keep each callback subscribed only once. If the event
			// fires again mid-count, the count restarts instead of running twice.
			TopWindow.OnWindowUpdateEvent += OnUpdate_TextAnimation;
			TopWindow.OnWindowUpdateEvent += updateTextValue;
			
			//reset the text value.
			WaterConcentration_TextID.RawValue = StartingCount.ToString(); 
			
			// Setting the timer to zero restarts the count from StartingCount.
			animationTimer = 0;
		}
	}
	
	void OnUpdate_TextAnimation(cuiWindow sender = null)
	{
		// Without a window manager no time is added, so the count stays where it is.
		if(null!=TopWindow.WindowManager)
		{
			animationTimer += TopWindow.WindowManager.getElapsedTime();
			
			// When the time is up, the callbacks detach and the final value is set to exactly
			// EndingCount.
			if(animationTimer >= AnimationLength_Sec)
			{
				TopWindow.OnWindowUpdateEvent -=  OnUpdate_TextAnimation;
				TopWindow.OnWindowUpdateEvent -= updateTextValue;
				WaterConcentration_TextID.RawValue = EndingCount.ToString(); 
			}
		}
	}
								
	void updateTextValue(cuiWindow sender = null)
	{
		// Linear interpolation with truncation: at 2.5 s, 70 + (-40/10)*2.5 = 60. At 10.2 s the
		// result is 29.2, which truncates to 29 and is clamped to 30. The clamp is a lower bound,
		// which fits a count that goes down, as the defaults do.
		int newVal = (int)(StartingCount + ((EndingCount - StartingCount)/AnimationLength_Sec) * animationTimer);
		if(newVal < EndingCount)
			newVal = EndingCount;
		WaterConcentration_TextID.RawValue = newVal.ToString();
	}
	
	public override void start()
	{
		base.start();
		// The page shows the starting count before any trigger.
		WaterConcentration_TextID.RawValue = StartingCount.ToString(); 
	}
	
	public override void end()
	{
		base.end();
	}
	
	protected override void done()
	{
		base.done();
	}			
}
