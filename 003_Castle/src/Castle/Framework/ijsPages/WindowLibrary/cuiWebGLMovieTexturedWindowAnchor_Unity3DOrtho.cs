/*
 * Plays a movie on a textured window through a WebGLMovieTextureMono added to the window geometry.
 * The constructor wires the window's animation state, loop state and per-frame update events to
 * that movie, and applyState maps PLAYING, PAUSED and STOPPED onto Play, Pause and Stop. A new
 * texture path sets, initializes and restarts the movie in the window's current state.
 */
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// The anchor of cuiMovieTexturedWindow_WebGL: a WebGLMovieTextureMono on the window geometry plays the
	/// window's movie and follows the window's animation state and loop; onStop tells that a non looping movie ended.
	/// (The WebGL counterpart of cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.)
	/// </summary>
	public class cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho : cuiTexturedWindowAnchor_Unity3DOrtho
	{
		public WebGLMovieTextureMono webGLMovieTexture;

		public delegate void WebGLMovieTextureDelegate(WebGLMovieTextureMono sender);
		public event WebGLMovieTextureDelegate onStop;

		protected cuiAnchoredAnimatedTexturedWindow target;

		public cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho(cuiAnchoredAnimatedTexturedWindow target) : base(target)
		{
			webGLMovieTexture = windowGeometry.AddComponent<WebGLMovieTextureMono>();
			webGLMovieTexture.MovieMaterial = new Material[1] { renderer.material };
			webGLMovieTexture.onFinished += HandleonFinished;
			// A looping window gives -1 and any other gives 0; HandleonFinished relies on 0 to
			// mean a single play.
			webGLMovieTexture.LoopCount = (target.Loop) ? -1 : 0;

			this.target = target;
			target.OnAnimationStateChange += onAnimationStateChange;
			target.OnLoopStateChange += onLoopStateChange;
			target.OnUpdateEvent += updateTexture;
		}

		protected override void _destroyAnchor()
		{
			UnityEngine.Object.Destroy(webGLMovieTexture);
			base._destroyAnchor();
		}

		public bool AutoPlay
		{
			get
			{
				return webGLMovieTexture.PlayAutomatically;
			}
			set
			{
				webGLMovieTexture.PlayAutomatically = value;
			}
		}

		public float PlayPosition
		{
			get
			{
				// Before Initialize, reads return 0 and writes are dropped.
				if (webGLMovieTexture.isInitialized)
				{
					return webGLMovieTexture.PlayPosition;
				}
				return 0.0f;
			}
			set
			{
				if (webGLMovieTexture.isInitialized)
				{
					webGLMovieTexture.PlayPosition = value;
				}
			}
		}

		public void setMobileMoviePath(string path)
		{
			// An empty or unchanged path returns early, so the same path set again does not
			// reinitialize the movie.
			if (path == string.Empty || path == webGLMovieTexture.Path)
			{
				return;
			}
			webGLMovieTexture.Path = path;
			webGLMovieTexture.Initialize();
			// Lets the new movie follow the window's current state, for example playing at once if
			// the window is PLAYING.
			applyState();
		}

		private void HandleonFinished(WebGLMovieTexture sender)
		{
			// onStop fires only for a single-play movie while the window is not STOPPED.
			if (webGLMovieTexture.LoopCount == 0 && target.State != cuiAnimatedTexturedWindow.AnimationState.STOPPED)
			{
				if (onStop != null)
				{
					onStop(webGLMovieTexture);
				}
			}
		}

		private void updateTexture()
		{
			if (webGLMovieTexture.isInitialized)
			{
				webGLMovieTexture.UpdateWebGLTexture();
			}
		}

		private void onAnimationStateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			applyState();
		}

		private void applyState()
		{
			// State changes before initialization are ignored; setMobileMoviePath applies the
			// state after Initialize.
			if (!webGLMovieTexture.isInitialized)
			{
				return;
			}
			switch (target.State)
			{
			case cuiAnimatedTexturedWindow.AnimationState.PLAYING:
				webGLMovieTexture.Play();
				break;
			case cuiAnimatedTexturedWindow.AnimationState.PAUSED:
				webGLMovieTexture.Pause();
				break;
			case cuiAnimatedTexturedWindow.AnimationState.STOPPED:
				webGLMovieTexture.Stop();
				break;
			}
		}

		private void onLoopStateChange(cuiWindow sender, bool loop)
		{
			webGLMovieTexture.LoopCount = (loop) ? -1 : 0;
		}

		protected override void onChangeTexture()
		{
			setMobileMoviePath(dc.TexturePath);
		}
	}
}
