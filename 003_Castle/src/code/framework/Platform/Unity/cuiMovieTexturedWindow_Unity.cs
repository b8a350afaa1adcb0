/*
 * Sets up a movie-textured window for Unity. The constructor subscribes listenWindowShow to the
 * show event, so each time the window is shown, applyState pushes the loop flag and the current
 * MovieState through the apply hooks. loadSoundFromResource keeps at most one casSound per window,
 * named from the window's UID. getRect fits the draw rect to the movie's native size according to
 * Fit.
 */
using System;

using UnityEngine;

using Castle.Utilities;

using Castle.Units;

namespace Castle
{
	public class cuiMovieTexturedWindow_Unity: cuiMovieTexturedWindow
	{
		protected casSound	audio;
		
		protected cuiMovieTexturedWindow_Unity(cuiWindow parent, string path, string name)
			:base(parent, path, name)
		{
			// Hooks window visibility so playback state is applied again whenever the window is
			// shown.
			onWindowShowEvent += listenWindowShow;
		}

		public static cuiMovieTexturedWindow_Unity makeMovieTexturedWindow_Unity(cuiWindow parent)
		{
			cuiMovieTexturedWindow_Unity mTexture = new cuiMovieTexturedWindow_Unity(parent, string.Empty, string.Empty);
			return mTexture;
		}
		
		
		public static cuiMovieTexturedWindow_Unity makeMovieTexturedWindow_Unity(cuiWindow parent, string name)
		{
			cuiMovieTexturedWindow_Unity mTexture = new cuiMovieTexturedWindow_Unity(parent, string.Empty, name);
			return mTexture;
		}
		
		public static cuiMovieTexturedWindow_Unity makeMovieTexturedWindow_Unity(cuiWindow parent, string movieTexture, string name)
		{
			cuiMovieTexturedWindow_Unity mTexture = 
				new cuiMovieTexturedWindow_Unity(parent, movieTexture, name);
			return mTexture;
		}

		protected override void loadFrameStart_Async()
		{
		}
		protected override void loadFrameDONE_Async()
		{
		}
		
		public override Vector2i getNativeSize()
		{
			return base.getNativeSize();
		}

		protected override void applyPlay()
		{
		}
		
		void HandleOnUpdateOnce()
		{
		}
		protected override void applyPause()
		{
		}
		protected override void applyStop()
		{
		}
		protected override void applyReset()
		{
		}
		protected override void applyPlaySpeed()
		{
		}
		protected override void applyLoop(bool loop)
		{
		}
		protected override void loadSoundFromResource(string soundPath)
		{
			// Any previous sound is stopped and disposed before it is replaced, so loading a new
			// path never leaves two sounds playing for this window.
			if(audio != null)
			{
				audio.stop();
				audio.Dispose();
				audio = null;
			}
			// A null or empty path leaves audio null, so there is no sound.
			if(soundPath != null && soundPath != string.Empty)
			{
				// The sound is registered with the Unity sound manager under UID plus "_Sound" in
				// the "SFX" group, and it takes the window's current Loop setting.
				audio = casSound.makeSound(casSoundManager_Unity.getSoundManager(), UID+"_Sound", soundPath, "SFX");
        		audio.Loop = Loop;
			}
		}
		
		protected void applyState()
		{
			// Loop is applied first; then only the hook matching State (playing, stopped or
			// paused) runs, and any other state applies loop alone.
			applyLoop(loop);
			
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
		
		
		protected void drawCheckResourceState()
		{
		}
		
		protected Rect getRect()
		{
			Vector2i loc            = getScreenPos();
            Vector2i nSize          = getNativeSize();
            
            Rect r = new Rect(loc.x, loc.y, Size.x, Size.y);
			// PRESERVE, and any fit style not handled below, keeps the rect at Size.
			if(Fit == FitStyle.PRESERVE)
			{
			}
			else if (Fit == FitStyle.CONSTRAIN_BY_HEIGHT)
			{
				// The width follows the height ratio; for a 640x360 movie with Size.y 180, the
				// ratio is 0.5, so the width becomes 320 and the height stays 180.
				float yRatio   = (float)(Size.y) / (float)nSize.y;
				r.width = nSize.x * yRatio;
			}
			else if (Fit == FitStyle.CONSTRAIN_BY_WIDTH)
			{
				float xRatio   = (float)(Size.x) / (float)nSize.x;
				// The height follows the width ratio; for a 640x360 movie with Size.x 320, the
				// ratio is 0.5, so the height becomes 180.
				r.height = nSize.y * xRatio;
			}

			return r;
		}
		protected void listenWindowShow(cuiWindow sender, bool show)
		{
			// Hiding the window does nothing here; only showing it reapplies state.
			if(show)
				applyState();
		}

		public override System.Type getUnityType()
		{
			return typeof(cuiMovieTexturedWindow);
		}
	}
}
