/*
 * Wraps a movie in a window with a first-frame still image and a play button, and forwards play,
 * pause, stop, reset, loop and speed requests to the inner movie window. Three children are built
 * in initSubWindows: the movie window filling the whole controller, the still image, and a 64x64
 * play button. draw shows or hides the still and the button from the movie's current state before
 * drawing. A left-button press inside the controller starts or pauses the movie. State changes and
 * movie-end events from the inner window are copied into this controller's state and re-sent to
 * its own listeners. FirstFrameResourcePath and ShowPlayButton are saved and restored as
 * window-data attributes.
 */
using System;
using System.Collections.Generic;

using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiMovieController: cuiAnimatedTexturedWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Inner window that plays the movie; State, Loop, getMovieSize and every apply* override
		/// read or change it.
		/// </summary>
		protected cuiMovieTexturedWindow movieWindow;
		protected cuiTexturedWindow playButton;
		/// <summary>
		/// Still-image overlay; its texture follows FirstFrameResourcePath.
		/// </summary>
		protected cuiTexturedWindow firstFrame;
		protected string firstFrameResourcePath;
		protected cuiWindowAnchor_Unity3DOrtho anchor;
		/// <summary>
		/// Requested play-button visibility; draw applies it only in the STOPPED and PAUSED states.
		/// </summary>
		private bool showPlayButton = true;
		
		#region Constructors
		/// <summary>
		/// The attributes argument is not read here; makeMovieController applies it after
		/// construction, and the movie starts with an empty resource path.
		/// </summary>
		protected cuiMovieController(cuiWindow parent, string name, List<cuiAttributePair> attributes) : 
			base (parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
			initSubWindows(name, string.Empty);
		}
		
		protected cuiMovieController (cuiWindow parent, string path, string name) : 
			base (parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho (this);
			initSubWindows (name, path);
		}
		#endregion
		
		#region Factory Methods
		public static void registerFactoryMethod()
		{
			// Layout data that names the type "cuiMovieController" is then built through
			// makeMovieController.
			cuiFactory.addMakeTypeFunction ("cuiMovieController", makeMovieController);
		}
		
		public static cuiMovieController makeMovieController
				(	string name = "", List<cuiAttributePair> attributes = null,
					List<cuiWindowDataType> children = null, cuiWindow parent = null)
		{
			cuiMovieController mvController = new cuiMovieController (parent, name, attributes);
			// A null list becomes an empty one, so the attribute loop in setWindowDataAttributes
			// has a list to walk.
			mvController.setWindowDataAttributes (attributes ?? new List<cuiAttributePair>());
			return mvController;
		}
		
		public static cuiMovieController makeMovieController (cuiWindow parent, string path, string name = "")
		{
			cuiMovieController movieController = null;
			movieController = new cuiMovieController (parent, path, name);
			return movieController;
		}
		#endregion
		
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attrs = base.getWindowDataAttributes ();
			// bool.ToString gives "True" or "False", and Boolean.Parse in setWindowDataAttributes
			// reads either back.
			attrs.Add (new cuiAttributePair ("FirstFrameResourcePath", firstFrameResourcePath));
			attrs.Add (new cuiAttributePair ("ShowPlayButton", ShowPlayButton.ToString()));
			return attrs;
		}
		
		public override cuiWindowDataType getWindowData ()
		{
			return getWindowData (movieWindow, playButton, firstFrame);
		}
		
		#region Drawing
		public override void draw()
		{
			if(movieWindow.State == cuiMovieTexturedWindow.MovieState.STOPPED)
			{
				playButton.Show = ShowPlayButton;
				// The still is shown only once a path has been set; the PAUSED branch leaves it
				// unchanged.
				if(firstFrame != null)
					firstFrame.Show = true && FirstFrameResourcePath != string.Empty;
			}
			else if(movieWindow.State == cuiMovieTexturedWindow.MovieState.PAUSED)
			{
				playButton.Show = ShowPlayButton;
			}
			else
			{
				// Any other state, such as PLAYING, hides both overlays so they do not cover the
				// movie.
				playButton.Show = false;
				if(firstFrame != null)
					firstFrame.Show = false;
			}
			// Visibility is settled before the base draw, so this frame already reflects the
			// current state.
			base.draw ();
		}
		
		public override AnimationState State
		{
			get
			{
				// Plain numeric enum cast, so MovieState and AnimationState values must line up
				// one for one.
				return (AnimationState)movieWindow.State;
			}
		}
		#endregion
		
		#region Getters/Setters/Abstracts/Overrides
		public override bool Loop 
		{
			get
			{
				return movieWindow.Loop;
			}
			set
			{
				movieWindow.Loop = value;
			}
		}
		
		public Vector2i getMovieSize ()
		{
			return movieWindow.getMovieSize ();
		}
		
		public string FirstFrameResourcePath 
		{
			get 
			{
				return firstFrameResourcePath;
			}
			set 
			{
				firstFrameResourcePath = value;
				if(firstFrame != null)
				{
					firstFrame.ResourcePath = firstFrameResourcePath;
				}
			}
		}
		
		public bool ShowPlayButton 
		{
			get 
			{
				return showPlayButton;
			}
			set 
			{
				showPlayButton = value;
				// A hidden button stays hidden even when this is set to true; draw shows it on the
				// next STOPPED or PAUSED frame.
				if(playButton != null && playButton.Show)
				{
					playButton.Show = showPlayButton;
				}
			}
		}
		#endregion
		
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			// The base attributes are applied first, then this class's two keys.
			base.setWindowDataAttributes (attributes);
			cuiAttributePair attr = null;
			for (int i = 0; i < attributes.Count; i++) { 
				attr = attributes[i];
				switch (attr.Key)
				{
					case "FirstFrameResourcePath":
						FirstFrameResourcePath = attr.Value;
						break;
					case "ShowPlayButton":
						// Boolean.Parse throws a FormatException on any text other than true or
						// false in any letter case.
						ShowPlayButton = Boolean.Parse(attr.Value);
						break;
				}
			}
		}
		
		#region cuiAnchoredWindow
		public cuiAnchoredWindow Parent 
		{
			get 
			{
				if(this.parent is cuiAnchoredWindow)
					return (cuiAnchoredWindow)parent;
				else
					return null;
			}
		}
		
		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}
		
		public cuiWindow getWindow ()
		{
			return this;
		}
		#endregion
		
		#region Protected Internal Methods
		private void initSubWindows(string name, string path)
		{
			// The child takes its name from the controller's Name property plus "_Movie", and the
			// resource path goes to this window.
			movieWindow = cuiMovieTexturedWindow.makeMovieTexturedWindow (this, path, Name + "_Movie");
			movieWindow.RelativePos = new Vector2f (0,0);
			movieWindow.RelativeSize = new Vector2f (1,1);
			// Both subscriptions feed this controller's state, so listeners here see changes made
			// inside the movie window.
			movieWindow.OnAnimationStateChange += propogateAnimationState;
			movieWindow.OnMovieEnd += handleMoveEnd;
			
			// Created with an empty path; the texture arrives later through
			// FirstFrameResourcePath.
			firstFrame = cuiTexturedWindow.makeTexturedWindow (this, string.Empty, "FirstFrame");
			firstFrame.UseRelativePos = true;
			firstFrame.RelativeSize = new Vector2f (1,1);
			firstFrame.RelativePos = new Vector2f (0,0);
			
			playButton = cuiTexturedWindow.makeTexturedWindow(this, "CastleResources/Textures/Play", "PlayButton");
			playButton.Size = new Vector2i (64,64);
			
			// Aligns the play button to the horizontal centre and vertical middle.
			cuiStylerAnchor ssa = new cuiStylerAnchor ();
			ssa.Target = playButton;
			ssa.Horizontal = Defines.AlignmentHorizontal.CENTER;
			ssa.Vertical = Defines.AlignmentVertical.MIDDLE;
		}
		
		private void handleMoveEnd(cuiWindow sender=null)
		{
			// The end of the movie counts as STOPPED, so draw shows the play button and the still
			// again.
			state = AnimationState.STOPPED;
			send_OnAnimationStateChange ();
		}
		
		private void propogateAnimationState(AnimationController sender, string animationName, AnimationState state)
		{
			// Copies the movie window's state into this controller's own state field before
			// notifying listeners.
			this.state = state;
			send_OnAnimationStateChange ();
		}
		#endregion
		
		#region Protected Overrides
		protected override void destroyThis()
		{
			base.destroyThis ();
			// The anchor is released after the base teardown.
			anchor.destroyAnchor ();
		}
		
		protected override void applyResourcePath (string path)
		{
			// The resource path goes only to the movie; nothing happens if the movie window does
			// not exist yet.
			if(movieWindow != null)
				movieWindow.setResourcePath (path);
		}
		
		public override System.Type getUnityType ()
		{
			return typeof(cuiMovieController);
		}
		
		/// <summary>
		/// The movie is never flipped on either axis.
		/// </summary>
		public bool getFlipHorizontal()
		{
			return false;
		}
		
		public bool getFlipVertical()
		{
			return false;
		}
		
		protected override void applyPlay ()
		{
			movieWindow.play (string.Empty);
		}
		
		protected override void applyPause ()
		{
			movieWindow.pause (string.Empty);
		}
		
		protected override void applyStop ()
		{
			movieWindow.stop (string.Empty);
		}
		
		protected override void applyReset ()
		{
			movieWindow.reset ();
		}
		
		protected override void applyLoop (bool loop)
		{
			movieWindow.Loop = loop;
		}
		
		protected override void applyPlaySpeed ()
		{
			movieWindow.Playspeed = Playspeed;
		}
		
		protected override void receiveMouseInput (cuiMouseEvent mouseEvent)
		{
			// The event is not marked as used, so windows handled after this one still receive the
			// same press.
			if(!mouseEvent.Used && containsScreenPos(mouseEvent.Pos))
			{
				if(mouseEvent.isButton (0, cuiMouseEvent.MouseState.PRESS))
				{
					// Press cycle: STOPPED → play, PLAYING → pause, PAUSED → play; other states
					// ignore the press.
					if(movieWindow.State == cuiMovieTexturedWindow.MovieState.STOPPED)
					{
						applyPlay ();
					}
					else if(movieWindow.State == cuiMovieTexturedWindow.MovieState.PLAYING)
					{
						applyPause ();
					}
					else if(movieWindow.State == cuiMovieTexturedWindow.MovieState.PAUSED)
					{
						applyPlay ();
					}
				}
			}
			// The base handler runs on every event, whether or not the press was inside.
			base.receiveMouseInput(mouseEvent);
		}
		
		#endregion
		
		#region cuiAnchoredWindow Explicit Implementation
		/// <summary>
		/// The explicit interface members below simply forward to the members this window inherits.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{return getScreenPos();}
		
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return onWindowShowEvent;
			}
			set
			{
				onWindowShowEvent = value;
			}
		}
		string cuiAnchoredWindow.Name
		{get{return Name;}}
		bool cuiAnchoredWindow.Show
		{get{return Show;}}
		bool cuiAnchoredWindow.WindowShow
		{get{return WindowShow;}}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add {OnParentEvent += value;}
			remove {OnParentEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add {OnSizeEvent += value;}
			remove {OnSizeEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add {OnPosEvent += value;}
			remove {OnPosEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add {OnScreenPosEvent += value;}
			remove {OnScreenPosEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add {OnRotEvent += value;}
			remove {OnRotEvent -= value;}
		}
		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add {OnShowEvent += value;}
			remove {OnShowEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add {OnWindowOrderChange += value;}
			remove {OnWindowOrderChange -= value;}
		}
		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add {OnUpdateEvent += value;}
			remove {OnUpdateEvent -= value;}
		}
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add {OnNameEvent += value;}
			remove {OnNameEvent -= value;}
		}
		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add {onWindowFocus += value;}
			remove {onWindowFocus -= value;}
		}
		
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add {OnWindowManagerChange += value;}
			remove {OnWindowManagerChange -= value;}
		}
		#endregion
	}

}
