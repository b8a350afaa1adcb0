/*
 * A horizontal slider drives the playback speed of a named animation clip on a GameObject in the
 * sim widget's first scene. In start, the GameObject, its Animation and the clip are resolved at
 * once if the scene is loaded, or later through OnSimLoaded. doneLoading hooks the slider's value
 * change to the FPS setter.
 */
using System;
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
	[XmlType("SliderControlUnityAnim_FPS_WIDGET")]
public class SliderControlUnityAnim_FPS_WIDGET : UtilityWidget
{
	public WindowPath Slider = new WindowPath();
	public ObjectPath SimWidget = new ObjectPath();
	public string GameObjectName = String.Empty;
	public string AnimationClipName = String.Empty;
	
	protected GameObject gameObject;
	protected Animation animation;
	protected AnimationClip clip;
	/// <summary>
	/// This is the stored speed, and 1 is normal speed. The FPS setter always updates it, and
	/// resolveSimObjects reapplies it to the clip.
	/// </summary>
	private float fps = 1.0f;
	[XmlIgnore]
	public float FPS
	{
		get
		{
			// Before the clip is resolved, the getter returns 0, not the stored fps.
			if(clip != null)
			{
				return animation[AnimationClipName].speed;
			}
			return 0.0f;
		}
		set
		{
			if(clip != null)
			{
				animation[AnimationClipName].speed = value;
			}
			fps = value;
		}
	}
	
	public override void doneLoading()
	{
		base.doneLoading();
		RegisterEvents();
	}
	
	private void RegisterEvents()
	{
		// If the slider is missing, no handler is attached, so the slider changes nothing.
		if(Slider.getWindow<cuiSliderHorizontal>() == null)
		{
			Debug.LogError("The slider is null. Check to see that the Slider path has been set in the ProjectEditor panel. Also check that the window type is cuiSliderHorizontal.");
			return;
		}
		
		Slider.getWindow<cuiSliderHorizontal>().onSliderValueChange += ReadUserChoice;
		Debug.Log("Slider event registered.");
	}
	
	private void ReadUserChoice(cuiSlider sender, float val)
	{
		// Slider moves before the clip is resolved are dropped, not stored, because the method
		// returns before setting FPS.
		if(clip == null)
		{
			Debug.LogError("Animation is null. Check to see that its path has been set in the ProjectEditor panel. Also check that the GameObjectName and AnimationName are correct in the sim.");
			return;
		}
		
		FPS = val;
		
	}
	
	void resolveSimObjects()
	{
		// The object is found by GameObjectName in SimScenes[0] only.
		gameObject = SimWidget.get<iSimWidget>().Sim.SimScenes[0].findGameObjectInSimScene(GameObjectName);
		animation = gameObject.GetComponent<Animation>();
		clip = animation.GetClip (AnimationClipName);
		// This applies the stored fps to the newly resolved clip.
		FPS = fps;
	}
	
	public override void start()
	{
		base.start();
		
		if(SimWidget.get<iSimWidget>().Sim.SimScenes[0].IsLoaded )
		{
			resolveSimObjects();
		}
		else
		{
			// If the scene has not loaded yet, resolution waits for its OnSimLoaded event.
			SimWidget.get<iSimWidget>().Sim.SimScenes[0].OnSimLoaded += resolveSimObjects;
		}
	}
	
	public override void end()
	{
		base.end();
	}
}
