/*
 * An abstract window base that adds a play/pause/stop state machine on top of a textured window,
 * and leaves the actual animation work to subclasses through the apply hooks. The public
 * transition methods check the current state, update it, call the matching hook and then fire
 * OnAnimationStateChange. Hiding the window pauses playback, and showing it starts playback when
 * AutoPlay is set. Setting a texture path runs that visibility check again. Loop, state, speed and
 * autoplay settings round-trip through attribute lists, and reading them back goes through the
 * same setters and transition methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Units;
using static Castle.Defines;

namespace Castle
{
    
    public abstract class cuiAnimatedTexturedWindow : cuiTexturedWindow, AnimationController
    {
        public enum AnimationState { PLAYING, PAUSED, STOPPED};
        /// <summary>
        /// Listeners receive the controller, its ResourcePath and the new state after each
        /// successful transition.
        /// </summary>
        private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        private ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
        private ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
        public event Defines.OnLoopStateChangeDelegate OnLoopStateChange;
        protected bool loop;
        protected bool autoPlay;
        private bool playAll;
		
        public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange
        {
        	get{ return _onAnimationStateChange;}
        	set{ _onAnimationStateChange = value;}
        }
        
		public ObservableEvent<AnimationController, string> OnStop {
			get{ return _onStop;}
			set{ _onStop = value;}
		}
		
        public ObservableEvent onAnimationLoopDelegate
        {
        	get{return _onAnimationLoopDelegate;}
        	set{_onAnimationLoopDelegate = value;}
        }
		
        protected cuiAnimatedTexturedWindow(cuiWindow parent, string name) : 
				base (parent, name, string.Empty)
        {
			// This subscription ties playback to visibility: a hide pauses a playing animation,
			// and a show plays only when AutoPlay is set.
			onWindowShowEvent += HandleOnShowEvent;	
		}
		
		void HandleOnShowEvent (cuiWindow sender, bool show)
		{
			if(!show)
			{
				pause (string.Empty);
			}
			if(show && AutoPlay)
			{
				play (string.Empty);
			}
		}
		
		public override void setTexturePath (string path)
		{
			base.setTexturePath (path);
			// Re-applies the visibility rule after a new texture is set, so a visible AutoPlay
			// window starts playing it.
			HandleOnShowEvent(this, WindowShow);
		}
		public virtual float Progress {
			get {
				// The base class always reports 0.
				return 0;
			}
		}
        
		public void play(string animation = "")
        {
			// A call while already PLAYING does nothing, so applyPlay and the event run only on a
			// real transition.
			if(State == AnimationState.STOPPED || State == AnimationState.PAUSED)
			{
				state = AnimationState.PLAYING;
				applyPlay();
		        if (OnAnimationStateChange != null) OnAnimationStateChange.fire(this, ResourcePath, state);
			}
		}
		
		public void pause(string animation = "")
        {
			// Only PLAYING can be paused, so pausing a STOPPED window leaves it STOPPED.
			if(State == AnimationState.PLAYING)
			{
				state = AnimationState.PAUSED;
				applyPause();
        	    if (OnAnimationStateChange != null) OnAnimationStateChange.fire(this, ResourcePath, state);
			}
		}
		
		public void stop(string animation = "")
        {
			if(State == AnimationState.PLAYING || State == AnimationState.PAUSED)
			{
				state = AnimationState.STOPPED;
				applyStop();
        	    // OnStop fires only together with the state-change event, and only when that event
        	    // object is non-null.
        	    if (OnAnimationStateChange != null)
        	    {
        	    	OnAnimationStateChange.fire(this, ResourcePath, state);
        	    	OnStop.fire(this, ResourcePath);
        	    }
			}
		}

        /// <summary>
        /// Fires both the state-change event and OnStop with the current state, for subclasses that
        /// change state on their own.
        /// </summary>
        protected void send_OnAnimationStateChange()
        {
            // Communicate the state change up the chain
            if (OnAnimationStateChange != null) OnAnimationStateChange.fire(this, ResourcePath, state);
            if (OnStop != null) OnStop.fire(this, ResourcePath);
        }

        public void reset()
        {
            // Only the hook runs here: the state is left unchanged and no event fires.
            applyReset();
        }

        protected abstract void applyPlay();
        protected abstract void applyPause();
        protected abstract void applyStop();
        protected abstract void applyReset();
        protected abstract void applyPlaySpeed();
        protected abstract void applyLoop(bool loop);
		
		private float playspeed =1;
        public virtual float Playspeed
        {
			get{ return playspeed;}
			set
			{
				// Rejects zero, negative and unchanged values, so applyPlaySpeed runs only for a
				// new positive speed. For example, setting 0 keeps the previous speed of 1.
				if(playspeed != value && value > 0)
				{
					playspeed = value;
					applyPlaySpeed();
				}
			}
		}
		
        protected AnimationState state = AnimationState.STOPPED;
		public virtual AnimationState State{ 
			get{ return state;}
		}
		
        public virtual bool Loop
        {
            get { return loop; }
            set
            {
                // Listeners are told before applyLoop runs, and both happen even when the value
                // has not changed.
                loop = value;
                if (OnLoopStateChange != null)
                    OnLoopStateChange(this, loop);
                applyLoop(loop);
            }
        }
		
        public virtual bool AutoPlay
        {
			get {return autoPlay;}
			set { autoPlay = value;
				  // Enabling AutoPlay starts playback at once, whether or not the window is shown.
				  if(autoPlay&&State!=AnimationState.PLAYING)
				  {
				  		play();
				  }
				 }
		}
		
		public bool PlayAll
        {
        	get{return playAll;}
        	set
        	{
        		// For true this only logs a warning; the field is never assigned, so PlayAll reads
        		// false.
        		if(value)
        		{
        			Debug.LogWarning(GetType()+" does not support PlayAll==True");
        		}
        	}
        }
		
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> attr = base.getWindowDataAttributes ();
			attr.Add(cuiFactory.makeLoopAttr(Loop));
			// The state is written as its enum name, which the case-insensitive comparison in
			// setWindowDataAttributes reads back.
			attr.Add(cuiFactory.makeAnimationStateAttr(State.ToString()));
			attr.Add(cuiFactory.makeAttr("Playspeed", Playspeed.ToString()));
			attr.Add(cuiFactory.makeAttr("AutoPlay", AutoPlay.ToString()));
			return attr;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair attr =null;
			// Entries apply in list order, each through its setter, so an AutoPlay entry can start
			// playback before a later AnimationState entry pauses or stops it.
			for (int i = 0; i < attributes.Count; i++) {
				attr = attributes[i];
				switch(attr.Key)
				{
				case "Loop":
					Loop = cuiFactory.parseBool(attr.Value);
					break;
				case "AutoPlay":
					// bool.Parse throws on any text other than true or false, unlike the factory
					// parser used for Loop.
					AutoPlay = bool.Parse(attr.Value);
					break;
				case "PlayAll":
					PlayAll = bool.Parse(attr.Value);
					break;
				case "AnimationState":
					if(attr.Value.Equals("Playing",StringComparison.OrdinalIgnoreCase))
					{
						play(string.Empty);
					}
					else if(attr.Value.Equals("Paused",StringComparison.OrdinalIgnoreCase))
					{
						pause(string.Empty);
					}
					else
					{
						// Any value other than Playing or Paused, including unknown text, stops
						// the animation.
						stop(string.Empty);
					}
					break;
				case "Playspeed":
					// float.Parse throws on malformed text, and a parsed value of 0 or less is
					// ignored by the Playspeed setter.
					Playspeed = float.Parse(attr.value);
					break;
				}
			}
		}
    }
}
