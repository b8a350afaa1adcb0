/*
 * Turns a Unity GameObject that carries a legacy Animation component into a cui window, lists its
 * clips and plays them one clip at a time. When the window's object changes, HandleOnObjectChange
 * records the start pose and rebuilds Animations and AnimationStates from the component. Each name
 * added to Animations appends one stop, play and pause event slot, so those three lists share an
 * index with the clip list. play() picks a clip state, sets its speed, wrap mode and start time,
 * then hooks playAnim onto the window manager's per-frame update, which notices the end of the
 * clip and advances, loops or stops. Each state change is followed by send_OnAnimationStateChange,
 * which fires the general events and the per-clip event at currentAnimation. The second class adds
 * an orthographic anchor and forwards the anchored-window interface to the base window.
 */
using UnityEngine;
using System.Collections.Generic;

using Castle;
using Castle.Generics;

namespace Castle
{

	public class cuiAnimatedGameObjectWindow : cuiGameObjectWindow, AnimationController, AnimationController_v2
	{
		#region public interface
  
		//----------------------
		// Events: (from Animation Controller interface)
		//----------------------
		public new event Defines.BasicWindowDelegate	onPlay;
		/// <summary>
		/// These hide the base window's events of the same names. onPlay is raised by play, onPause
		/// by pause, and onStop by send_OnAnimationStateChange on entering STOPPED, each with a
		/// null argument.
		/// </summary>
		public new event Defines.BasicWindowDelegate	onPause;
		public new event Defines.BasicWindowDelegate	onStop;
		
		//----------------------
		// Properties: (from Animation Controller interface)
		//----------------------
		public Castle.Generics.ObservedList<string> Animations
		{
			get
			{
				return this.animations;
			}
			// Swapping the list also moves the Added subscription, so only the current list
			// appends event slots. The per-clip events are then rebuilt with one slot per existing
			// entry, because entries already in value never raised Added. For example, assigning a
			// three-name list leaves three slots in each event list.
			set
			{
				this.animations.Added -= this.AddedAnimation;
				this.animations = value;
				this.animations.Added += this.AddedAnimation;
				// Clearing drops every subscriber that was attached to the old per-clip events.
				this.OnStop_v2.Clear();
				this.OnPlay.Clear();
				this.OnPause.Clear();
				for(int i = 0; i < this.animations.Count; i++)
				{
					this.OnStop_v2.Add( new ObservableEvent<AnimationController_v2>());
					this.OnPlay.Add( new ObservableEvent<AnimationController_v2>());
					this.OnPause.Add( new ObservableEvent<AnimationController_v2>());
				}
			}
		}
		
		/// <summary>
		/// Index shared by Animations, AnimationStates and the three per-clip event lists.
		/// play(AnimationState) updates it whenever the state is found in AnimationStates. The
		/// setter does no range check.
		/// </summary>
		public int 
		CurrentAnimation
		{
			set
			{
				this.currentAnimation = value;
			}
			get
			{
				return this.currentAnimation;
			}
		}
	
		/// <summary>
		/// One event per clip, indexed like Animations. Assigning a list here replaces it as given,
		/// without the per-clip rebuild that the Animations setter does.
		/// </summary>
		public List<ObservableEvent<AnimationController_v2>>
		OnStop_v2 // called when an animation stops
		{
			get
			{
				return this.onStop_v2;
			}
			set
			{
				this.onStop_v2 = value;
			}
		}
		
		public List<ObservableEvent<AnimationController_v2>>
		OnPlay	// called when an animation starts playing
		{
			get
			{
				return this.onPlay_v2;
			}
			set
			{
				this.onPlay_v2 = value;
			}
		}
		
		public List<ObservableEvent<AnimationController_v2>>
		OnPause // called when an animation is paused
		{
			get
			{
				return this.onPause_v2;
			}
			set
			{
				this.onPause_v2 = value;
			}
		}
		
		/// <summary>
		/// When true, showing the window plays the clip at CurrentAnimation (see PlayOnAwake).
		/// </summary>
		public bool 
		AutoPlay
		{
			set
			{
				this.autoPlay = value;
			}
			get
			{
				return this.autoPlay;
			}
		}
		
		/// <summary>
		/// When true, playAnim chains clips in AnimationStates order and Progress is measured
		/// across all clips.
		/// </summary>
		public bool 
		PlayAll
		{
			set
			{
				this._playAll = value;
			}
			get
			{
				return this._playAll;
			}
		}
		
		/// <summary>
		/// Chooses WrapMode.Loop or ClampForever in play. In PlayAll mode it also wraps from the
		/// last clip back to the first.
		/// </summary>
		public bool 
		Loop
		{
			set
			{
				this.loop = value;
			}
			get
			{
				return this.loop;
			}
		}

		/// <summary>
		/// Written to the clip state's speed on every play, which is also how a paused clip (speed
		/// 0) resumes. The default is 1.
		/// </summary>
		public float
		SpeedMagnitude
		{
			set
			{
				this.speedMagnitude = value;
			}
			get
			{
				return this.speedMagnitude;
			}
		}
		 
		/// <summary>
		/// Assigned directly to AnimationState.time as the point where playback starts, and
		/// subtracted as an offset in single-clip Progress.
		/// </summary>
		public float 
		PlayDelayMS
		{
			set
			{
				this.playDelayMS = value;
			}
			get
			{
				return this.playDelayMS;
			}
		}

		public virtual cuiAnimatedTexturedWindow.AnimationState 
		State
		{
			get
			{
				return this.state;
			}
		}
		
		protected void send_OnAnimationStateChange()
		{
			// Both listener sets get the same window, resource path and state. The per-state
			// branches below then index the per-clip lists by currentAnimation, so a slot must
			// exist at that index.
			this.OnAnimationStateChange.fire(this, this.ResourcePath, this.State);
			this.OnAnimationStateChange_v2.fire(this, this.ResourcePath, this.State);

			if( this.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
			{
				if(this.onStop != null)
				{
					this.onStop(null);
				}
				
				this.OnStop.fire(this, this.ResourcePath);
				this.OnStop_v2[this.currentAnimation].fire(this);
			}
			else if(this.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
			{
				this.OnPlay[this.currentAnimation].fire(this);
			}
			else if(this.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED)
			{
				this.OnPause[this.currentAnimation].fire(this);
			}
		}
		
		//----------------------
		// Constructors: make instances of this type of cuiWindow via these functions only
		//----------------------
		public static cuiAnimatedGameObjectWindow 
		makeAnimatedGameObjectWindow( cuiWindow parent, string prefabResource, string name = "" )
		{
			// Construction is handed to cuiAnimatedPerspectiveGameObjectWindow's factory, and its
			// result is returned as is.
			cuiAnimatedGameObjectWindow anim = null;
			anim =cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, prefabResource, name); // mend: the name was dropped (a layout window could not be found by name)
			return anim;
		}
	
		public static cuiAnimatedGameObjectWindow 
		makeAnimatedGameObjectWindow( cuiWindow parent, GameObject gameObject, string name = "" )
		{
			cuiAnimatedGameObjectWindow anim = null;
			anim =cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, gameObject, name); // mend: the name was dropped
			return anim;
		}
		#endregion
		////////////////////////////
        #region private interface
		//----------------------
		// Members:
		//----------------------
		private int currentAnimation;
		private bool autoPlay;
		private bool _playAll;
		private bool loop;
		private float playDelayMS;
		/// <summary>
		/// Copy of the object last passed to HandleOnObjectChange, null included.
		/// waitFrameBeforeDisable samples its Animation component.
		/// </summary>
		private GameObject gObject;
		/// <summary>
		/// World position and rotation captured when a non-null object arrives. resetPose restores
		/// them.
		/// </summary>
		protected Pose startPose;
		/// <summary>
		/// Clip state being played. playAnim and Progress read it, and play replaces it.
		/// </summary>
		private AnimationState currentAnimationState;
		private Castle.Generics.ObservedList<string> animations = new Castle.Generics.ObservedList<string>();
		/// <summary>
		/// Filled alongside Animations by getAllAnimations, in the component's enumeration order.
		/// </summary>
		protected List<AnimationState> AnimationStates = new List<AnimationState>();
		private List<ObservableEvent<AnimationController_v2>> onStop_v2 = new List<ObservableEvent<AnimationController_v2>>();
		private List<ObservableEvent<AnimationController_v2>> onPlay_v2 = new List<ObservableEvent<AnimationController_v2>>();
		private List<ObservableEvent<AnimationController_v2>> onPause_v2 = new List<ObservableEvent<AnimationController_v2>>();
		private float speedMagnitude = 1f;
		/// <summary>
		/// Starts STOPPED. It is changed only by play, pause, stop and the end handling in
		/// playAnim.
		/// </summary>
		protected cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
		private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
		private ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange_v2 = new ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState>();
		private ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
		/// <summary>
		/// Fired by playAnim each time a single clip reaches its end, and when PlayAll with Loop
		/// moves on to the next clip.
		/// </summary>
		private ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();

		//----------------------
		// Constructor:
		//----------------------
		protected
		cuiAnimatedGameObjectWindow( cuiWindow parent, GameObject gameObject, string name = "")
		: base( parent, gameObject, name )
		{
			// Each new or replaced object rebuilds the clip lists, and showing the window can
			// trigger AutoPlay.
			this.OnObjectChange += HandleOnObjectChange;
			this.onWindowShowEvent.onFire += HandleOnWindowShowEvent;
			this.animations.Added += this.AddedAnimation;
			// The first pose is deferred to the next frame update, and only when a window manager
			// exists at construction.
			if (cuiWindowManager_Unity.get() != null)
				cuiWindowManager_Unity.get().OnNextFrameUpdate += this.waitFrameBeforeDisable;
		}

		//----------------------
		// Functions:
		//----------------------
		void waitFrameBeforeDisable()
		{
			// Shows the current clip's frame at PlayDelayMS without playing it. The state is
			// enabled, sampled onto the object and disabled again. The show handler then runs so
			// AutoPlay can start. Any exception is logged and swallowed.
			try
			{
				if (this.AnimationStates.Count > 0 && this.AnimationStates[CurrentAnimation] != null)
				{
					this.AnimationStates[CurrentAnimation].time = this.playDelayMS;
					this.AnimationStates[CurrentAnimation].enabled = true;
					this.gObject.GetComponent<Animation>().Sample();
					this.AnimationStates[CurrentAnimation].enabled = false;
				}

				this.HandleOnWindowShowEvent(null);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message + ": " + e.StackTrace);
			}
		}
				
		/// <summary>
		/// The name is ignored. Each addition appends one slot to each per-clip event list, keeping
		/// them the same length as Animations.
		/// </summary>
		void AddedAnimation(string name)
		{
			this.OnStop_v2.Add( new ObservableEvent<AnimationController_v2>());
			this.OnPlay.Add( new ObservableEvent<AnimationController_v2>());
			this.OnPause.Add( new ObservableEvent<AnimationController_v2>());
		}
		
		/// <summary>
		/// The sender is ignored. Playback starts only while WindowShow is true.
		/// </summary>
		void
		HandleOnWindowShowEvent(ObservableEventBase sender)
		{
			if(WindowShow == true)
			{
				this.PlayOnAwake();
			}
		}
		
		protected virtual void 
		HandleOnObjectChange(cuiWindow sender, GameObject gameObject)
		{ 
			// A null object skips pose capture and the clip rebuild, but gObject is still set to
			// null.
			if(gameObject != null)
			{
				startPose = new Pose(gameObject.transform);
				getAllAnimations(gameObject);
			}
			gObject=gameObject;
		}
		
		void PlayOnAwake()
		{
			// Nothing plays until at least one clip name is known.
			if(this.AutoPlay == true && this.Animations.Count > 0)
			{
				this.play(Animations[CurrentAnimation]);
			}
		}
		
		public void Play(int anim = 0)
		{
			// Indexes at or beyond Animations.Count are ignored.
			if(anim < Animations.Count)
				play(Animations[anim]);
		}
		
		/// <summary>
		/// Stops playback and turns off playAutomatically so the component never starts on its own.
		/// It then refills Animations and AnimationStates together, one entry per clip state. Each
		/// Add on Animations raises Added and appends event slots. An object without an Animation
		/// component leaves both lists unchanged.
		/// </summary>
		void getAllAnimations(GameObject go)
		{
			if(go.GetComponent<Animation>() != null)
			{				
				go.GetComponent<Animation>().Stop();
				go.GetComponent<Animation>().playAutomatically = false;
				Animations.Clear();
				AnimationStates.Clear();

				foreach(AnimationState animState in go.GetComponent<Animation>())
				{
					this.Animations.Add( animState.name);
					AnimationStates.Add(animState);
				}
				
				// Applies the stopped states to the object so it shows a sampled pose.
				go.GetComponent<Animation>().Sample();
			}
		}
		//
		// if the resource path is not empty and it is a valid path to a prefab resource then 
		// the window loads the prefab, instantiates it with its renderers disabled and uses it as its game object
		//
		protected override void
		applyResourcePath(string path)
		{
			// The check reads the ResourcePath property, while the log messages print the path
			// argument.
			if( ResourcePath != string.Empty)
			{  
				try
				{
					var tmpObject = (GameObject) Resources.Load(Castle.Utilities.UnityPaths.getResourcePathFrom( ResourcePath ), typeof(GameObject)); 
					if(tmpObject != null)
					{
						var resourceClone = (GameObject)UnityEngine.Object.Instantiate(tmpObject);
						// The clone starts with every child renderer disabled.
						this.renderers = resourceClone.GetComponentsInChildren<Renderer>();
						for(int i=0; i < renderers.Length; i++)
						{ renderers[i].enabled=false; }
						// The prefab transform is recorded only while prefabScale is still zero,
						// so a scale that is already set is kept.
						if(prefabScale == Vector3.zero)
						{
							prefabPos = resourceClone.transform.localPosition;
							prefabRotation = resourceClone.transform.eulerAngles;
							prefabScale = resourceClone.transform.localScale;
						}
						
						this.setGameObject(resourceClone);
						// Marks the game object as one this window created from a resource, not
						// one that was injected.
						selfInstantiatedObject = true;
					}
					else
					{	
						Debug.LogError ("cuiGameObjectWindow could not instantiate prefab at path: " + path);
					}
				}
				catch(System.Exception e)
				{
					Debug.LogError ("Exception - cuiGameObjectWindow.applyResourcePath - cuiGameObjectWindow could not instantiate prefab at path: " + path + "\n\n message: " + e.Message );
				}
			}
			else
			{		// the game object window can still be valid with an empty path; in this case the empty path is sent when setGameObject is explicitly called to inject an existing game object
				setGameObject(null); 
				selfInstantiatedObject = false;
			}
		}
		
		/// <summary>
		/// Only world position and rotation are restored; scale is left as it is.
		/// </summary>
		void resetPose(){
			if(UnityGameObject != null){
				UnityGameObject.transform.position = startPose.position;
				UnityGameObject.transform.rotation = startPose.rotation;
			}
		}
		
		public float
		Progress
		{
			get
			{
				// Single-clip mode gives (time - PlayDelayMS) / (length - PlayDelayMS). For
				// example, with length 2, delay 0.5 and time 1.0, forward speed gives 0.5/1.5 ≈
				// 0.33. A negative speed gives (1.5 - 0.5)/1.5 ≈ 0.67.
				if(this.PlayAll == false)
				{
					if(this.currentAnimationState != null)
					{
						float length= this.currentAnimationState.length - this.PlayDelayMS;
						
						if(this.currentAnimationState.speed >= 0) // mend: a paused state (speed 0) read as played backwards
							return (currentAnimationState.time - this.PlayDelayMS) /length;
						else
							return	(length - (currentAnimationState.time - this.PlayDelayMS)) / length;
					}
					else
					{
						return 0.0f;
					}
				}
				else
				{
					// PlayAll mode divides by the sum of all clip lengths and ignores PlayDelayMS.
					// Going forward, it counts the full length of the clips before the current one
					// plus its elapsed time. At speed ≤ 0, it counts the time left in the current
					// clip plus the full length of the later clips. For example, with lengths 1, 2
					// and 3, the second clip current and time 0.5, forward gives (1 + 0.5)/6 =
					// 0.25 and reverse gives (1.5 + 3)/6 = 0.75.
					float length = 0;
					float p = 0;
					
					if(this.currentAnimationState == null)
						return 0.0f;
					
					// Before the current clip is reached, this flag decides whether earlier clips
					// are counted. A forward speed counts them and a reverse speed skips them. At
					// the current clip it flips so that later clips get the opposite treatment.
					bool reverse = currentAnimationState.speed > 0;
					
					for(int i=0; i < this.AnimationStates.Count; i++)
					{
						length += this.AnimationStates[i].length;
						
						
						if(this.currentAnimationState == this.AnimationStates[i])
						{	
							if(currentAnimationState.speed > 0)
							{
								reverse = false;
								p += currentAnimationState.time; 
							}
							else
							{
								reverse = true;
								p += currentAnimationState.length - currentAnimationState.time;
							}
						}
						else if(reverse == true)
						{
							p += this.AnimationStates[i].length;
						}
						
					}
					
					return p / length;
				}
			}
		}
		
		
		public void 
		play(string animation = "")
		{
			// Nothing happens without a game object.
			if(unityGameObject != null)
			{
				
				// An empty or null name falls back to the clip at CurrentAnimation. The
				// component's indexer looks up any other name, and an unknown name yields no
				// state.
				if(animation == string.Empty || animation == null)
				{
					if(Animations.Count > 0)
						this.currentAnimationState = this.unityGameObject.GetComponent<Animation>()[Animations[CurrentAnimation]];
					else
					{
						Debug.LogError(this.Name + ".play(string animation) error. No animation defined");
						return;
					}					
				}
				else
				{
					this.currentAnimationState =this.unityGameObject.GetComponent<Animation>()[animation];
				}
				
				play(this.currentAnimationState);
			}
		}

		protected void
		play(AnimationState animState)
		{
			// currentAnimationState is replaced even when animState is null. In that case nothing
			// plays, and State and events stay as they were.
			if(this.unityGameObject != null)
			{
				this.currentAnimationState = animState;
				
				if(this.currentAnimationState != null)
				{
					int stateIndex = this.AnimationStates.IndexOf(animState);
					if(stateIndex >= 0)
						this.currentAnimation = stateIndex;
					
					try
					{
						// Restores the speed for clips that pause left at 0.
						this.currentAnimationState.speed = this.speedMagnitude;
						
						if(this.Loop)
						{
							this.currentAnimationState.wrapMode = WrapMode.Loop;
						}
						else
						{
							this.currentAnimationState.wrapMode = WrapMode.ClampForever;	
                        }

                        Debug.Log(unityGameObject.GetComponent<Animation>());
                      
						if(this.state != cuiAnimatedTexturedWindow.AnimationState.PAUSED) currentAnimationState.time = this.PlayDelayMS; // mend: a play from PAUSED went back to the start
                        // Unity's Animation.Play(name) with its default mode stops other clips in
                        // the same layer.
                        this.unityGameObject.GetComponent<Animation>().Play(this.currentAnimationState.name);
						
						if(cuiWindowManager_Unity.get() != null)
						{
							// Hooks per-frame end detection. Without a window manager the clip
							// still plays, but the end of the clip is never handled.
							cuiWindowManager_Unity.get().OnUpdate += this.playAnim;
						}
						else
						{
							Debug.LogWarning("Warning: Cannot Play Animation. No WindowManagerDefined");
						}
						
						// State is set before the callbacks so that listeners see PLAYING.
						this.state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
						
						if(this.onPlay != null)
						{
							this.onPlay(null);
						}
						
						this.send_OnAnimationStateChange();
					}
					catch(System.Exception e)
					{
						Debug.LogError(string.Format(this.Name + ".play({0}) error. ", animState.name));
						Debug.LogException(e);
					}
				}
			}
		}
		
		
		//-----------------------------
		//	AnimationController: Properties
		//-----------------------------
		public Castle.Generics.ObservableEvent
		<
			AnimationController,
			string,
			cuiAnimatedTexturedWindow.AnimationState
		>
		OnAnimationStateChange
		{
			get
			{
				return this._onAnimationStateChange;
			}
			set
			{
				this._onAnimationStateChange = value;
			}
		}
		
		public Castle.Generics.ObservableEvent
		<
			AnimationController_v2,
			string,
			cuiAnimatedTexturedWindow.AnimationState
		>
		OnAnimationStateChange_v2
		{
			get
			{
				return this._onAnimationStateChange_v2;
			}
			set
			{
				this._onAnimationStateChange_v2 = value;
			}
		}
		
		public Castle.Generics.ObservableEvent
		<
			AnimationController,
			string 
		>
		OnStop
		{
			get
			{
				return this._onStop;
			}
			set
			{
				this._onStop = value;
			}
		}
		
		public ObservableEvent onAnimationLoopDelegate
		{
			get
			{
				return this._onAnimationLoopDelegate;
			}
			set
			{
				this._onAnimationLoopDelegate = value;
			}
		}
		
		/// <summary>
		/// Runs every frame while hooked. A clip counts as finished when its time reaches its
		/// length or the component reports that it is not playing.
		/// </summary>
		void playAnim()
		{
			if( show && this.currentAnimationState != null && this.UnityGameObject != null)
			{
				if( currentAnimationState.time >= currentAnimationState.length || !UnityGameObject.GetComponent<Animation>().isPlaying)
				{
					
					if(this.PlayAll)
					{
						// The position of the finished clip in AnimationStates chooses the next
						// clip.
						int index = AnimationStates.IndexOf(this.currentAnimationState);
						
						if(this.Loop)
						{
							// Wraps around, e.g. with three clips, index 2 goes to (2+1)%3 = 0.
							this.play(AnimationStates[(index+1)%this.Animations.Count]);
							this.onAnimationLoopDelegate.fire();
						}
						else if(index < this.Animations.Count-1)
						{
							this.play(this.AnimationStates[index+1]);
						}
						else
						{
							// After the last clip, with no Loop, the update hook is removed and
							// STOPPED is reported once.
							if(this.State != cuiAnimatedTexturedWindow.AnimationState.STOPPED)
							{
								cuiWindowManager_Unity.get().OnUpdate -= this.playAnim;
								this.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
								this.send_OnAnimationStateChange();
							}
						
							cuiWindowManager_Unity.get().OnUpdate -= this.playAnim;
						}
					}
					else
					{
						// Fires at every end of a single clip, whether or not it loops.
						this.onAnimationLoopDelegate.fire();
						
						if(this.Loop == false)
						{
							if(this.State != cuiAnimatedTexturedWindow.AnimationState.STOPPED)
							{
								cuiWindowManager_Unity.get().OnUpdate -= this.playAnim;
								this.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
								this.send_OnAnimationStateChange();
							}
							
							cuiWindowManager_Unity.get().OnUpdate -= this.playAnim;
						}
						else
						{
							// Keeps the time inside the clip, e.g. length 2 and time 2.1 become
							// 0.1.
							currentAnimationState.time = currentAnimationState.time % currentAnimationState.length;
						}
					}
				}
			}
			else
			{
				// A hidden window, or a missing state or object, removes the hook without changing
				// State or firing any event, so State stays PLAYING.
				cuiWindowManager_Unity.get().OnUpdate -= this.playAnim;
			}
		}
		
		public void
		pause(string animation)
		{
			// Acts only when the clip exists and the component is playing. The clip freezes at
			// speed 0 with its time kept, and play then resumes from there because the time reset
			// is skipped for PAUSED.
			if(this.UnityGameObject != null && this.UnityGameObject.GetComponent<Animation>().GetClip(animation) != null && this.UnityGameObject.GetComponent<Animation>().isPlaying)
			{
				this.UnityGameObject.GetComponent<Animation>()[animation].speed = 0.0f;
				
				this.state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;

				if(this.onPause != null)
				{
					this.onPause(null);
				}
				
				this.send_OnAnimationStateChange();
			}
		}
		
		public void 
		stop(string animation)
		{
			Debug.Log ("Stop");
			try
			{
				// Acts only on a known clip while the component is playing. Exceptions are logged
				// and swallowed.
				if(this.UnityGameObject != null && this.UnityGameObject.GetComponent<Animation>().GetClip(animation) != null  && this.UnityGameObject.GetComponent<Animation>().isPlaying)
				{
					this.UnityGameObject.GetComponent<Animation>().Stop(animation);
					this.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
					this.send_OnAnimationStateChange();
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message + "/n" + e.StackTrace);
			}
		}
		
		
		public void
		reset()
		{
			stopAll();
		}
		
		public void 
		playAll()
		{
			// Each call replaces currentAnimationState and CurrentAnimation, so the last name ends
			// up as the current clip.
			for(int i = 0; i < this.Animations.Count; i++)
			{
				play(this.Animations[i]);
			}	
		}
		
		public void 
		pauseAll()
		{	
			for(int i = 0; i < this.Animations.Count; i++)
			{
				pause(this.Animations[i]);
			}	
		}
		
		public void 
		stopAll()
		{
			for(int i = 0; i < this.Animations.Count; i++)
			{
				stop(this.Animations[i]);
			}	
		}
		
		/*
		//-------------------------------------
		// cuiOptionsMenu_Attributable functionality:
		//-------------------------------------
		*/
		public override List<cuiAttributePair>
		getWindowDataAttributes()
		{
			// Adds five playback attributes to the base window's list. setWindowDataAttributes
			// reads them back by key.
			List<cuiAttributePair> attrs = base.getWindowDataAttributes();
			attrs.Add( cuiFactory.makeAttr("AutoPlay", this.AutoPlay.ToString()));
			attrs.Add( cuiFactory.makeAttr("PlayAll", this.PlayAll.ToString()));
			attrs.Add( cuiFactory.makeAttr("Loop", this.Loop.ToString()));
			attrs.Add( cuiFactory.makeSpeedMagnitudeAttr(this.SpeedMagnitude));
			attrs.Add( cuiFactory.makePlayDelayMSAttr(this.PlayDelayMS));

			return attrs;
		}
		
		public override void
		setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			// Keys other than the five below are left to the base handling.
			base.setWindowDataAttributes(attributes);
			cuiAttributePair pair = null;
			
			for(int i = 0; i < attributes.Count; i++)
			{
				pair = attributes[i];
				
				switch(pair.Key)
				{
				case("AutoPlay"):
					// bool.Parse throws on text other than true or false (any case), and for
					// AutoPlay and PlayAll the exception leaves this method.
					this.AutoPlay = bool.Parse( pair.Value);
					break;
				case("PlayAll"):
					this.PlayAll = bool.Parse( pair.Value);
					break;
				case("Loop"):
					try
					{
						this.Loop = bool.Parse( pair.Value);
					}
					catch(System.Exception)
					{
						// Loop alone falls back to cuiFactory.parseBool when bool.Parse fails.
						this.Loop = cuiFactory.parseBool( pair.Value);
					}
					break;
				case("SpeedMagnitude"):
					this.SpeedMagnitude = cuiFactory.parseFloat( pair.Value);
					break;		
				case("PlayDelayMS"):
					this.PlayDelayMS = cuiFactory.parseFloat( pair.Value);
					break;
				}
			}
		}

		/// <summary>
		/// Value snapshot of a transform's world position and rotation, so later moves of the
		/// transform do not change it.
		/// </summary>
		public struct Pose
		{
			public Vector3 position;
			public Quaternion rotation;

			public Pose(Transform t)
			{
				position = t.position;
				rotation = t.rotation;
			}
		}
		#endregion
	}
	
	
	//------------------------
	// base like implementation
	//------------------------
	public class cuiAnimatedGameObjectWindow_Unity3D : cuiAnimatedGameObjectWindow,  cuiAnchoredGameObjectWindow
	{
		//----------------------
		// Members:
		//----------------------
		protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;
		
		//----------------------
		// Constructors:
		//----------------------
		public static cuiAnimatedGameObjectWindow_Unity3D 
		makeAnimatedGameObjectWindow_Unity3D( cuiWindow parent, string prefabResource, string name = "" )
		{
			// Builds the window without an object, then hands the prefab resource to PrefabPath.
			cuiAnimatedGameObjectWindow_Unity3D cgow = null;
			GameObject go = null;
			cgow = cuiAnimatedGameObjectWindow_Unity3D.makeAnimatedGameObjectWindow_Unity3D( parent, go, name );
			cgow.PrefabPath = prefabResource;
			return cgow;
		}
		
		public static cuiAnimatedGameObjectWindow_Unity3D
		makeAnimatedGameObjectWindow_Unity3D( cuiWindow parent, GameObject gameObject, string name = "" )
		{
			cuiAnimatedGameObjectWindow_Unity3D cgow = null;
			// Unlike the base factory, this one constructs the Unity3D type directly.
			cgow =  new cuiAnimatedGameObjectWindow_Unity3D( parent, gameObject, name );
			return cgow;
		}
		
		//----------------------
		// Constructor:
		//----------------------
		protected
		cuiAnimatedGameObjectWindow_Unity3D( cuiWindow parent, GameObject gameObject, string name = "")
		: base( parent, gameObject, name )
		{
			// The anchor is created with this window, which is already fully initialised by the
			// base constructor.
			anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
		}
		
		//----------------------
		// Properties:
		//----------------------
		public cuiWindowAnchor
		Anchor
		{
			get{ return this.anchor; }
		}
		
		//----------------------
		// Functions:
		//----------------------
		public override System.Type
		getUnityType()	// used for validation checking
		{
			// Reports the base animated type, not this subclass.
			return typeof(cuiAnimatedGameObjectWindow);
		}
		
		//
		// cuiWindow Interface
		//
		public cuiWindow
		getWindow()
		{
			return this;
		}
		
		//
		// cuiAnchoredWindow
		//
		public cuiAnchoredWindow 
		Parent
		{
			// Null when the parent is not an anchored window.
			get{ return (this.parent is cuiAnchoredWindow)?( cuiAnchoredWindow)this.parent:null; }
		}
		
		//
		// cuiAnchoredGameObjectWindow
		//
		UnityEngine.GameObject cuiAnchoredGameObjectWindow.UnityGameObject
		{
			// Each explicit member from here on only forwards to the same member on the base
			// window.
			get { return base.UnityGameObject; }
			set { base.UnityGameObject = value; }
		}
		
		Castle.Defines.AlignmentHorizontal cuiAnchoredGameObjectWindow.AlignHorz
		{
			get { return base.AlignHorz; }
			set { base.AlignHorz = value; }
		}
		
		Castle.Defines.AlignmentVertical cuiAnchoredGameObjectWindow.AlignVert
		{
			get { return base.AlignVert; }
			set { base.AlignVert = value; }
		}
		
		bool cuiAnchoredGameObjectWindow.CompressZAxis
		{
			get { return base.CompressZAxis; }
			set { base.CompressZAxis = value; }
		}
		
		bool cuiAnchoredGameObjectWindow.EnablePrefabTransform
		{ 
			get { return base.EnablePrefabTransform; }
			set { base.EnablePrefabTransform = value; }
		}
		event Castle.Defines.GameObjectWindowDelegate cuiAnchoredGameObjectWindow.OnObjectChange
		{
			add { base.OnObjectChange += value; }
			remove { base.OnObjectChange -= value;}
		}
		
		event Castle.Defines.AlignmentDelegate cuiAnchoredGameObjectWindow.OnAlignmentChange
		{
			add { base.OnAlignmentChange += value; }
			remove { base.OnAlignmentChange -= value;}
		}
		
		event Castle.Defines.BasicWindowDelegate cuiAnchoredGameObjectWindow.OnCompressZChange
		{
			add { base.OnCompressZChange += value; }
			remove { base.OnCompressZChange -= value;}
		}
		
		
		Castle.Units.Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return base.getScreenPos();
		}
		
		Castle.Generics.ObservableEvent<Castle.cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get { return base.onWindowShowEvent; }
			set { base.onWindowShowEvent = value; }
		}
		
		string cuiAnchoredWindow.Name
		{
			get { return base.Name; }
		}
		
		bool cuiAnchoredWindow.Show
		{
			get { return base.Show; }
		}
		
		bool cuiAnchoredWindow.WindowShow
		{
			get { return base.WindowShow; }
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add { base.OnParentEvent += value; }
			remove { base.OnParentEvent -= value; }
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add { base.OnSizeEvent += value; }
			remove { base.OnSizeEvent -= value; }
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add { base.OnPosEvent += value; }
			remove { base.OnPosEvent -= value; }
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add { base.OnScreenPosEvent += value; }
			remove { base.OnScreenPosEvent -= value; }
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add { base.OnRotEvent += value; }
			remove { base.OnRotEvent -= value; }
		}
		
		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add { base.OnShowEvent += value; }
			remove { base.OnShowEvent -= value; }
		}
		
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add { base.OnWindowOrderChange += value; }
			remove { base.OnWindowOrderChange -= value; }
		}
		
		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add { base.OnUpdateEvent += value; }
			remove { base.OnUpdateEvent -= value; }
		}
		
		
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add { base.OnNameEvent += value; }
			remove { base.OnNameEvent -= value; }
		}
		
		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add { base.onWindowFocus += value; }
			remove { base.onWindowFocus -= value; }
		}
		
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add { base.OnWindowManagerChange += value; }
			remove { base.OnWindowManagerChange -= value; }
		}
	}
}
