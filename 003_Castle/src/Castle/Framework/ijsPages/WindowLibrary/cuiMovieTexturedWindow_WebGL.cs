/*
 * Shows a movie by handing playback to a cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho and
 * optionally running a casSound alongside it. The movie path is pushed to the anchor only once a
 * window manager is attached, and the anchor's stop callback flows back into applyStop and a
 * state-change notification. The apply overrides track play, pause and stop in the inherited state
 * field and mirror play, pause, stop, reset and loop onto the sound when one is loaded.
 * Destruction tears down the base, then the anchor, then the sound.
 */
using System;
using UnityEngine;

using Castle.Commons;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;

using cuiDefines = Castle.Defines;

using Castle;

namespace Castle
{
	public class cuiMovieTexturedWindow_WebGL : cuiMovieTexturedWindow, cuiAnchoredAnimatedTexturedWindow
	{
		/// <summary>
		/// anchor and mobileAnchor hold the same object: the base-typed field serves the Anchor
		/// property and destruction, the concrete one the calls specific to this anchor type.
		/// </summary>
		protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;
		protected cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho mobileAnchor;

		/// <summary>
		/// Null until loadSoundFromResource receives a non-empty path; every use below checks for
		/// null first.
		/// </summary>
		protected casSound audio;

		protected cuiMovieTexturedWindow_WebGL(cuiWindow parent, string path, string name) : base(parent, path, name)
		{
			mobileAnchor = new cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho(this);
			mobileAnchor.onStop += HandleonStop;
			// Copies the autoPlay field's value once; after this the AutoPlay property reads and
			// writes only the anchor.
			mobileAnchor.AutoPlay = autoPlay;

			anchor = mobileAnchor;

			// Only a non-empty path registers the hook, so windows made by the one- and
			// two-argument factories never push a path from here.
			if (path != string.Empty)
			{
				OnWindowManagerChange += loadWindowPath;
			}
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent)
		{
			cuiMovieTexturedWindow_WebGL m = new cuiMovieTexturedWindow_WebGL(parent, string.Empty, string.Empty);
			return m;
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent, string name)
		{
			cuiMovieTexturedWindow_WebGL m = new cuiMovieTexturedWindow_WebGL(parent, string.Empty, name);
			return m;
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent, string movieTexture, string name)
		{
			cuiMovieTexturedWindow_WebGL m = new cuiMovieTexturedWindow_WebGL(parent, movieTexture, name);
			return m;
		}

		protected override void loadFrameStart_Async()
		{
		}

		protected override void loadFrameDONE_Async()
		{
		}

		/// <summary>
		/// Runs on every window manager change; when the manager becomes null nothing happens,
		/// otherwise the current TexturePath, not the constructor argument, goes to the anchor, so
		/// a path changed before attachment is the one loaded.
		/// </summary>
		private void loadWindowPath(cuiManagedObject sender)
		{
			if (WindowManager != null)
			{
				mobileAnchor.setMobileMoviePath(TexturePath);
			}
		}

		/// <summary>
		/// applyStop sets STOPPED and stops the sound before listeners are told, so handlers of the
		/// state change already see the stopped state.
		/// </summary>
		private void HandleonStop(WebGLMovieTextureMono sender)
		{
			applyStop();
			send_OnAnimationStateChange();
		}

		/// <summary>
		/// Appends .ogv unless the path already contains it anywhere, then looks for the file under
		/// the data path's assets folder; for example intro becomes intro.ogv, while clip.ogv.bak
		/// is left as is. A null path throws at Contains.
		/// </summary>
		public static bool validPath(string path)
		{
			if (!path.Contains(".ogv"))
			{
				path += ".ogv";
			}

			string mypath = string.Empty;
			mypath = "jar:file://" + Application.dataPath + "!/assets/" + path;

			return System.IO.File.Exists(mypath);
		}

		/// <summary>
		/// Reads the size from the anchor's webGLMovieTexture, so that texture must exist when this
		/// is called.
		/// </summary>
		public override Vector2i getMovieSize()
		{
			return new Vector2i(mobileAnchor.webGLMovieTexture.Width, mobileAnchor.webGLMovieTexture.Height);
		}

		protected override void drawThis()
		{

		}

		public Texture getTexture()
		{
			return null;
		}

		public bool getFlipHorizontal()
		{
			return false;
		}

		public bool getFlipVertical()
		{
			return false;
		}

		string cuiAnchoredAnimatedTexturedWindow.ResourcePath
		{
			get
			{
				return base.ResourcePath;
			}
			set
			{
				base.ResourcePath = value;
			}
		}

		event cuiDefines.OnLoopStateChangeDelegate cuiAnchoredAnimatedTexturedWindow.OnLoopStateChange
		{
			add
			{
				base.OnLoopStateChange += value;
			}
			remove
			{
				base.OnLoopStateChange -= value;
			}
		}

		public cuiAnchoredWindow Parent
		{
			get
			{
				if (parent is cuiAnchoredWindow)
				{
					return (cuiAnchoredWindow)parent;
				}
				return null;
			}
		}

		protected override void applyPlay()
		{
			Debug.Log("cuiMovieTexturedWindow_WebGL apply Play");
			state = AnimationState.PLAYING;

			if (audio != null)
			{
				audio.play();
			}
		}

		protected override void applyPause()
		{
			state = AnimationState.PAUSED;

			if (audio != null)
			{
				audio.pause();
			}
		}

		/// <summary>
		/// Rewinds the anchor to position 0 and restarts the sound from the beginning; state is
		/// left as it was, and the sound plays even when the window was paused or stopped.
		/// </summary>
		protected override void applyReset()
		{
			mobileAnchor.PlayPosition = 0;

			if (audio != null)
			{
				audio.stop();
				audio.play();
			}
		}

		protected override void applyStop()
		{
			state = AnimationState.STOPPED;
			if (audio != null)
			{
				audio.stop();
			}
		}

		/// <summary>
		/// Only the sound is told about looping; a sound loaded later picks up Loop in
		/// loadSoundFromResource.
		/// </summary>
		protected override void applyLoop(bool loop)
		{
			if (audio != null)
			{
				audio.Loop = loop;
			}
		}

		protected override void applyPlaySpeed()
		{
		}

		public override bool AutoPlay
		{
			get
			{
				return mobileAnchor.AutoPlay;
			}
			set
			{
				mobileAnchor.AutoPlay = value;
			}
		}

		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}

		public cuiWindow getWindow()
		{
			return this;
		}

		/// <summary>
		/// Reports the shared base type, not this class.
		/// </summary>
		public override Type getUnityType()
		{
			return typeof(cuiMovieTexturedWindow);
		}

		/// <summary>
		/// The new path itself is not used here; only the OnChangeTexture listeners are notified.
		/// </summary>
		protected override void applyResourcePath(string path)
		{
			distributeOnChangeTexture();
		}

		/// <summary>
		/// Any previous sound is stopped and disposed first, so repeated loads keep at most one; a
		/// null or empty path leaves the window without sound. A new sound is registered as UID
		/// plus _Sound in the SFX group and takes the current Loop setting.
		/// </summary>
		protected override void loadSoundFromResource(string soundPath)
		{
			if (audio != null)
			{
				audio.stop();
				audio.Dispose();
				audio = null;
			}

			if (soundPath != null && soundPath != string.Empty)
			{
				audio = casSound.makeSound(casSoundManager_Unity.getSoundManager(), UID + "_Sound", soundPath, "SFX");
				audio.Loop = Loop;
			}
		}

		/// <summary>
		/// Base cleanup runs first, then the shared anchor; the sound is disposed here without a
		/// stop call.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();

			anchor.destroyAnchor();
			if (audio != null)
			{
				audio.Dispose();
				audio = null;
			}
		}

		string cuiAnchoredTexturedWindow.TexturePath
		{
			get
			{
				return base.TexturePath;
			}
		}

		float cuiAnchoredTexturedWindow.AlphaBlend
		{
			get
			{
				return base.AlphaBlend;
			}
			set
			{
				base.AlphaBlend = value;
			}
		}

		bool cuiAnchoredTexturedWindow.EnableAlpha
		{
			get
			{
				return base.EnableAlpha;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredTexturedWindow.OnChangeTexture
		{
			add
			{
				base.OnChangeTexture += value;
			}
			remove
			{
				base.OnChangeTexture -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredTexturedWindow.OnAlphaBlend
		{
			add
			{
				base.OnAlphaBlend += value;
			}
			remove
			{
				base.OnAlphaBlend -= value;
			}
		}

		event cuiDefines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add
			{
				base.OnShowEvent += value;
			}
			remove
			{
				base.OnShowEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add
			{
				base.OnParentEvent += value;
			}
			remove
			{
				base.OnParentEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add
			{
				base.OnSizeEvent += value;
			}
			remove
			{
				base.OnSizeEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add
			{
				base.OnPosEvent += value;
			}
			remove
			{
				base.OnPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add
			{
				base.OnScreenPosEvent += value;
			}
			remove
			{
				base.OnScreenPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add
			{
				base.OnWindowOrderChange += value;
			}
			remove
			{
				base.OnWindowOrderChange -= value;
			}
		}

		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return base.onWindowShowEvent;
			}
			set
			{
				base.onWindowShowEvent = value;
			}
		}

		string cuiAnchoredWindow.Name
		{
			get
			{
				return base.Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return base.Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return base.WindowShow;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add
			{
				base.OnRotEvent += value;
			}
			remove
			{
				base.OnRotEvent -= value;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add
			{
				base.OnUpdateEvent += value;
			}
			remove
			{
				base.OnUpdateEvent -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add
			{
				base.OnNameEvent += value;
			}
			remove
			{
				base.OnNameEvent -= value;
			}
		}

		event cuiDefines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add
			{
				base.onWindowFocus += value;
			}
			remove
			{
				base.onWindowFocus -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add
			{
				base.OnWindowManagerChange += value;
			}
			remove
			{
				base.OnWindowManagerChange -= value;
			}
		}
	}
}
