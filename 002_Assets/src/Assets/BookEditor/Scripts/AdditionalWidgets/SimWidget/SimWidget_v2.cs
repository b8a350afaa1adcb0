/*
 * A pop-up widget that binds to a named Sim, drives all of that Sim's scenes as one animation
 * controller, and re-broadcasts the scenes' events as its own. start() looks up the Sim through
 * SimManager and finds a camera window. It then wires trigger events to loadState and
 * playAnimation, loads a first state into every scene and subscribes to scene events. end() can
 * hide the scenes, then unsubscribes from them and deregisters the widget. Playback calls fan out
 * to each SimScene in list order, and most of them read the sim field without a null check, so
 * they rely on start() having found the Sim.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Controllers;
using static Castle.Defines;
using Castle.Layouts;
using Castle.Units;
using Castle.Traversal;
using Castle.Animations;
using Castle.Serialization;
using Castle.Logic;
using CyleTia;
using CyleTia.Sim;

namespace CyleTia.Widgets
{
	[XmlTypeAttribute("CyleTia.Widgets.SimWidget_v2")]
	public class SimWidget_v2: PopUpWidget_v2, AnimationController, TemplatableLayout, iSimWidget
	{
		/// <summary>
		/// Reports playOnStart of the first scene that has an AnimationController, or false if none
		/// has one; assigned values are discarded.
		/// </summary>
		[XmlIgnoreAttribute]
		public bool AutoPlay { get { for(int i=0; i<sim.SimScenes.Count; ++i) if(sim.SimScenes[i].AnimationController != null) return sim.SimScenes[i].AnimationController.playOnStart; return false; } set{} }
		/// <summary>
		/// Same lookup as AutoPlay, but reads loopAnimation.
		/// </summary>
		[XmlIgnoreAttribute]
		public bool Loop { get { for(int i=0; i<sim.SimScenes.Count; ++i) if(sim.SimScenes[i].AnimationController != null) return sim.SimScenes[i].AnimationController.loopAnimation; return false; } set{} }
		public bool preLoad = false;
		public bool HideOnExit = false;
		string _SimName = string.Empty;
		bool playAll = false;
		string _StateName = string.Empty;
		/// <summary>
		/// The setter throws, so only the XmlIgnore keeps deserialization from trying to assign it.
		/// </summary>
		[XmlIgnoreAttribute]
		public bool PlayAll { get { return playAll; } set{ throw(new Exception("SimWidget.PlayAll cannot be set.")); } }
		bool _ShowBehindBasePage = true;
		public bool ShowOnStart =true;
		
		/// <summary>
		/// Resolved in start(); when its event fires, playAnimation plays every scene from its
		/// current state.
		/// </summary>
		public ObservableEventPathObject Trigger_PlayAnimation = new ObservableEventPathObject();
		public WindowPath CameraWindowPath = new WindowPath();

		List<string> _StateNames = new List<string>();		
		List<StateEvent> _StateEvents = new List<StateEvent>();

		[XmlIgnoreAttribute]
		public Dictionary<ObservableEventBase, string> StateObservableEvents = new Dictionary<ObservableEventBase, string>();
		
		/// <summary>
		/// ************************************************************************
		/// Sim Stuff
		/// ************************************************************************
		/// </summary> 
		
		private CyleTia.Sim.Sim sim;
		[XmlIgnoreAttribute]
		public CyleTia.Sim.Sim Sim { get{ return sim; } set{ sim = value; } }
		
		/// <summary>
		/// Updated on every state load; if it is non-empty at start(), it is reloaded in preference
		/// to StateName or StateNames.
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string LastOpenedState = string.Empty;

		cuiCameraWindow cameraWindow = null;

		ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
		[XmlIgnoreAttribute]
		public ObservableEvent onAnimationLoopDelegate { get{ return _onAnimationLoopDelegate; } set{ _onAnimationLoopDelegate = value; } }
		
		ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _OnAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
		[XmlIgnoreAttribute]
		public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { get{ return _OnAnimationStateChange; } set{ _OnAnimationStateChange = value; } }
		
		ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
		[XmlIgnoreAttribute]
		public ObservableEvent<AnimationController, string> OnStop { get{ return _onStop; } set{ _onStop = value; } }

		ObservableEvent _OnFinishPlayingAllStates = new ObservableEvent();
		[XmlIgnoreAttribute]
		public ObservableEvent OnFinishPlayingAllStates { get{ return _OnFinishPlayingAllStates; } set{ _OnFinishPlayingAllStates = value; } }
		
		/// <summary>
		/// Forwards a scene's all-states-finished event to this widget's listeners.
		/// </summary>
		private void broadcast_onFinishPlayingAllStates(ObservableEventBase e)
		{
			_OnFinishPlayingAllStates.fire();
		}
		private void broadcast_onAnimationLoopDelegate(ObservableEventBase e)
		{
			_onAnimationLoopDelegate.fire();
		}
		
		/// <summary>
		/// Re-fires with this widget as sender rather than the scene; a STOPPED state additionally
		/// fires OnStop with the same animation name.
		/// </summary>
		private void broadcast_OnAnimationStateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			_OnAnimationStateChange.fire(this, animationName, state);
			
			if(state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
				_onStop.fire(this, animationName);		
		}
		
		
		/// <summary>
		/// Taken from the first scene only; 0 when there is no Sim or it has no scenes.
		/// </summary>
		public float Progress 
		{
			get
			{
				if (Sim != null && Sim.SimScenes != null && Sim.SimScenes.Count > 0)
					return Sim.SimScenes[0].Progress;
				else
					return 0;
			}
		}
		
		[XmlIgnoreAttribute]
		public cuiAnimatedTexturedWindow.AnimationState State {get
			{				
				// The loop returns on its first pass, so this is the first scene's state; STOPPED
				// only when there are no scenes.
				for(int i = 0; i < sim.SimScenes.Count; ++i)
				{
					return sim.SimScenes[i].State;
				}
				
				return cuiAnimatedTexturedWindow.AnimationState.STOPPED;
			}
			set
			{
			}
		}
		
		/// <summary>
		/// A non-empty name first loads that state into every scene, which also shows them. A null
		/// name is not equal to string.Empty, so it is passed to loadState too. Each scene is then
		/// played with an empty animation name.
		/// </summary>
		public void play(string simStateName)
		{
			if (simStateName != string.Empty)
			{
				loadState(simStateName);
			}
			for(int i = 0; i < sim.SimScenes.Count; ++i)
			{
				sim.SimScenes[i].play(string.Empty);
			}
		}
		
		/// <summary>
		/// The animation argument is ignored here and in stop; every scene is affected.
		/// </summary>
		public void pause(string animation)
		{
			for(int i = 0; i < sim.SimScenes.Count; ++i)
			{
				sim.SimScenes[i].pause(string.Empty);
			}
		}
		
		public void stop(string animation)
		{
			for(int i = 0; i < sim.SimScenes.Count; ++i)
			{
				sim.SimScenes[i].stop(string.Empty);
			}
		}
		
		/// <summary>
		/// Each scene is stopped and then played before moving to the next scene.
		/// </summary>
		public void reset()
		{
			for(int i = 0; i < sim.SimScenes.Count; ++i)
			{
				sim.SimScenes[i].stop(string.Empty);
				sim.SimScenes[i].play(string.Empty);
			}
		}
		
		/// <summary>
		/// Pairs a state name with two triggers: Trigger_LoadSimState loads StateName,
		/// Trigger_PlayAnimation plays all scenes.
		/// </summary>
		public class StateEvent
		{
			public string StateName;
			public ObservableEventPathObject Trigger_LoadSimState = new ObservableEventPathObject();
			public ObservableEventPathObject Trigger_PlayAnimation = new ObservableEventPathObject();
		}
		
		/// <summary>
		/// ************************************************************************
		/// Public Methods
		/// ************************************************************************
		/// </summary>		
		
		public SimWidget_v2() : base()
		{
			DefaultLayout = "BookEditor/Resources/Layouts/Widgets/SimWidget/SimWidgetTemplate.xml";
			DefaultMainText = "$Project_DefaultPageMainText";
			DefaultEtcText = "$Project_DefaultPageEtcText";
		}
		
		public string SimName
		{
			get
			{
				return _SimName;
			}
			set
			{
				_SimName = value;
			}
		}
		
		public string StateName
		{
			get
			{
				return _StateName;
			}
			set
			{
				_StateName = value;
			}
		}
		
		public bool ShowBehindBasePage
		{
			get
			{
				return _ShowBehindBasePage;
			}
			
			set
			{
				_ShowBehindBasePage = value;
			}
		}

		[XmlArrayAttribute("StateNames")]
		[XmlArrayItemAttribute("StateName", typeof(string))]
		public List<string> StateNames
		{
			get
			{
				return _StateNames;
			}
			set
			{
				_StateNames = value;
			}
		}
		
		[XmlArrayAttribute("StateEvents")]
		[XmlArrayItemAttribute("StateEvent", typeof(StateEvent))]
		public List<StateEvent> StateEvents
		{
			get
			{
				return _StateEvents;
			}
			set
			{
				_StateEvents = value;
			}
		}
		
		public override void start()
		{
			base.start();
			
			// Looked up by SimName within the unit's module; when nothing is found, the whole
			// setup is skipped and an error is logged.
			sim = SimManager.getSimByName(SimName, Unit.Module);
			
			if (sim != null)
			{
				SimManager.registerSimWidget(this);

				// try to get the camera through the path first, otherwise try to just get the top
				if(CameraWindowPath != null)
				{
					// A failed window lookup is logged, not rethrown, so the TopWindow fallback
					// below still runs.
					CameraWindowPath.resolve(new WindowPathResolverDel(Unit.WindowPathResolverDel));
					try
					{
						cameraWindow = CameraWindowPath.getWindow<cuiCameraWindow>();
					}
					catch (Exception e)
					{
						Debug.LogError("SimWidget could not find cuiCameraWindow at path: " + CameraWindowPath.str);
					}
				}
				if(cameraWindow == null)
				{
					if(TopWindow is cuiCameraWindow)
					{
						cameraWindow = TopWindow as cuiCameraWindow;
					}
					else
						Debug.LogError("SimWidget could not find CameraWindow in LayoutFile");
				}

				// Each trigger has its own try block, so one unresolvable path does not stop the
				// other trigger or later StateEvents from binding.
				for(int i = 0; i < StateEvents.Count; ++i)
				{
					try
					{
						if(StateEvents[i].Trigger_LoadSimState != null && StateEvents[i].Trigger_LoadSimState.resolve(new ObservableEventPathResolverDel(Unit.ObservableEventPathResolverDel)) != null)
						{
							// Removing before adding keeps exactly one subscription if start()
							// runs again on the same widget.
							StateEvents[i].Trigger_LoadSimState.ObservedEvent.onFire -= loadState;
							StateEvents[i].Trigger_LoadSimState.ObservedEvent.onFire += loadState;
						}
					}
					catch (Exception exception)
					{
						Debug.LogError(string.Format("SimWidget.StateEvent [{0}] could not be resolved", StateEvents[i].Trigger_LoadSimState.ToString()));
						Debug.LogException(exception);
					}
					
					try
					{
						if(StateEvents[i].Trigger_PlayAnimation != null && StateEvents[i].Trigger_PlayAnimation.resolve(new ObservableEventPathResolverDel(Unit.ObservableEventPathResolverDel)) != null)
						{
							StateEvents[i].Trigger_PlayAnimation.ObservedEvent.onFire -= playAnimation;
							StateEvents[i].Trigger_PlayAnimation.ObservedEvent.onFire += playAnimation;
						}
					}
					catch (Exception exception)
					{
						Debug.LogError(string.Format("SimWidget.StateEvent [{0}] could not be resolved", StateEvents[i].Trigger_PlayAnimation.ToString()));
						Debug.LogException(exception);
					}
				}
				
				if(Trigger_PlayAnimation != null && Trigger_PlayAnimation.resolve(new ObservableEventPathResolverDel(Unit.ObservableEventPathResolverDel)) != null)
				{
					Trigger_PlayAnimation.ObservedEvent.onFire -= playAnimation;
					Trigger_PlayAnimation.ObservedEvent.onFire += playAnimation;
				}

				if (LastOpenedState != string.Empty)
				{
					// Resume branch: with a StateNames list, the whole list is loaded with
					// LastOpenedState as the selected entry; scenes are always shown.
					for(int i = 0; i < sim.SimScenes.Count; ++i)
					{
						// Subscribed before OpenSim and Load so the camera is assigned on the
						// first state load.
						sim.SimScenes[i].OnStateLoad -= assignCameraGameObject;
						sim.SimScenes[i].OnStateLoad += assignCameraGameObject;

						sim.SimScenes[i].OpenSim();
						if (StateNames.Count > 0)
						{
							sim.SimScenes[i].Load(StateNames, LastOpenedState);
						}
						else
						{
							sim.SimScenes[i].Load(LastOpenedState);
						}
						
						sim.SimScenes[i].Show = true;
					}
				}
				else if (ShowOnStart || preLoad)
				{
					// With no saved state, StateName wins over StateNames. When StateNames is
					// loaded with a null selection, its first entry is recorded as
					// LastOpenedState.
					for(int i = 0; i < sim.SimScenes.Count; ++i)
					{
						sim.SimScenes[i].OnStateLoad -= assignCameraGameObject;
						sim.SimScenes[i].OnStateLoad += assignCameraGameObject;

						sim.SimScenes[i].OpenSim();
						if (!string.IsNullOrEmpty(StateName))
						{
							sim.SimScenes[i].Load(StateName);
							LastOpenedState = StateName;
						}
						else if(StateNames.Count > 0)
						{
							sim.SimScenes[i].Load(StateNames, null);
							LastOpenedState = StateNames[0];
						}
						else
						{
							// The scene was already opened and its Show is still set below, even
							// though no state was loaded.
							Debug.LogError("No Sim State Name(s) specified for SimScene: " + sim.SimScenes[i].SceneName);
						}

						// When preLoad is true and ShowOnStart is false, states are loaded but the
						// scenes stay hidden.
						sim.SimScenes[i].Show = ShowOnStart;
					}
				}
				
				if (ShowBehindBasePage)
				{
					// Windows without a parent yet wait for OnParentEvent; windows that already
					// have a parent are moved at once.
					for(int i=0; i<TopWindows.Count; ++i)
					{
						if(TopWindows[i].Parent == null)
							TopWindows[i].OnParentEvent += delayed_ShowBehindBasePage;
						else
							delayed_ShowBehindBasePage(TopWindows[i]);
					}
				}
				
				// Removing before adding avoids double-forwarding; end() removes these same
				// handlers.
				for(int i=0; i<sim.SimScenes.Count; ++i)
				{
					sim.SimScenes[i].onAnimationLoopDelegate.onFire -= broadcast_onAnimationLoopDelegate;
					sim.SimScenes[i].onAnimationLoopDelegate.onFire += broadcast_onAnimationLoopDelegate;
					sim.SimScenes[i].OnAnimationStateChange -= broadcast_OnAnimationStateChange;
					sim.SimScenes[i].OnAnimationStateChange += broadcast_OnAnimationStateChange;
					sim.SimScenes[i].onFinishPlayingAllStates.onFire -= broadcast_onFinishPlayingAllStates;
					sim.SimScenes[i].onFinishPlayingAllStates.onFire += broadcast_onFinishPlayingAllStates;
				}
			}
			else
				Debug.LogError("SimWidget cannot find Sim: " + SimName);
		}
		
		/// <summary>
		/// Inserting at index 0 makes the window the parent's first sub-window; the handler then
		/// removes itself so later parent events are ignored.
		/// </summary>
		private void delayed_ShowBehindBasePage(cuiWindow sender = null)
		{
			if (sender.Parent != null)
			{
				sender.OnParentEvent -= delayed_ShowBehindBasePage;
				sender.Parent.insertSubWindowAt(sender, 0);
			}
		}

		/// <summary>
		/// Plays an animation.
		/// -Needed just so that it can be called from an event but not require an asset to be defined in the 
		/// layoutfile
		/// </summary>
		private void playAnimation(ObservableEventBase e)
		{
			play(string.Empty);
		}
		
		/// <summary>
		/// Finds the first StateEvent whose load trigger owns the fired event; with no match,
		/// nothing is loaded.
		/// </summary>
		private void loadState(ObservableEventBase e)
		{
			StateEvent stateEvent = StateEvents.Find(x => x.Trigger_LoadSimState.ObservedEvent == e);
			if (stateEvent != null)
				loadState(stateEvent.StateName);
		}
		
		/// <summary>
		/// Every scene gets the same state, and hidden scenes are shown. With an empty scene list,
		/// LastOpenedState is left unchanged.
		/// </summary>
		public void loadState(string stateName)
		{
			for(int i = 0; i < sim.SimScenes.Count; ++i)
			{
				sim.SimScenes[i].Load(stateName);
				LastOpenedState = stateName;
				if (!sim.SimScenes[i].Show)
				{
					sim.SimScenes[i].Show = true;
				}
			}
		}

		/// <summary>
		/// Gives the cameraWindow found in start() the Camera component of the scene's camera
		/// object, then unsubscribes so later loads keep it.
		/// </summary>
		private void assignCameraGameObject(SimScene sender, SimState state)
		{
			cameraWindow.Camera = sender.CameraGameObject.GetComponent<Camera>();
			sender.OnStateLoad -= assignCameraGameObject;
		}
		
		/// <summary>
		/// When no Sim was found, only base.end() runs; scenes are not touched and Done is not
		/// fired.
		/// </summary>
		public override void end()
		{
			base.end();
			if (sim != null)
			{
				// Scenes are hidden only on request; otherwise they stay visible after the widget
				// ends.
				if(HideOnExit)
				{
					for(int i = 0; i < sim.SimScenes.Count; ++i)
					{
						sim.SimScenes[i].Show = false;
					}
				}
				
				for(int i = 0; i < sim.SimScenes.Count; ++i)
				{
					sim.SimScenes[i].onAnimationLoopDelegate.onFire -= broadcast_onAnimationLoopDelegate;
					sim.SimScenes[i].OnAnimationStateChange -= broadcast_OnAnimationStateChange;
					sim.SimScenes[i].onFinishPlayingAllStates.onFire -= broadcast_onFinishPlayingAllStates;
				}
				
				// Deregistration happens before Done fires, so Done listeners see the widget
				// already removed from SimManager.
				SimManager.deregisterSimWidget(this);
				
				Done.fire(this);
			}
		}
	}
}
