/*
 * Animates a clock display from StartTime_Minutes to StopTime_Minutes over AnimationLength_Sec
 * seconds, in a slow phase and then a fast phase. start registers a per-frame update on the top
 * window and subscribes to the configured start, replay, stop and reset triggers, using
 * remove-then-add so repeated starts never subscribe twice. While running, each frame adds elapsed
 * time to Timer and advances CurrentValue at the rate of the current stage, moving to the fast
 * stage and then stopping once Timer passes the set fractions of the animation length.
 * setClockText turns CurrentValue into hour and minute strings, and a looping tick sound follows
 * the running state.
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
	[XmlType("StopWatchWIDGET")]
public class StopWatchWIDGET : UtilityWidget
{
	public dtTextAlias dtHours = new dtTextAlias("ClockHours");
	public dtTextAlias dtMin = new dtTextAlias("ClockMin");
	
    public int StartTime_Minutes;
    public int StopTime_Minutes = 120;
	public float AnimationLength_Sec =20;
	[Castle.Serialization.Attribute("EditorHide", "", null)]
	public float CurrentValue;
	[Castle.Serialization.Attribute("EditorHide", "", null)]
	public float Timer;
	public string TickSoundPath = "Project/Case_Osmosis/Resources/Sounds/SFX/Clock_Tick_New_2.ogg";
	public ObservableEventPathObject Trigger_Start = new ObservableEventPathObject();
	public ObservableEventPathObject Trigger_Replay = new ObservableEventPathObject();
	public ObservableEventPathObject Trigger_Stop = new ObservableEventPathObject();
	public ObservableEventPathObject Trigger_Reset = new ObservableEventPathObject();
	protected Castle.Utilities.casSound TickSound;
	protected bool running;
	/// <summary>
	/// 0 means stopped, 1 is the slow phase, 2 is the fast phase; only stages 1 and 2 advance
	/// CurrentValue.
	/// </summary>
	protected int stage;
	protected float slowRate;
	protected float fastRate;
	
	[XmlIgnore]
	public ObservableEvent<StopWatchWIDGET> OnTimerStart = new ObservableEvent<StopWatchWIDGET>();
	[XmlIgnore]
	public ObservableEvent<StopWatchWIDGET> OnTimerAccelerate = new ObservableEvent<StopWatchWIDGET>();
	[XmlIgnore]
	public ObservableEvent<StopWatchWIDGET> OnTimerDone = new ObservableEvent<StopWatchWIDGET>();
	public override void doneLoading()
	{
		base.doneLoading();
	}
	
	public override void start()
	{
		base.start();
		
		Unit.TopWindow.OnUpdateEvent -= OnUpdate_Clock;
		Unit.TopWindow.OnUpdateEvent += OnUpdate_Clock;
		
		// The first quarter of the time covers 10% of the range and the remaining three quarters
		// cover 90%; for 0 to 120 minutes over 20 s this gives 12/5 = 2.4 and 108/15 = 7.2 minutes
		// per second.
		slowRate = (float)(StopTime_Minutes - StartTime_Minutes) * 0.10f / (AnimationLength_Sec * 0.25f);
		fastRate = (float)(StopTime_Minutes - StartTime_Minutes) * 0.90f / (AnimationLength_Sec * 0.75f);

		if(null!=this.Trigger_Start.ObservedEvent)
		{
			this.Trigger_Start.ObservedEvent.onFire -= Trigger_Start_Event_onFire;
			this.Trigger_Start.ObservedEvent.onFire += Trigger_Start_Event_onFire;
		}
		
		if(null!=this.Trigger_Replay.ObservedEvent)
		{
			this.Trigger_Replay.ObservedEvent.onFire -= Trigger_Start_Event_onFire;
			this.Trigger_Replay.ObservedEvent.onFire += Trigger_Start_Event_onFire;
		}
		
		if(null!=this.Trigger_Stop.ObservedEvent)
		{
			this.Trigger_Stop.ObservedEvent.onFire -= Trigger_Stop_Event_onFire;
			this.Trigger_Stop.ObservedEvent.onFire += Trigger_Stop_Event_onFire;
			
		}
		
		if(null!=this.Trigger_Reset.ObservedEvent)
		{
			this.Trigger_Reset.ObservedEvent.onFire -= Trigger_Reset_Event_onFire;
			this.Trigger_Reset.ObservedEvent.onFire += Trigger_Reset_Event_onFire;
		}
		
		setClockText();
		
		// The sound is created on the first start only and reused afterwards.
		if(null==TickSound)
			TickSound = casSound.makeSound( casSoundManager_Unity.getSoundManager(), "ClockTick", TickSoundPath, "SFX");
		
		// Restarts the tick on re-entry if the clock is still running but the sound has reached
		// its end.
		if( TickSound.State == casSound.SoundState.AT_END && this.running)
		{
			TickSound.play();
		}
	}
	
	public override void end()
	{
		base.end();
		// Pausing, rather than stopping, keeps the sound's position while the page is left.
		TickSound.pause();
	}
	
	void OnUpdate_Clock()
	{
		if( running )
		{
			float dt = Unit.TopWindow.WindowManager.getElapsedTime();
			this.Timer += dt;
			if(1==stage)
				CurrentValue += (dt*slowRate);
			else if(2==stage)
				CurrentValue += (dt*fastRate);
			
			// The frame that crosses the quarter mark is still added at the slow rate, so the
			// final value only roughly equals StopTime_Minutes.
			if(1==stage && Timer>(AnimationLength_Sec*0.25f))
			{
				stage = 2;
				OnTimerAccelerate.fire(this);
			}
			
			if(Timer > AnimationLength_Sec)
			{
				// Ending is routed through the stop handler so that running and stage are cleared
				// before OnTimerDone fires.
				Trigger_Stop_Event_onFire(null);
				OnTimerDone.fire(this);
				TickSound.stop();
			}
			
			setClockText();
		}
	}
	
	void Trigger_Start_Event_onFire (ObservableEventBase sender)
	{
		// Start and Replay share this handler, so each one rewinds to StartTime_Minutes before
		// running again from stage 1.
		Trigger_Reset_Event_onFire(sender);
		stage = 1;
		TickSound.stop();
		TickSound.play();
		running = true;
		OnTimerStart.fire(this);
	}
	
	void Trigger_Stop_Event_onFire (ObservableEventBase sender)
	{
		running = false;
		stage = 0;
		TickSound.stop();
	}
	void Trigger_Reset_Event_onFire (ObservableEventBase sender)
	{
		// Leaves running and stage unchanged, so a reset during a run restarts the count from the
		// start without stopping the clock.
		CurrentValue = this.StartTime_Minutes;
		Timer = 0;
		setClockText();
	}
	void setClockText()
	{
		// Both parts are truncated, so a CurrentValue of 125.7 shows "2" hours and "5" minutes,
		// with no zero padding.
		dtHours.RawValue = ((int)(CurrentValue / 60.0f)).ToString();
		dtMin.RawValue = ((int)(CurrentValue % 60.0f)).ToString();
	}
	
}
