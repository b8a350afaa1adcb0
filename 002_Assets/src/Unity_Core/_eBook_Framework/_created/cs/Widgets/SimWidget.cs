/*
 * Binds a named Sim to a page widget and drives its scenes. start() resolves the Sim through
 * SimManager and hooks the observed event to play every scene. It also hooks each state event to
 * load its named state, then opens and loads every SimScene and forwards their animation events
 * through this widget's own events. Layout members delegate to an inner LayoutModelBase, whose
 * TopWindow is cast to a cuiCameraWindow that takes each scene's camera after a state load. end()
 * can hide the scenes, deregisters the widget and fires Done. Playback and state methods
 * dereference Sim, so they need a successful start() first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

using DG.Tweening;

using Castle;
using static Castle.Defines;

//using Cog;
//using Cog.Defines;

using Castle.Layouts;

//using Cog.Utility;

using Castle.dtSourceManagement;
using Castle.Serialization;
using Castle.Generics;

using CyleTia.Sim;


namespace CyleTia.Widgets
{

	[XmlType("CyleTia.Widgets.SimWidget")]
	public class SimWidget : Widget
		, TemplatableLayout, iLayoutContainedObject
		, SimView, iSimWidget
	{
		

		
		/// <summary>
		/// Pairs an event path, resolved against the Unit in start(), with the state name loaded
		/// when that event fires. The empty constructor lets XmlSerializer build instances.
		/// </summary>
		[XmlType("CyleTia.Widgets.SimWidget.StateEvent")]
		public class StateEvent
		{
			public string ObservedEventPath;
			public string StateName;
			
			public StateEvent(){}
			public StateEvent( string eventPath, string stateName )
			{
				ObservedEventPath = eventPath; StateName = stateName;
			}
		}
		

		string _SimName = string.Empty;
		public string SimName
		{
			get { return _SimName; }
			set { _SimName = value; }
		}

		string _StateName = string.Empty;
		public string StateName
		{
			get { return _StateName; }
			set { _StateName = value; }
		}

		/// <summary>
		/// Single legacy state, used in start() only as the last fallback when neither StateName
		/// nor StateNames is set.
		/// </summary>
		[Obsolete("State is depreciated, use StateNames instead")]
		[XmlElement("State")]
		public SimState DepricatedState = null;

		/// <summary>
		/// When true, scenes are opened and loaded at start even if ShowOnStart is false; they then
		/// stay hidden because Show is set to ShowOnStart.
		/// </summary>
		public bool preLoad = false;

		/// <summary>
		/// Read in end(): when true, every scene is hidden on exit.
		/// </summary>
		public bool HideOnExit = false;
		
		/// <summary>
		/// When true, start() moves each top window to index 0 of its parent's sub-windows, waiting
		/// for a parent if there is none yet.
		/// </summary>
		bool _ShowBehindBasePage = true;
		public bool ShowBehindBasePage
		{
			get { return _ShowBehindBasePage; }
			set { _ShowBehindBasePage = value; }
		}

		public bool ShowOnStart = true;

		List< string > _StateNames = new List< string >();
		[XmlArray("StateNames")]
		[XmlArrayItem("StateName")]
		public List< string > StateNames
		{
			get { return _StateNames; }
			set { _StateNames = value; }
		}
        

		List< StateEvent > _StateEvents = new List< StateEvent >();
		[XmlArray("StateEvents")]
	    [XmlArrayItem("StateEvent")]
		public List< StateEvent > StateEvents
		{
			get { return _StateEvents; }
			set { _StateEvents = value; }
		}

		/// <summary>
		/// Filled in start() from StateEvents, keyed by the resolved event;
		/// loadState(ObservableEventBase) looks the state name up here.
		/// </summary>
		[XmlIgnore]
		public Dictionary< ObservableEventBase, string > StateObservableEvents = new Dictionary<ObservableEventBase, string>();

		/// <summary>
		/// Set whenever a state is loaded. If it is non-empty at start(), it takes priority over
		/// StateName and StateNames, so the widget reopens the state it last showed.
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide")]
		public string LastOpenedState = string.Empty;
		
		
		
		
		string observedEventPath = string.Empty;
		public string ObservedEventPath
		{
			get { return observedEventPath; }
			set { observedEventPath = value; }
		}
		
		protected UnitModel findPage;
		[XmlIgnore]
		public UnitModel FoundPage { get { return findPage; } }
		
		protected cuiWindow findWindow;
		[XmlIgnore]
		public cuiWindow FoundWindow { get { return findWindow; } }
		
		protected ObservableEventBase observedEvent;
		[XmlIgnore]
		public ObservableEventBase ObservedEvent{ get { return observedEvent; } }
		
		
		
		private string defaultLayout 		= "BookEditor/Resources/Layouts/Widgets/SimWidget/SimWidgetTemplate.xml";
		private string defaultMainText 		= "$Project_DefaultPageMainText";
		private string defaultEtcText		="$Project_DefaultPageEtcText";
		
		LayoutModelBase layout = new LayoutModelBase();
		
		
		// ------------------------------------
		// start
		// ------------------------------------
		
		bool playAll = false;
		CyleTia.Sim.Sim sim;
		cuiCameraWindow cameraWindow = null;
		
		public override void start()
		{
			base.start();
			
			// Sims are looked up in the owning module when the widget belongs to a Unit, otherwise
			// in the widget itself.
			object layoutContext = this;
			if( Unit != null ){
				layoutContext = Unit.Module;
			}
			
			Sim = SimManager.getSimByName( SimName, layoutContext );
			if( Sim != null ){
				SimManager.registerSimWidget( this );
				
				// reference CameraWindow and spawned GameObject related to this Sim.
				cameraWindow = TopWindow as cuiCameraWindow;
				// A missing camera window is only logged; setup continues.
				if( cameraWindow == null ) 	Debug.LogError( "SimWidget could not find CameraWindow in LayoutFile" );
				
			    observedEvent = PathUtility.getEvent(ObservedEventPath, Unit);
				
				// Each state event is wired on its own, so a path that fails to resolve is logged
				// and skipped without stopping the rest.
				for ( int i = 0; i < StateEvents.Count; i++ )
				{
					try
					{
						ObservableEventBase eEvent = PathUtility.getEvent(StateEvents[i].ObservedEventPath, Unit);
						// Removing before adding keeps repeated start() calls from subscribing the
						// handler twice.
						eEvent.onFire -= loadState;
						eEvent.onFire += loadState;
						// If two entries resolve to the same event, the later entry's state name
						// replaces the earlier one.
						if ( StateObservableEvents.ContainsKey( eEvent ) ) StateObservableEvents.Remove( eEvent );
						StateObservableEvents.Add( eEvent, StateEvents[i].StateName );
					}
					catch( Exception e )
					{
						Debug.LogError( string.Format("SimWidget.StateEvent [{0}] could not be resolved \n{1} \n\n{2}", StateEvents[i].ObservedEventPath, e.Message, e.StackTrace ) );
					}
				}
				// assign observable event
				if ( observedEvent != null ) { observedEvent.onFire -= playAnimation; observedEvent.onFire += playAnimation; }
				
				// Resume branch. Scenes are loaded at LastOpenedState and are always shown,
				// whatever ShowOnStart says.
				if ( LastOpenedState != string.Empty )
				{
					foreach ( SimScene scene in Sim.SimScenes )
					{
						scene.OnStateLoad -= assignCameraGameObject;
						scene.OnStateLoad += assignCameraGameObject;
						scene.OpenSim();
						// With a state list, the list is loaded together with the state to resume;
						// otherwise only the single state is loaded.
						if ( StateNames.Count > 0 )
						{
							scene.Load( StateNames, LastOpenedState );
						}
						else
						{
							scene.Load( LastOpenedState );
						}
						scene.Show = true;
					}
				} else if( ShowOnStart || preLoad ) {
					foreach ( SimScene scene in Sim.SimScenes )
					{
						scene.OnStateLoad -= assignCameraGameObject;
						scene.OnStateLoad += assignCameraGameObject;
						scene.OpenSim();
						
						if( !string.IsNullOrEmpty( StateName ) ){
							scene.Load( StateName );
							LastOpenedState = StateName;
						} else if ( StateNames.Count > 0 ) {
							scene.Load( StateNames );
							LastOpenedState = StateNames[0];
						} else if ( DepricatedState != null ) {
							scene.Load( DepricatedState );
							Debug.LogWarning( "Loading SimScene with a depreciated SimState. " );
							
						} else {
							Debug.LogError( "No Sim State Name(s) specified for SimScene: " + scene.SceneName );
						}
						scene.Show = ShowOnStart;
					}	
				}

				if( ShowBehindBasePage  ){
					// Windows not yet parented are handled when OnParentEvent fires; already
					// parented ones are moved now.
					for( int i = 0; i < TopWindows.Count; i++ ){
						if( TopWindows[i].Parent == null ) TopWindows[i].OnParentEvent += delayed_ShowBehindBasePage;
						else delayed_ShowBehindBasePage( TopWindows[i] );
					}
				}
				
				// Scene events are forwarded through this widget. Each handler is removed and
				// re-added so a restart keeps one subscription.
				for ( int i = 0; i < sim.SimScenes.Count; i++ )
				{
					sim.SimScenes[i].onAnimationLoopDelegate.onFire -= broadcast_onAnimationLoopDelegate;
					sim.SimScenes[i].OnAnimationStateChange -= broadcast_OnAnimationStateChange;
					sim.SimScenes[i].onFinishPlayingAllStates.onFire -= broadcast_onFinishPlayingAllStates;
					
					sim.SimScenes[i].onAnimationLoopDelegate.onFire += broadcast_onAnimationLoopDelegate;
					sim.SimScenes[i].OnAnimationStateChange += broadcast_OnAnimationStateChange;
					sim.SimScenes[i].onFinishPlayingAllStates.onFire += broadcast_onFinishPlayingAllStates;
				}
				
			} else {
				Debug.LogError( "SimWidget cannot find Sim: " + SimName );
			}
		}
		
		/// <summary>
		/// Unsubscribes only once a parent exists, so a parent event that still leaves the window
		/// unparented keeps it waiting. sender is dereferenced, so despite the default it must be
		/// non-null.
		/// </summary>
		void delayed_ShowBehindBasePage( cuiWindow sender = null )
		{
			if ( sender.Parent != null ){
				sender.OnParentEvent -= delayed_ShowBehindBasePage;
				sender.Parent.insertSubWindowAt( sender, 0 );
			}
		}
		
		void playAnimation( ObservableEventBase e ){ play( string.Empty ); }
		
		/// <summary>
		/// Handler for StateEvents: maps the fired event back to its configured state name.
		/// </summary>
		void loadState( ObservableEventBase e ){ loadState( StateObservableEvents[ e ] ); }
		
		/// <summary>
		/// Loads the state in every scene, records it as LastOpenedState, and shows any scene that
		/// was hidden.
		/// </summary>
		public void loadState( string stateName )
		{
			for ( int i = 0; i < Sim.SimScenes.Count; i++ )
			{
				Sim.SimScenes[i].Load( stateName );
				LastOpenedState = stateName;
				if( !Sim.SimScenes[i].Show ) Sim.SimScenes[i].Show = true;
			}
		}
		
	
		/// <summary>
		/// Runs after a scene's state load and points the camera window at that scene's camera,
		/// then unsubscribes so later loads leave it alone. With several scenes, the last one to
		/// load sets the camera.
		/// </summary>
		void assignCameraGameObject( SimScene sender, SimState state )
		{
			cameraWindow.Camera = sender.CameraGameObject.GetComponent<Camera>();
			sender.OnStateLoad -= assignCameraGameObject;
		}


		// ------------------------------------
		// End
		// ------------------------------------
		public override void end()
		{
			// Deregistration and Done only happen when a Sim was found; HideOnExit additionally
			// hides the scenes first.
			base.end();
			if( Sim != null ){
				if ( HideOnExit )
				{
					foreach ( SimScene scene in Sim.SimScenes )
					{
						scene.Show = false;
					}
				}
				
				SimManager.deregisterSimWidget( this );
				
				Done.fire(this);
			}
		}
		
		// ------------------------------------
		// Window Methods
		// ------------------------------------
		[XmlIgnore]
		/// <summary>
		/// View iunterface
		/// Return Top Window(s) ( windows that will need to be placed back into the display window upon time travel )
		/// </summary>
		/// <value>Top Window(s).</value>
		public IList<cuiWindow> TopWindows { 
			// Always a new one-element list holding the layout's single top window.
			get{ return new List< cuiWindow >(){ TopWindow }; }
		}

		[XmlIgnore]
		/// <summary>
		/// View iunterface
		/// Gets the views. ( call update on all the LayoutModels. )
		/// </summary>
		/// <value>The views.</value>
		public IList< LayoutModel > Views { 
			get{ 
				// The widget itself is its only view.
				List< LayoutModel > views = new List<LayoutModel>(){ this };
				return views; 
			} 
		}	


		[XmlIgnore]
		public string DefaultLayout
		{
			get{ return defaultLayout; }
			set{ defaultLayout = value; }
		}

		[XmlIgnore]
		public string DefaultMainText
		{
			get{ return defaultMainText; }
			set{ defaultMainText = value; }
		}

		[XmlIgnore]
		public string DefaultEtcText
		{
			get{ return defaultEtcText; }
			set{ defaultEtcText = value; }
		}

		[XmlIgnore]
		public cuiWindow TopWindow{ get{ return layout.TopWindow; } }

		[XmlIgnore]
		public bool IsLoaded{ get{ return layout.IsLoaded; } }

		[Castle.Serialization.Attribute("EditorHide")]
		public string LayoutPath
		{
			get{ return layout.LayoutPath; }
			set{ layout.LayoutPath = value; }
		}

		[Castle.Serialization.Attribute("EditorHide")]
		public string MainTextPath
		{
			get{ return layout.MainTextPath; }
			set{ layout.MainTextPath = value; }
		}

		[Castle.Serialization.Attribute("EditorHide")]
		public string EtcTextPath
		{
			get{ return layout.EtcTextPath; }
			set{ layout.EtcTextPath = value; }
		}

		[XmlIgnore]
		public dtSourceManager MainTextManager{ get{ return layout.MainTextManager; } }

		[XmlIgnore]
		public dtSourceManager EtcTextManager{ get{ return layout.EtcTextManager; } }

		public override void Dispose()
		{
			layout.Dispose();
		}


		public virtual void loadTextSource()
		{
			layout.loadTextSource();
		}
		
		public virtual void unloadTextSource()
		{
			layout.unloadTextSource();
		}

		protected virtual void loadUI()
		{
		}

		

		public void destroyTopWindow()
		{
			layout.destroyTopWindow();
		}

		public void destroyTopWindows()
		{
			destroyTopWindow();
		}


		// ------------------------------------
		// Animation Controller Methods
		// ------------------------------------


		[XmlIgnore]
		public bool AutoPlay{
			// Reads the first scene that has an AnimationController; false when none does. The
			// setter ignores the value.
			get{ 
				for ( int i = 0; i < Sim.SimScenes.Count; i++ )
				{
					if( Sim.SimScenes[i].AnimationController != null ) return Sim.SimScenes[i].AnimationController.playOnStart;
				}
				return false;
			}
			set{}
		}

		[XmlIgnore]
		public bool Loop{ 
			get{ 
				for ( int i = 0; i < Sim.SimScenes.Count; i++ )
				{
					if( Sim.SimScenes[i].AnimationController != null ) return Sim.SimScenes[i].AnimationController.loopAnimation;
				}
				return false;
			}
			set{}
		}

		[XmlIgnore]
		public bool PlayAll{ 
			get{  return playAll; }
			// Read-only in practice: assigning throws.
			set{ throw new Exception( "SimWidget.PlayAll cannot be set." ); }
		}

		[XmlIgnore]
		public cuiAnimatedTexturedWindow.AnimationState State{ 
			// Same first-controller rule as AutoPlay; STOPPED when no scene has a controller.
			get{ 
				for ( int i = 0; i < Sim.SimScenes.Count; i++ )
				{
					if( Sim.SimScenes[i].AnimationController != null ) return Sim.SimScenes[i].AnimationController.State;
				}
				return cuiAnimatedTexturedWindow.AnimationState.STOPPED;
			}
			set{}
		}

		ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
		[XmlIgnore]
		public ObservableEvent onAnimationLoopDelegate { get{ return _onAnimationLoopDelegate;} set{ _onAnimationLoopDelegate = value; } }

		ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _OnAnimationStateChange = new ObservableEvent< AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
		[XmlIgnore]
		public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange{ get{ return _OnAnimationStateChange; } set{ _OnAnimationStateChange = value; } }

		ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
		[XmlIgnore]
		public ObservableEvent<AnimationController, string> OnStop { get{ return _onStop;} set{ _onStop = value; } }

		ObservableEvent _OnFinishPlayingAllStates = new ObservableEvent();
		[XmlIgnore]
		public ObservableEvent OnFinishPlayingAllStates { get{ return _OnFinishPlayingAllStates;} set{ _OnFinishPlayingAllStates = value; } }

		void broadcast_onFinishPlayingAllStates( ObservableEventBase e ) { _OnFinishPlayingAllStates.fire(); }
		void broadcast_onAnimationLoopDelegate( ObservableEventBase e ) { _onAnimationLoopDelegate.fire(); }
		/// <summary>
		/// Re-fires with this widget, not the scene's controller, as sender. A STOPPED state also
		/// fires OnStop, so listeners of both see a stop twice.
		/// </summary>
		void broadcast_OnAnimationStateChange( AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state )
		{ 
			_OnAnimationStateChange.fire( this, animationName, state );
			if ( state == cuiAnimatedTexturedWindow.AnimationState.STOPPED ) _onStop.fire( this, animationName );
		}

		public float Progress{
			get{ 
				// Only the first scene's progress is reported; 0 when there is no Sim or no scene.
				if( Sim != null && Sim.SimScenes != null && Sim.SimScenes.Count > 0 ) return Sim.SimScenes[0].Progress;
				return 0f;
			}
		}
		
		/// <summary>
		/// A non-empty name first loads that state in all scenes. Every scene then plays its
		/// current state, so playAnimation's empty name just plays whatever is loaded.
		/// </summary>
		public void play( string simStateName )
		{
			Debug.LogWarning( "SimWidget.play: " + simStateName );
			if( simStateName != string.Empty ) loadState( simStateName );
			for ( int i = 0; i < Sim.SimScenes.Count; i++ )
			{
				Sim.SimScenes[i].play( string.Empty );
			}
		}

		/// <summary>
		/// The animation argument is ignored; every scene is paused.
		/// </summary>
		public void pause( string animation )
		{
			for ( int i = 0; i < Sim.SimScenes.Count; i++ )
			{
				Sim.SimScenes[i].pause( string.Empty );
			}
		}

		/// <summary>
		/// The animation argument is ignored; every scene is stopped.
		/// </summary>
		public void stop( string animation )
		{
			Debug.LogWarning( "SimWidget.stop" );
			for ( int i = 0; i < Sim.SimScenes.Count; i++ )
			{
				Sim.SimScenes[i].stop( string.Empty );
			}
		}

		/// <summary>
		/// Restarts playback by stopping and then playing each scene in turn.
		/// </summary>
		public void reset()
		{
			for ( int i = 0; i < Sim.SimScenes.Count; i++ )
			{
				Sim.SimScenes[i].stop( string.Empty );
				Sim.SimScenes[i].play( string.Empty );
			}
		}

		
		[XmlIgnore]
		public CyleTia.Sim.Sim Sim
		{
			get{ return sim; }
			set{ sim = value; }
		}

		iLayoutContainer layoutContainer;
		[XmlIgnore]
		public iLayoutContainer LayoutContainer
		{
			get{ return layoutContainer; }
			set{ layoutContainer = value; }
		}
		
		
		[XmlIgnore]
		public int LayoutContainerXMLParent{ get{ return 4; } }

		/// <summary>
		/// Layouts of this widget are hosted by a ContainerModel.
		/// </summary>
		[XmlIgnore]
		public Type LayoutContainerType{ get{ return typeof( ContainerModel ); } }
	}
}
