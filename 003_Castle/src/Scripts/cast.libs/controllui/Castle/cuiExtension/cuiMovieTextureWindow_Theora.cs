using System;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;

namespace Castle{
	//OGG-THEORA MOVIE
	public class cuiMovieTexturedWindow_Theora : cuiMovieTexturedWindow, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow{
        protected cuiTexturedWindowAnchor_Unity3DOrtho  anchor;
        protected cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho  mobileAnchor;
        
        protected casSound audio;
        
        protected cuiMovieTexturedWindow_Theora(cuiWindow parent, string path, string name)
            :base(parent, path, name){
        }
        
        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent){
            cuiMovieTexturedWindow_Theora newwindow = new cuiMovieTexturedWindow_Theora(parent, string.Empty, string.Empty);
            return newwindow;
        }

        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string name){
            cuiMovieTexturedWindow_Theora newwindow = new cuiMovieTexturedWindow_Theora(parent, string.Empty, name);
            return newwindow;
        }

        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string movieTexture, string name){
            cuiMovieTexturedWindow_Theora newwindow = new cuiMovieTexturedWindow_Theora(parent, movieTexture, name);
            return newwindow;
        }
		
        private void loadWindowPath(cuiManagedObject sender){
            if(WindowManager != null){
                mobileAnchor.setMobileMoviePath(TexturePath);
                
            }
        }

        private int waitXFrame_loadFrameDONE_Async = 5;
		protected override void loadFrameStart_Async(){
            if(mobileAnchor == null || windowManager == null){
                OnUpdateEvent -= loadFrameStart_Async;
                OnUpdateEvent += loadFrameStart_Async;
            }else{
                OnUpdateEvent -= loadFrameStart_Async;
                mobileAnchor.play(false);
                windowManager.OnNextFrameUpdate += loadFrameDONE_Async;       
                waitXFrame_loadFrameDONE_Async = 5;
            }
		}

        protected override void loadFrameDONE_Async(){
            if(mobileAnchor == null){
                return;
            }

            waitXFrame_loadFrameDONE_Async--;
            if(waitXFrame_loadFrameDONE_Async <= 0){
                Debug.Log("<color=red> loadFrameDONE_Async: waitCount movietexture.isPlaying: " + mobileAnchor.IsPlaying +"</color>" + Name);
                waitXFrame_loadFrameDONE_Async = 5;
                mobileAnchor.applyLoop();
                mobileAnchor.applyState();
                return;
			}
            
            if(!mobileAnchor.mobileMovieTexture.enabled || !mobileAnchor.IsPlaying){
                waitXFrame_loadFrameDONE_Async++;
                mobileAnchor.mobileMovieTexture.enabled = true;
                mobileAnchor.play(false);
            }
            windowManager.OnNextFrameUpdate += loadFrameDONE_Async;
        }
		
        private void HandleonStop(MMT.MobileMovieTexture sender){
            Debug.LogWarning(" HandleonStop() not playing " + Name);
            applyStop();
            send_OnAnimationStateChange();
		}

        public static bool validPath(string path){
			if(!path.Contains(".ogv")){
				path += ".ogv";
			}
			
			string pathToMovie = string.Empty;
            #if UNITY_WP8
			pathToMovie = path;
            #else
            pathToMovie = "jar:file://" + Application.dataPath + "!/assets/" + path;
            #endif
			return System.IO.File.Exists(pathToMovie);
		}
        public override Vector2i getMovieSize(){
            return new Vector2i(mobileAnchor.mobileMovieTexture.Width,mobileAnchor.mobileMovieTexture.Height);
        }
		
        protected override void drawThis(){
        }

		public Texture getTexture(){
            Debug.Log("<color=red>cuiMovieTexturedWindow.getTexture()</color>");            
			return null;	
		}
		
		public bool getFlipHorizontal(){
			return false;
		}
		
		public bool getFlipVertical(){
			return false;
		}
		
		public cuiAnchoredWindow Parent{
			get{
				if(parent is cuiAnchoredWindow){
					return  (cuiAnchoredWindow)parent;
				}
				return null;
			}
		}
		
		#region movie player
		
		protected override void applyPlay(){
			state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
            if(audio != null){
				audio.play();
			}
		}
        
		protected override void applyPause(){
			state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
			if(audio != null){
				audio.pause();
			}
		}
		
		protected override void applyReset(){
            if(mobileAnchor != null){
                mobileAnchor.PlayPosition = 0;
            }
			if(audio != null){
				audio.stop();
				audio.play();
			}
		}
		
		protected override void applyStop(){
			state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
		}
        
		protected override void applyLoop(bool loop){
			if(audio != null){
				audio.Loop = loop;
			}
		}

        protected override void applyPlaySpeed(){
            if(mobileAnchor != null){
                mobileAnchor.Playspeed = Playspeed;
            }
        }
		#endregion
		
		
		public cuiWindowAnchor Anchor{
			get{
				return anchor;
			}
		}

        public override float Progress {
			get {
                if(mobileAnchor != null){
                    return mobileAnchor.Progress;
                }
				return base.Progress;
			}
		}
        
        public cuiWindow getWindow(){
            return this;
        }

        public override Type getUnityType(){
        	return typeof(cuiMovieTexturedWindow);
        }
		
		protected override void loadSoundFromResource(string soundPath){
			if(audio != null){
				audio.stop();
				audio.Dispose();
				audio = null;
			}			
			if(soundPath != null && soundPath != string.Empty){
				audio = casSound.makeSound( casSoundManager_Unity.getSoundManager(),UID + "_Sound", soundPath, "SFX");
				audio.Loop = Loop;
			}
		}
		
        protected override void applyResourcePath(string path){
            if(ResourcePoolSetting == caResourcePoolSetting.SHARE_IN_POOL){
                if(mobileAnchor == null){
                    if(path != string.Empty){
                        mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                        mobileAnchor.onStop += HandleonStop;
                    }
                }else if(mobileAnchor.MoviePath != path){
                    mobileAnchor.onStop -= HandleonStop;
                    caMobileMovieTextureAnchorPool.Deposit(ref mobileAnchor);
                    if(path != string.Empty){
                        mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                        mobileAnchor.onStop += HandleonStop;
                    }
                }
                anchor = mobileAnchor;
                distributeOnChangeTexture();
            }else if(ResourcePoolSetting == caResourcePoolSetting.DESTROY_WITH_WINDOW){
                if(mobileAnchor != null){
                    mobileAnchor.setMobileMoviePath(path);
                }else if(path != string.Empty){
                    mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                    mobileAnchor.onStop += HandleonStop;
                }
                anchor = mobileAnchor;
                distributeOnChangeTexture();
            }
		}

        protected override void destroyThis(){
            base.destroyThis();

            Debug.Log(string.Format("<color=brown>cuiMovieTexturedWindow_Theora.destroyThis {0}</color>", ResourcePoolSetting));

            if(ResourcePoolSetting == caResourcePoolSetting.SHARE_IN_POOL){
                if(this.mobileAnchor != null){
                    this.mobileAnchor.onStop -= HandleonStop;
                    caMobileMovieTextureAnchorPool.Deposit(ref mobileAnchor);
                }
            }else if(ResourcePoolSetting == caResourcePoolSetting.DESTROY_WITH_WINDOW){
                Debug.Log("<color=brown>cuiMovieTexturedWindow_Theora.destroyThis DESTROY_WITH_WINDOW</color>");
                if(mobileAnchor != null){
                    mobileAnchor.destroyAnchor();
                }
                mobileAnchor = null;
            }
            anchor = null;
            if(audio != null){
                audio.Dispose();
                audio = null;
            }
        }

        #region cuiAnchoredAnimatedTexturedWindow implementation
        string cuiAnchoredAnimatedTexturedWindow.ResourcePath {
            get {
                return ResourcePath;
            }
            set {
                ResourcePath = value;
            }
        }
        
        event Defines.OnLoopStateChangeDelegate cuiAnchoredAnimatedTexturedWindow.OnLoopStateChange {
            add {
                OnLoopStateChange += value;
            }
            remove {
                OnLoopStateChange -= value;
            }
        }
        #endregion
        #region cuiAnchoredTexturedWindow implementation
        string cuiAnchoredTexturedWindow.TexturePath {
            get {
                return TexturePath;
            }
        }

        float cuiAnchoredTexturedWindow.AlphaBlend {
            get {
                return AlphaBlend;
            }
            set {
                AlphaBlend = value;
            }
        }

        bool cuiAnchoredTexturedWindow.EnableAlpha {
            get {
                return EnableAlpha;
            }
        }

        event Defines.OnWindowUpdate cuiAnchoredTexturedWindow.OnChangeTexture {
            add {
                OnChangeTexture += value;
            }
            remove {
                OnChangeTexture -= value;
            }
        }
        
        event Defines.BasicWindowDelegate cuiAnchoredTexturedWindow.OnAlphaBlend {
            add {
                OnAlphaBlend += value;
            }
            remove {
                OnAlphaBlend -= value;
            }
        }
        #endregion
        #region cuiAnchoredWindow implementation
        Vector2i cuiAnchoredWindow.getScreenPos ()
        {
            return getScreenPos();
        }

        ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
            get {
                return onWindowShowEvent;
            }
            set {
                onWindowShowEvent = value;
            }
        }

        string cuiAnchoredWindow.Name {
            get {
                return Name;
            }
        }

        bool cuiAnchoredWindow.Show {
            get {
                return Show;
            }
        }

        bool cuiAnchoredWindow.WindowShow {
            get {
                return WindowShow;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
            add {
                OnParentEvent += value;
            }
            remove {
                OnParentEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent {
            add {
                OnSizeEvent += value;
            }
            remove {
                OnSizeEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent {
            add {
                OnPosEvent += value;
            }
            remove {
                OnPosEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent {
            add {
                OnScreenPosEvent += value;
            }
            remove {
                OnScreenPosEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent {
            add {
                OnRotEvent += value;
            }
            remove {
                OnRotEvent -= value;
            }
        }

        event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent {
            add {
                OnShowEvent += value;
            }
            remove {
                OnShowEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange {
            add {
                OnWindowOrderChange += value;
            }
            remove {
                OnWindowOrderChange -= value;
            }
        }

        event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent {
            add {
                OnUpdateEvent += value;
            }
            remove {
                OnUpdateEvent -= value;
            }
        }

        event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent {
            add {
                OnNameEvent += value;
            }
            remove {
                OnNameEvent -= value;
            }
        }

        event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus {
            add {
                onWindowFocus += value;
            }
            remove {
                onWindowFocus -= value;
            }
        }

        event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange {
            add {
                OnWindowManagerChange += value;
            }
            remove {
                OnWindowManagerChange -= value;
            }
        }
        #endregion
    }
}
