/*
 * Abstract base for a window that plays a movie as its texture. The factories pick a concrete
 * subclass from Defines.UseCastleImpl and, for UNITY3D, from
 * Configuration.EnableMobileMoviePlugin. They return null for any other implementation. Showing
 * the window, or changing its texture while it is shown, starts loadFrameStart_Async.
 * loadFrameDONE_Async then re-queues itself on the window manager's next-frame event until its
 * counter runs out. At that point it reapplies loop and the current MovieState. Window data
 * attributes save and restore AudioPath and ResourcePoolSetting.
 */
using System;
using System.Collections.Generic;

using Castle.Units;

namespace Castle
{
	public abstract class cuiMovieTexturedWindow : cuiAnimatedTexturedWindow
	{
		public enum MovieState
		{
			PLAYING,
			PAUSED,
			STOPPED
		}
		
		public event Defines.BasicWindowDelegate OnMovieEnd;
		
		private string audioPath = string.Empty;
		private caResourcePoolSetting _ResourcePoolSetting = caResourcePoolSetting.SHARE_IN_POOL;
		
		#region Constructors
		protected cuiMovieTexturedWindow (cuiWindow parent, string name) : 
			base (parent, name)
		{
			onWindowShowEvent += OnWindowShow_LoadFrame;
		}
		
		protected cuiMovieTexturedWindow (cuiWindow parent, string path, string name) : 
			base (parent, name)
		{
			ResourcePath = path;
			onWindowShowEvent += OnWindowShow_LoadFrame;
			OnChangeTexture += OnChangeTexture_LoadFrame;
		}

		#endregion
		
		#region Factory Methods
		/// <summary>
		/// With no movie path given, an empty string is passed to the chosen subclass.
		/// </summary>
		public static cuiMovieTexturedWindow makeMovieTexturedWindow (cuiWindow parent)
		{
			cuiMovieTexturedWindow movieWindow = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
			{
				movieWindow = cuiMovieTexturedWindow_Unity.makeMovieTexturedWindow_Unity (parent, string.Empty);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				if( Configuration.EnableMobileMoviePlugin == true ) 
				{
					movieWindow = cuiMovieTexturedWindow_Theora.makeMovieTexturedWindow_Theora (parent, string.Empty, string.Empty);
				}
				else
				{
					movieWindow = cuiMovieTexturedWindow_Unity3D.makeMovieTexturedWindow_Unity3D (parent, string.Empty);
				}
			}
			return movieWindow;
		}
		
		public static cuiMovieTexturedWindow makeMovieTexturedWindow (cuiWindow parent, string movieTexture, string name="")
		{
			cuiMovieTexturedWindow movieWindow = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
			{
				movieWindow = cuiMovieTexturedWindow_Unity.makeMovieTexturedWindow_Unity (parent, movieTexture, name);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				if( Configuration.EnableMobileMoviePlugin == true ) 
				{
					movieWindow = cuiMovieTexturedWindow_Theora.makeMovieTexturedWindow_Theora (parent, movieTexture, name); // mend (castle_ui.md §5.3): the path was dropped
				}
				else
				{
					movieWindow = cuiMovieTexturedWindow_Unity3D.makeMovieTexturedWindow_Unity3D (parent, movieTexture, name); // mend (castle_ui.md §5.3): the path was dropped
				}
			}
			return movieWindow;
		}
		#endregion
		
		#region Movie Support
		protected void OnChangeTexture_LoadFrame()
		{
			if(WindowShow)
			{
				loadFrameStart_Async();
			}
		}

		protected void OnWindowShow_LoadFrame(cuiWindow w, bool show)
		{
			if(show)
			{
				loadFrameStart_Async();
			}
		}
		
		protected abstract void loadFrameStart_Async();
		
		//Waits a few frames for the texture assignment to complete, as it is done
		//asynchronously when the requested texture is not in the resource pool.
		protected int waitXFrame_loadFrameDONE_Async = 3;
		/// <summary>
		/// Trace from the default of 3: calls with 3, 2 and 1 each decrement and re-register. The
		/// fourth call sees 0, resets to 3 so the next load waits again, and then applies the
		/// state.
		/// </summary>
		protected virtual void loadFrameDONE_Async()
		{
			if(waitXFrame_loadFrameDONE_Async == 0)
			{
				waitXFrame_loadFrameDONE_Async = 3;
				applyLoop(loop); //Need to call this first because Movie.loop getter/setter need to sync
				// State holds one value, so at most one of these three branches runs.
				if(State == MovieState.PLAYING)
				{
					applyPlay();
				}
				if(State == MovieState.STOPPED)
				{
					applyStop();
				}
				if(State == MovieState.PAUSED)
				{
					applyPause();
				}
			}
			else
			{
				waitXFrame_loadFrameDONE_Async--;
				windowManager.OnNextFrameUpdate += loadFrameDONE_Async;
			}
		}
		#endregion

		#region WindowAnimation Method Handlers
		/// <summary>
		/// The path itself is not used here; listeners are only told the texture changed, which can
		/// start a frame load through OnChangeTexture_LoadFrame.
		/// </summary>
		protected override void applyResourcePath (string path)
		{
			distributeOnChangeTexture();
		}
		
		#endregion
		
		#region Getters/Setters/Overrides
		public MovieState State
		{
			get
			{
				return (MovieState)state;
			}
		}
		
		public virtual Vector2i getMovieSize ()
		{
			// Fixed 200 by 200 size for subclasses that don't override this.
			return new Vector2i (200, 200);
		}
		#endregion
		
		#region Protected Methods
		protected void applyMovieEnd()
		{
			// stop runs before OnMovieEnd is raised, with this window as the argument.
			stop (string.Empty);
			if(OnMovieEnd != null)
				OnMovieEnd(this);
		}
		
		protected abstract void loadSoundFromResource(string soundPath);
		
		public string AudioPath 
		{
			get 
			{
				return audioPath;
			}
			set 
			{
				audioPath = value;
				// Every assignment reloads the sound, even when the value is unchanged.
				loadSoundFromResource(audioPath);
			}
		}
		
		public caResourcePoolSetting ResourcePoolSetting 
		{
			get 
			{
				return _ResourcePoolSetting;
			}
			set 
			{
				_ResourcePoolSetting = value;
			}
		}
		#endregion
		
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes ();
			attributes.Add (new cuiAttributePair ("AudioPath", AudioPath));
			attributes.Add (new cuiAttributePair ("ResourcePoolSetting", ResourcePoolSetting.ToString ()));
			return attributes;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			cuiAttributePair attr = null;
			// First pass: ResourcePoolSetting is set before the base attributes. Enum.Parse throws
			// on a name not in caResourcePoolSetting.
			for (int i =0; i < attributes.Count; i++) { 
				attr = attributes[i];
				switch (attr.Key)
				{
					case "ResourcePoolSetting":
						ResourcePoolSetting = (caResourcePoolSetting)Enum.Parse(typeof(caResourcePoolSetting), attr.Value);
						break;
				}
			}
			base.setWindowDataAttributes (attributes);
			// Second pass: AudioPath is set after the base attributes, so its sound load runs
			// last.
			for (int i =0; i < attributes.Count; i++) { 
				attr = attributes[i];
				switch (attr.Key)
				{
					case "AudioPath":
						AudioPath = attr.Value;
						break;
				}
			}
		}
	}
}
