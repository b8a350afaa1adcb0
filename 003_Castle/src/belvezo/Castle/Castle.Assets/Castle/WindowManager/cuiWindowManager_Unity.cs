    using UnityEngine;
    using System;
    using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
    using System.Threading;
	using Debug=UnityEngine.Debug;

	
	using Castle;
	using Castle.Units;

	public class cuiWindowManager_Unity : MonoBehaviour,cuiWindowManager {
        public bool debugWindows = false;
        public bool AutoDPI = false;
        public bool EnableMultitouch = false;

		#region singleton
		private static GameObject holdingWindow = null;

		protected static List<cuiWindowManager_Unity> instances = new List<cuiWindowManager_Unity>();

        private static int updateThreadID = -1;

		public static GameObject HoldingWindow {
			get {
				if (holdingWindow == null) {
					holdingWindow = GameObject.Find("Castle.Holding");
					if (holdingWindow == null) {
						holdingWindow = cauGameObjectPool.Withdraw("Castle.Holding");
                        holdingWindow.transform.position = new Vector3(holdingWindow.transform.position.x, holdingWindow.transform.position.y, -1000f);
					}
				}
				if (holdingWindow.name != "Castle.Holding") {
					holdingWindow.name = "Castle.Holding";
				}
				return holdingWindow;
			}
		}

        public virtual string Name {
            get { return _name; }
		    set {
                _name = value;
                base.gameObject.name = value;
            }
        }
        public string _name = "CastleTopWindow";

         

        // FONT CONTROL
        private bool started = false;
       
        protected float _fontSizeScaleFactor = 1; // this is either modified by a preset function, our overriden by the inspector value
        public float FontSizeScaleFactor {
            get {
                return _fontSizeScaleFactor;
            }
            set {
                if (_fontSizeScaleFactor != value) {
                    _fontSizeScaleFactor = value;
                    fontSizeScaleFactor = _fontSizeScaleFactor;
                    if (OnFontSizeScaleFactorChange != null)
                        OnFontSizeScaleFactorChange(this);
                }
            }
        }
        public float fontSizeScaleFactor = 1; // debug for inspector
        public bool VisibleInHiearchy = true;
		#endregion

		// WINDOW MANAGER METHODS
		public static cuiWindowManager_Unity get() {
			if (instances.Count > 0)
				return instances[0];
			else
				return null;
		}
        public static List<cuiWindowManager_Unity> getAll() {
			return instances;
		}

		// DEPTH CONTROL - THIS SHOULD BE ELIMINATED
		public virtual float CastleDepthIncrement  {
            get { return 0f; }
        }
		public virtual float CastleCameraDepth {
			set {}
			get { return 0; }
		}

		public virtual int CASTLE_LAYER {
			get {return 0;}
		}

        public virtual GameObject GuiHome {
            get { return this.gameObject; }
        }
        public Camera camera {
            get { return GUICamera; }
        }
		public virtual Camera GUICamera {
			get {
                try {
                    return GetComponent<Camera>();
                }
                catch (Exception) {
                    return null;
                }
			}
		}

        public bool DebugWindows {
            get {
                return debugWindows;
            }
            set {
                debugWindows = value;
            }
        }

		public static cuiWindowManager make() {
			GameObject tmp = new GameObject("Castle.Instance");
            return tmp.AddComponent<cuiWindowManager_Unity>() as cuiWindowManager;
		}

		public virtual Ray createRayCast(Vector2i screenPt) {
			return camera.ScreenPointToRay(new Vector3(screenPt.x, screenPt.y, 0));
		}

        // RESIZE
        public bool autoResizeViewportToWindowSize = true;
        public bool AutoResizeViewportToWindowSize {
            get { return autoResizeViewportToWindowSize; }
            set { autoResizeViewportToWindowSize = value; }
        }

		#region MonoBehavior
		public void Start() {

            updateThreadID = Thread.CurrentThread.ManagedThreadId;

            if (started) {
                UnityEngine.Debug.Log("WindowManager already started");
                return;
            }

            Name = _name; // hack to name the game object

            // Move to a safe place
            this.transform.position = new UnityEngine.Vector3(0, 0, 0);

            started = true;
            _Start();
		}

		protected virtual void _Start() {
			instances.Add(this);
            SessionLogManager.get();   // jump start singleton
            Defines.UseCastleImpl = Defines.CastleImplementation.UNITY_GUI;

            if (Viewport == null) {

                Viewport = new cuiViewport_Unity();
                Viewport.WindowManager = this;
                Viewport.OnResolutionChange += onViewportEvent;
                Viewport.onScreenSizeChange += onViewportEvent;
                Viewport.OnViewportRegionChange += onViewportEvent;
                if (AutoResizeViewportToWindowSize)
                {
                    Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
                    Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
                    Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
                    Viewport.CastleSpaceCenter = Viewport.ScreenSize / 2f;
                }

                Viewport.UseUnityDPI = AutoDPI;

                // KEY - force update of DPI, .update functions don't normally fire event - this is added to get an initial value loaded
                Viewport.update();

                if (topWindow != null) {
                    topWindow.updateWindowPose(true);
                }
            }

            if (InputCollector == null) {
                InputCollector = new cuiInputCollector_Unity();
            }
		}

		public virtual void setViewport(cuiViewport viewport) {
			this.viewport = viewport;
		}
		public cuiViewport getViewport() {
			return viewport;
		}

        private cuiViewport viewport;
        public cuiViewport Viewport {
            get { return viewport; }
            set { viewport = value; }
        }

		protected cuiWindow topWindow; 
		public virtual void setTopWindow(cuiWindow window) {
			topWindow = window;

            if (window != null)
    			topWindow.WindowManager = this;

            if (OnSetTopWindow != null) {
                OnSetTopWindow(window);
            }

            notifyWindowOrderChange();

		}
        public event Defines.BasicWindowDelegate OnSetTopWindow;
		public cuiWindow getTopWindow() {
			return topWindow;
		}
		public virtual bool isTopWindow(cuiWindow window) {
			return (window == topWindow);
		}

		public virtual void destroy() {
			destroyAllWindows();
			instances.Remove(this);
			cauGameObjectPool.DestroyThis(this.gameObject);
		}
		public virtual void destroyAllWindows() {
            if (topWindow != null)
    			topWindow.destroy();
			//tell windows to destroy        
			setTopWindow(null);
		}
		public virtual void draw() {
            if (viewport != null)
            {
                viewport.preDraw();
            }
            else
            {
                Debug.LogError("cuiWindowManager.draw Error - No Viewport Assigned");
            }
			if (topWindow != null)
				topWindow.draw();
		}

		private cuiInputCollector inputCollector;
		public cuiInputCollector InputCollector {
			get {return inputCollector;}
			set {inputCollector = value;}
		}
		public void input() {
			//ask InputCollector if there are any InputEvents
			InputCollector.collect();

            cuiTouchGroupEvent touchEvent = null;
            if (EnableMultitouch) {
                touchEvent = InputCollector.getTouchEvents();
            }

			cuiMouseEvent mouseEvent = new cuiMouseEvent(InputCollector.getMouseEvents(), InputCollector.getMousePos(viewport));
			cuiKeyEvent keyEvent = new cuiKeyEvent(InputCollector.getKeyEvents(),InputCollector.getRawKeyStroke());
			List<cuiInputEvent> inputEvents = new List<cuiInputEvent>();

            if (EnableMultitouch)
    			inputEvents.Add(touchEvent);
            
            inputEvents.Add(mouseEvent);
			inputEvents.Add(keyEvent);

			distributeInput(inputEvents);
		}

		// Windows List
		// This is experimental and could be moved to a window ordering library
		protected LinkedList<cuiWindow> orderList = new LinkedList<cuiWindow>();

		public void distributeInput(List<cuiInputEvent> inputEvents) {
			distributeInput(inputEvents,orderList);
			foreach (cuiInputEvent evt in inputEvents) {
				if (evt is cuiTouchGroupEvent && OnTouchEvent != null) {
					OnTouchEvent((cuiTouchGroupEvent) evt);
				}
				else if (evt is cuiMouseEvent && OnMouseEvent != null) {
					OnMouseEvent((cuiMouseEvent) evt);
				}
				else if (evt is cuiKeyEvent && OnKeyEvent != null) {
					OnKeyEvent((cuiKeyEvent) evt);
				}
			}
		}

		public static void distributeInput(List<cuiInputEvent> inputEvents, LinkedList<cuiWindow> toList) {
			for (LinkedListNode<cuiWindow> node = toList.Last; node!=null; node=node.Previous) {
				node.Value.handleInput(inputEvents);
			}
		}

		#if !UNITY_EDITOR && (UNITY_IPHONE || UNITY_ANDROID || UNITY_BLACKBERRY || UNITY_WP8)
		[DebugConditional("MOBILE_INPUT")]
		#endif
        public virtual void OnGUI() {
            draw();
        }

		public virtual void Update() {

            updateThreadID = Thread.CurrentThread.ManagedThreadId;

            // just keep it relevant for now - quicker
            if (AutoResizeViewportToWindowSize) {
                Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
                Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
                Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
                Viewport.CastleSpaceCenter = Viewport.ScreenSize / 2f;
            }

            Viewport.update();

            if (FontSizeScaleFactor != fontSizeScaleFactor) {
                FontSizeScaleFactor = fontSizeScaleFactor;
            }
            DateTime nw = System.DateTime.Now;
            TimeSpan span = nw.Subtract(last);
            elapsedTime = (float)span.TotalSeconds;

            if (_onNextFrameUpdate != null) {
                Delegate[] dels = _onNextFrameUpdate.GetInvocationList();
                _onNextFrameUpdate = null;
                for (int i = 0; i < dels.Length; i++)
                    dels[i].DynamicInvoke(null);
            }

			if (topWindow != null) {
				topWindow.update();
			}

            if (OnUpdate != null) {
                OnUpdate();
            }

            if (_onUpdateOnce != null) {
                Delegate[] dels = System.Threading.Interlocked.Exchange(ref _onUpdateOnce, null).GetInvocationList();	// a worker thread may add a reply meanwhile
                for (int i = 0; i < dels.Length; i++)
                    dels[i].DynamicInvoke(null);
            }

            // INPUT HANDLING
            input();

		    last = nw;

        }

        public virtual void LateUpdate() {
            if (windowOrderChanged) {
                calculateWindowOrder();
                updateCameraDistanceToWindowStack();
                windowOrderChanged = false;
            }

            if (firstUpdate && topWindow != null) {
                firstUpdate = false;
                topWindow.updateWindowPose(true);
            }
        }

        private bool firstUpdate = true;

        protected bool updateRequest = true;

        public virtual void UpdateRequest() {
            updateRequest = true;
        }

        protected bool windowOrderChanged = true;

        protected void onViewportEvent(Regioni size) {
            if (topWindow != null) {
                topWindow.updateWindowPose(true);
            }
            UpdateRequest();
        }
        protected virtual void onViewportEvent(Vector2i size) {
            if (topWindow != null) {
                topWindow.updateWindowPose(true);
            }
            UpdateRequest();
        }

        public virtual void OnDestroy() {
            instances.Remove(this);
            if (topWindow != null) {
                topWindow.destroy();
            }
        }
        #endregion

        #region Update Loop
        public static bool InUpdateLoop {
            get { return (updateThreadID == Thread.CurrentThread.ManagedThreadId); }
        }
        public bool isInUpdateLoop() {
            return InUpdateLoop;
        }
        #endregion

        // Window Stack control
        protected int totalDepth = 0;
        public int TotalWindowDepth {
            get { return totalDepth; }
        }


        // this function should handle window ordering, but also the depth management for windows seperatly rendered by cameras
        protected virtual void calculateWindowOrder() {
            orderList.Clear();
            if (topWindow != null) {
                topWindow.calculateWindowOrder(0, out totalDepth, orderList);
            }
        }


        protected virtual void updateCameraDistanceToWindowStack() {

        }
        // Time Control
        protected float elapsedTime;
        protected DateTime last;
        public float getElapsedTime() {
            return elapsedTime;
        }

        private cuiWindow focusedWindow = null;
        public void setWindowFocus(cuiWindow focusedWindow) {
            FocusedWindow = focusedWindow;
        }
        public cuiWindow FocusedWindow {
            set {
                if(value!=focusedWindow) {

                    cuiWindow lost = focusedWindow;

                    focusedWindow = value;

                    if (lost != null)
                        lost.distribute_onWindowFocus();

                    if (focusedWindow != null) {
                        focusedWindow.distribute_onWindowFocus();
                    }

                    if (OnFocusWindow != null) {
                        OnFocusWindow(focusedWindow);
                    }

                    if (OnFocusWindow_Global != null) {
                        OnFocusWindow_Global(focusedWindow);
                    }
                }
            }
            get { return focusedWindow; }
        }
        public event Defines.BasicWindowDelegate OnFocusWindow;
        public static event Defines.BasicWindowDelegate OnFocusWindow_Global;

        public void notifyWindowOrderChange() {
            windowOrderChanged = true;
        }


        #region Event handling
		// EVENT HANDLING
		
		public event Defines.BasicDelegate OnFontSizeScaleFactorChange;

        public event Defines.OnWindowUpdate OnUpdate;
        private event Defines.OnWindowUpdate _onUpdateOnce;
        public event Defines.OnWindowUpdate OnUpdateOnce {
            add {
                if (_onUpdateOnce == null || Array.IndexOf(_onUpdateOnce.GetInvocationList(), value) < 0)
                    _onUpdateOnce += value;
            }
            remove {
                _onUpdateOnce -= value;
            }
        }
        private event Defines.OnWindowUpdate _onNextFrameUpdate;
        public event Defines.OnWindowUpdate OnNextFrameUpdate {
            add {
                if (_onNextFrameUpdate == null || Array.IndexOf(_onNextFrameUpdate.GetInvocationList(), value) < 0)
                    _onNextFrameUpdate += value;
            }
            remove {
                _onNextFrameUpdate -= value;
            }
        }

        public event Defines.MouseEventDelegate OnMouseEvent;
        public event Defines.KeyEventDelegate OnKeyEvent;
        public event Defines.TouchGroupEventDelegate OnTouchEvent;
        #endregion
	}
