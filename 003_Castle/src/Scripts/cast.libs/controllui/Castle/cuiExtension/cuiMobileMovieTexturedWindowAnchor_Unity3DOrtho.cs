using System;
using UnityEngine;
using Castle.Utilities;
using Castle.Interface;

namespace Castle{
    public class cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho : cuiTexturedWindowAnchor_Unity3DOrtho {
        public MMT.MobileMovieTexture mobileMovieTexture;
        
        public delegate void MobileMovieTextureDelegate(MMT.MobileMovieTexture sender);
        public event MobileMovieTextureDelegate onStop;

        protected cuiAnchoredAnimatedTexturedWindow target;

        private bool first = true;
        protected override void _destroyAnchor(){
            Debug.Log("_destroyAnchor");
            UnityEngine.Object.Destroy( mobileMovieTexture );

            base._destroyAnchor();
        }

        private void HandleonFinished(MMT.MobileMovieTexture sender){
			Debug.Log("HandleonFinished");
            if(mobileMovieTexture.LoopCount == 0){
                if(onStop != null){
                    onStop(mobileMovieTexture);
                }
            }
            first = true;
        }

        public cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho(cuiAnchoredAnimatedTexturedWindow target):base(target, true){
            Material material = new Material(Resources.Load("CastleResources/Shaders/YCrCbtoRGB") as Shader);
            renderer.material = material;
            mobileMovieTexture = (MMT.MobileMovieTexture)windowGeometry.AddComponent(typeof(MMT.MobileMovieTexture));
            mobileMovieTexture.MovieMaterial = new Material[1] { renderer.material };
            mobileMovieTexture.onFinished += HandleonFinished;
            mobileMovieTexture.SeekKeyFrame = true;
            Target = target;
            if(target.TexturePath != string.Empty){
                onChangeTexture();
            }
            target.OnUpdateEvent += updateState;
        }
        

        public cuiAnchoredAnimatedTexturedWindow Target {
            get { return target; }
            set {
                if( target != null ){
                    target.OnAnimationStateChange -= onAnimationStateChange;
                    target.OnLoopStateChange -= onLoopStateChange;
                }

                base.Target = value;
                target = value;

                if( target != null ){
                    target.OnAnimationStateChange += onAnimationStateChange;
                    target.OnLoopStateChange +=onLoopStateChange;
                    applyLoop();
                    applyState();
                }
            }
        }

        protected void updateState(){
            if(first){
				if(target != null){
					first = false;
            		onAnimationStateChange((AnimationController)target.getWindow(), target.TexturePath, target.State);					
				}
            }
        }

		//Returns the play speed
		public virtual float Playspeed {
			get {
				if(mobileMovieTexture != null){
					return mobileMovieTexture.PlaySpeed;
				}                
				return 1.0f;
			}
			
			set {
                if(mobileMovieTexture != null){
					mobileMovieTexture.PlaySpeed = value;
				}
			}
		}

        public virtual float PlayPosition{
			get {
                if(mobileMovieTexture != null){
					return (float)mobileMovieTexture.PlayPosition;
				}
				return 0.0f;
			}
			set {
                if(mobileMovieTexture != null){
					mobileMovieTexture.PlayPosition = value;
				}
			}
        }

		public bool AutoPlay {
			get {
				return mobileMovieTexture.PlayAutomatically;
			}
			
			set {
				mobileMovieTexture.PlayAutomatically = value;
			}
		}

        public void play(bool includeAudio = true){
			mobileMovieTexture.Pause = false;
            cuiWindowManager_Unity.get().OnNextFrameUpdate += delayToPlay;
        }

        protected void onAnimationStateChange(AnimationController sender,string animationName, cuiAnimatedTexturedWindow.AnimationState state){
            applyState();
        }
        
		public void applyState(){
			try {
				switch(target.State){
				case cuiAnimatedTexturedWindow.AnimationState.PAUSED:
					mobileMovieTexture.Pause = true;
					break;
				case cuiAnimatedTexturedWindow.AnimationState.PLAYING:
					play();
					break;
				case cuiAnimatedTexturedWindow.AnimationState.STOPPED:
					mobileMovieTexture.Stop();
					break;
				}
			}catch(Exception e){
				Debug.LogError(target.Name + " mobileMovieTexture could not change state. Path:" + Target.TexturePath + " \n" + e.Message + " \n" + e.StackTrace);
			}
        }

		public void applyLoop(){
			onLoopStateChange(target.getWindow(), target.Loop);
		}
        
		public void delayToPlay(){
			if(mobileMovieTexture != null){
				mobileMovieTexture.Play();
			}
        }

        public bool IsPlaying{
            get{
                if(mobileMovieTexture != null){
                    return mobileMovieTexture.IsPlaying;
                }
                return false;
            }
        }

		public float Progress {
			get {
				if(mobileMovieTexture != null){
					if(Playspeed > 0.0f){
						return  (float)mobileMovieTexture.PlayPosition / (float)mobileMovieTexture.Duration;
                    }else{
						return (float)(mobileMovieTexture.Duration - mobileMovieTexture.PlayPosition) / (float)mobileMovieTexture.Duration;
					}
				}
				return 0;
			}
		}
		
		protected void onLoopStateChange(cuiWindow sender, bool loop){
            mobileMovieTexture.LoopCount = (loop)?-1:0;
		}

        protected override void setAnchorActive(bool enabled){            
			if(mobileMovieTexture != null){
				mobileMovieTexture.enabled = enabled;
			}
			if(windowGeometry != null){
                renderer.enabled = enabled;
			}
        }

        protected override bool isAnchorActive(){
            if(mobileMovieTexture != null){
                return mobileMovieTexture.enabled && base.isAnchorActive();
            }            
            return base.isAnchorActive();
        }
		
		private string moviePath = string.Empty;
		public void setMobileMoviePath(string path){
			if(path == string.Empty || path == ".ogv")
				return;
			if(!path.Contains(".ogv")){
				path += ".ogv";	
			}
			
			if(path.Contains("\\")){
				path = path.Replace("\\","/");
			}
			
			string p = path.Replace("Assets/StreamingAssets/",string.Empty);
			#if UNITY_WP8
			p = p.Replace("/StreamingAssets/",string.Empty);
			#endif
			if(p != mobileMovieTexture.Path){

				mobileMovieTexture.LoopCount = (target.Loop)?-1:0;
                mobileMovieTexture.Path = p;
                moviePath = path;
                Debug.Log("mobileMovieTexture.Path: " + mobileMovieTexture.Path);
				mobileMovieTexture.Start();
				mobileMovieTexture.PlayPosition = 0.1f;
                onAnimationStateChange((AnimationController)target.getWindow(), path, target.State);
			}
		}

		public static string convertToMoviePath(string path){
			if(!path.Contains(".ogv")){
				path += ".ogv";	
			}
			
			if(path.Contains("\\")){
				path = path.Replace("\\","/");
			}
            string p = path.Replace("Assets/StreamingAssets/",string.Empty);
            #if UNITY_WP8
			p = p.Replace("/StreamingAssets/",string.Empty);
			#endif
			return p;
		}

		public string MoviePath {
			get {
				return mobileMovieTexture.Path;
			}
		}

        protected override void onChangeTexture(){
			setMobileMoviePath(target.TexturePath);
		}
    }
}
