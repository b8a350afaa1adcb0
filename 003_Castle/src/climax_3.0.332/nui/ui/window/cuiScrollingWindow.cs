/*
 * Lets a window's children be dragged within a clipped viewport by mouse or touch, with an
 * optional decaying glide after release. The scrollable extent (ScrollSize) is recomputed from the
 * children's bounding box whenever a child is added, removed, moved, resized, shown or hidden,
 * while AutoScrollSize is on, and is raised to at least the window size when the window itself
 * resizes. The scroll position is not stored: it is the negated ChildScreenOffset, written only
 * through setScrollPos, which clamps it and fires onScrollPosChange. A three-state machine routes
 * input: a press starts an active drag, and release either returns to idle or hands off to a
 * per-update momentum step subscribed to OnUpdateEvent until both velocity curves finish. Scroll
 * settings also round-trip through the window attribute lists.
 */
using System.Collections.Generic;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiScrollingWindow : cuiWindow
	{
        /// <summary>
        /// Protected, so instances come from makeScrollingWindow; hooking its own size event keeps
        /// ScrollSize from staying smaller than Size after the window resizes.
        /// </summary>
        protected cuiScrollingWindow(cuiWindow parent, string name = "")
            : base(parent, name)
        {
            OnSizeEvent += checkMinimumScrollSize;
            DescendantPriorityOverride = true;
        }
        /// <summary>
        /// Chooses the class by Defines.UseCastleImpl; for any value other than the two tested it
        /// returns null, so callers must handle a null window.
        /// </summary>
        public static cuiScrollingWindow makeScrollingWindow(cuiWindow parent, string name = "")
        {
            cuiScrollingWindow window = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE3D)
            {
                window = new cuiScrollingWindow(parent, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                window = cuiScrollingWindow_Unity3D.makeScrollingWindow_Unity3D(parent, name);
            }
            return window;
        }
		/// <summary>
		/// Relative move by a pixel delta, clamped in setScrollPos; unlike assigning ScrollPos it
		/// leaves the drag or momentum state untouched, which is why the input handlers use it.
		/// </summary>
		public void scroll(Vector2i direction)
		{
			setScrollPos(ScrollPos + direction);
		}

		/// <summary>
		/// Scales the fraction by the extent: (0.5, 0) with ScrollSize (400, 300) asks for a move
		/// of 200 pixels on x, then clamps.
		/// </summary>
		public void scrollPercent(Vector2f direction)
		{
            setScrollPos(ScrollPos + new Vector2i(new Vector2f(ScrollSize) * direction));
		}

		/// <summary>
		/// Passing null is harmless because neither resize path reads its sender.
		/// </summary>
		public void calculateScrollSize()
		{
			onChildResize(null);
		}

        private bool autoScrollSize = true;
        
		public bool AutoScrollSize
		{
			get { return autoScrollSize; }
			// Turning it on recomputes at once; the change event fires on every assignment, even
			// an unchanged one, unlike the other setters here.
			set
			{
				autoScrollSize = value;
				if (autoScrollSize) onChildResize(null);
                if (onAutoScrollSizeChange != null) onAutoScrollSizeChange(this);
			}
		}

		private bool autoScrollSizeRecursive = false;

		public bool AutoScrollSizeRecursive
		{
			get { return autoScrollSizeRecursive; }
			// Enabling goes through AutoScrollSize so that setter recomputes; disabling leaves
			// AutoScrollSize on and does not recompute.
			set
			{
				autoScrollSizeRecursive = value;
				if (autoScrollSizeRecursive) AutoScrollSize = true;
			}
		}

		protected Vector2i scrollSize = new Vector2i(); // mend: Vector2i is a class here, so a null size made checkMinimumScrollSize throw when Size was set before any child

        public event Defines.BasicWindowDelegate onAutoScrollSizeChange;

        public event Defines.BasicWindowDelegate onScrollSizeChange;

        public Vector2i ScrollSize
        {
            get { return scrollSize; }
            set
            {
                if (scrollSize != value)
                {
                    scrollSize = value;
                    if (onScrollSizeChange != null) onScrollSizeChange(this);
                }
            }
        }

		private bool enableScrollingMomentum = true;

        public event Defines.BasicWindowDelegate onEnableScrollingMomentumChange;

		public bool EnableScrollingMomentum
		{
			get { return enableScrollingMomentum; }
			set
			{
				if (enableScrollingMomentum != value)
				{
					enableScrollingMomentum = value;
                    if (onEnableScrollingMomentumChange != null) onEnableScrollingMomentumChange(this);
				}
			}
		}
		/// <summary>
		/// Visibility decides which children count toward the box, so it triggers the same
		/// recompute.
		/// </summary>
		private void onChildShow(cuiWindow sender, bool show)
		{
			onChildResize(sender);
		}
		
		/// <summary>
		/// Builds the box of visible direct children in parent-local coordinates. It is seeded from
		/// the first child even when that child is hidden. Example: children at (10,0) size 50x20
		/// and (0,30) size 40x40 give corners (0,0) and (60,70), so ScrollSize becomes (60,70).
		/// Nothing here lifts the result to Size; setScrollPos copes with a smaller extent by
		/// pinning that axis to zero.
		/// </summary>
		private void onChildResize(cuiWindow sender)
		{
			if (AutoScrollSize && SubWindows.Count > 0)
			{
				if (AutoScrollSizeRecursive)
				{
					onChildResizeRecursive(sender);
				}
				else
				{
					Vector2i upperLeft = SubWindows[0].Pos;
					Vector2i lowerRight = SubWindows[0].Pos + SubWindows[0].Size;
					
					foreach (cuiWindow child in SubWindows)
					{
						if (child.Show)
						{
							if (upperLeft.x > child.Pos.x) upperLeft.x = child.Pos.x;
							if (upperLeft.y > child.Pos.y) upperLeft.y = child.Pos.y;
							if (lowerRight.x < child.Pos.x + child.Size.x) lowerRight.x = child.Pos.x + child.Size.x;
							if (lowerRight.y < child.Pos.y + child.Size.y) lowerRight.y = child.Pos.y + child.Size.y;
						}
					}
					
					// Only width and height survive; where the box starts is dropped.
					ScrollSize = lowerRight + -1 * upperLeft;
				}
			}
		}

		
		/// <summary>
		/// Uses screen positions so nested children of different depths compare directly; the walk
		/// starts at this window itself.
		/// </summary>
		private void onChildResizeRecursive(cuiWindow sender)
		{
			if (AutoScrollSize && SubWindows.Count > 0)
			{
				Vector2i upperLeft = SubWindows[0].ScreenPos;
				Vector2i lowerRight = SubWindows[0].ScreenPos + SubWindows[0].Size;
				onChildResizeRecursiveHelper(this, ref upperLeft, ref lowerRight);
				ScrollSize = lowerRight + -1 * upperLeft;
			}
		}

		/// <summary>
		/// Widens the box with every direct child of a shown window, whether or not that child is
		/// shown, then recurses; a hidden child's own children are skipped because the recursive
		/// call fails the Show test.
		/// </summary>
		private void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight)
		{
			if (child.Show && child.SubWindows.Count > 0)
			{
				foreach (cuiWindow subChild in child.SubWindows)
				{
					if (upperLeft.x > subChild.ScreenPos.x) upperLeft.x = subChild.ScreenPos.x;
					if (upperLeft.y > subChild.ScreenPos.y) upperLeft.y = subChild.ScreenPos.y;
					if (lowerRight.x < subChild.ScreenPos.x + subChild.Size.x) lowerRight.x = subChild.ScreenPos.x + subChild.Size.x;
					if (lowerRight.y < subChild.ScreenPos.y + subChild.Size.y) lowerRight.y = subChild.ScreenPos.y + subChild.Size.y;
					onChildResizeRecursiveHelper(subChild, ref upperLeft, ref lowerRight);
				}
				
			}
		}

        /// <summary>
        /// Raises each axis separately: ScrollSize (300,800) with Size (400,600) becomes (400,800).
        /// It edits a copy so the stored vector is not changed in place.
        /// </summary>
        private void checkMinimumScrollSize(cuiWindow sender)
        {
            Vector2i newScrollSize = new Vector2i(ScrollSize);
            if (Size.x > newScrollSize.x) newScrollSize.x = Size.x;
            if (Size.y > newScrollSize.y) newScrollSize.y = Size.y;
            ScrollSize = newScrollSize;
        }

        private Castle.Generics.ObservableEvent<cuiScrollingWindow> _onScrollPosChange = new ObservableEvent<cuiScrollingWindow>();

        public Castle.Generics.ObservableEvent<cuiScrollingWindow> onScrollPosChange
        {
            get { return _onScrollPosChange; }
            set { _onScrollPosChange = value; }
        }

		/// <summary>
		/// ScrollPos is the negated child offset, so a position of (0,50) means children sit at an
		/// offset of (0,-50). Assigning it also stops any drag or glide through gotoState_Idle.
		/// </summary>
		public Vector2i ScrollPos
		{
			get { return -1 * ChildScreenOffset; }
			set
			{
                if (ScrollPos != value)
                {
                    setScrollPos(value);
                    gotoState_Idle();
                }
			}
		}
        /// <summary>
        /// Order matters: floor at zero, cap at MaxScrollPos, then force zero when the content
        /// fits. With content smaller than the window MaxScrollPos is negative, so the cap yields a
        /// negative value that the last test overrides. Example: ScrollSize (500,300), Size
        /// (400,400), request (150,-20) gives x 100 and y 0.
        /// </summary>
        private void setScrollPos(Vector2i value)
        {
            if (value.x < 0) value.x = 0;
            if (value.x > MaxScrollPos.x) value.x = MaxScrollPos.x;
            if (ScrollSize.x <= Size.x) value.x = 0;
            if (value.y < 0) value.y = 0;
            if (value.y > MaxScrollPos.y) value.y = MaxScrollPos.y;
            if (ScrollSize.y <= Size.y) value.y = 0;
            ChildScreenOffset = -1 * value;


            // Fires even when clamping left the position unchanged, so listeners see every drag
            // and glide step.
            if (this.onScrollPosChange != null)
            {
                this.onScrollPosChange.fire(this);
            }
        }
		public Vector2i MaxScrollPos { get { return ScrollSize - Size; } }
		
		
		/// <summary>
		/// Clips to this window's screen rectangle narrowed by the incoming bound and hands that
		/// same region to every child, so children are cut to the visible viewport rather than
		/// their own extent.
		/// </summary>
		public override void setConstrainingBoundary(BoundingRegioni _parentBoundary)
		{
			boundary = new BoundingRegioni(ScreenPos, ScreenPos + Size);
			if(_parentBoundary != null) boundary = boundary.intersect(_parentBoundary);
			
			parentBoundary = boundary;
			for (int i = 0; i < SubWindows.Count; i++)
			{
				SubWindows[i].setConstrainingBoundary(parentBoundary);
			}
		}
		/// <summary>
		/// Starts from this window's own rectangle only, without any ancestor bound.
		/// </summary>
		public override void updateBoundary()
		{
			boundary = new BoundingRegioni(ScreenPos, ScreenPos + Size);
			setConstrainingBoundary(boundary);
		}

		/// <summary>
		/// Empty, and does not call the base, so key events stop here.
		/// </summary>
		protected override void receiveKeyInput(cuiKeyEvent keyEvent)
		{
			
		}
		protected enum STATE
		{
			IDLE,
			ACTIVE_SCROLLING,
			MOMENTUM_SCROLLING,
		};
        protected STATE state = STATE.IDLE;
        /// <summary>
        /// Only an unused left press or hold inside the window starts a drag, and doing so
        /// interrupts any glide. A drag that moved is marked scrolled, and the event ending it is
        /// consumed so lower handlers do not take it as a click. Every event still reaches the base
        /// handler at the end.
        /// </summary>
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			if(state == STATE.IDLE || state == STATE.MOMENTUM_SCROLLING)
			{
				if(mouseEvent.Used == false && containsScreenPos(mouseEvent.Pos))
				{
					if(mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS)
					   || mouseEvent.isButton(0, cuiMouseEvent.MouseState.DOWN))
					{
						if(windowManager != null) windowManager.setWindowFocus(this);
						
						state = STATE.ACTIVE_SCROLLING;
						storeInitialEvent = new cuiMouseEvent(mouseEvent);
						prevMousePos = mouseEvent.Pos;
					}
				}
			}
			else if(state == STATE.ACTIVE_SCROLLING)
			{
				// Measured from the last handled position, not the press point, and scaled by
				// viewport height: at 1080 rows a single step must exceed 10.8 pixels.
				if(Vector2i.Distance(mouseEvent.Pos,prevMousePos) / windowManager.Viewport.Resolution.y > 0.01f)
				{
					scrolled = true;
				}
				else if(!scrolled && mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE))
				{
					state = STATE.IDLE;
					List<cuiInputEvent> events = new List<cuiInputEvent>();
					events.Add(storeInitialEvent);
					
					LinkedList<cuiWindow> windows = new LinkedList<cuiWindow>();
					getWindowOrder(ref windows);
					windows.RemoveLast();
				}
				    
				// Any event that does not report button 0 held ends the drag.
				if(mouseEvent.isButton(0, cuiMouseEvent.MouseState.DOWN))
				{
					updateState_ActiveScrolling(mouseEvent.Pos);
				}
				else
				{
					if(EnableScrollingMomentum)
					{
						gotoState_MomentumScrolling(prevMousePos, mouseEvent.Pos);
						if(scrolled)
						{
							mouseEvent.use();
							scrolled = false;
						}
					}
					else
					{
						state = STATE.IDLE;
						if(scrolled)
						{
							mouseEvent.use();
							scrolled = false;
						}
						storeInitialEvent = null;
					}
				}
			}
			base.receiveMouseInput(mouseEvent);
		}
		private cuiMouseEvent storeInitialEvent = null;
		private bool scrolled = false;
        private DampenCurve scrollVelocityX;
        private DampenCurve scrollVelocityY;
		/// <summary>
		/// False until the first glide creates both curves; afterwards true while either curve is
		/// unfinished.
		/// </summary>
		public bool Moving { get { return scrollVelocityX != null && scrollVelocityY != null && !(scrollVelocityX.isDone() && scrollVelocityY.isDone()); } }
        private Vector2i prevMousePos;

        private void updateState_ActiveScrolling(Vector2i curMousePos)
        {
            scroll(prevMousePos - curMousePos);
            prevMousePos = curMousePos;
        }

        /// <summary>
        /// Turns the last movement step into a velocity by dividing by this frame's elapsed time,
        /// e.g. a 12 pixel step over 0.016 gives 750 per unit time, and seeds one curve per axis.
        /// The first valAtPlusInterval call advances the curves past the frame just spent. Removing
        /// before adding keeps a single subscription. Only a window still in ACTIVE_SCROLLING
        /// enters the glide.
        /// </summary>
        private void gotoState_MomentumScrolling(Vector2i prevMousePos, Vector2i curMousePos)
        {
            if (state == STATE.ACTIVE_SCROLLING)
            {
                state = STATE.MOMENTUM_SCROLLING;
                float curTime = cuiWindowManager_Unity.get().getElapsedTime();
                scrollVelocityX = new DampenCurve(((float)(prevMousePos.x - curMousePos.x)) / curTime, 1.0f);
                scrollVelocityY = new DampenCurve(((float)(prevMousePos.y - curMousePos.y)) / curTime, 1.0f);

                scrollVelocityX.valAtPlusInterval(curTime);
                scrollVelocityY.valAtPlusInterval(curTime);

                OnUpdateEvent -= updateState_MomentumScrolling;
                OnUpdateEvent += updateState_MomentumScrolling;
            }
        }

        /// <summary>
        /// Runs each update while subscribed: advances both curves by dt and scrolls by velocity
        /// times dt, converted to integer pixels. Any state other than MOMENTUM_SCROLLING, such as
        /// a new press, makes it unsubscribe itself.
        /// </summary>
        private void updateState_MomentumScrolling()
        {
            if (state == STATE.MOMENTUM_SCROLLING)
            {
                if (scrollVelocityX.isDone() && scrollVelocityY.isDone())
                {
                    gotoState_Idle();
                }
                else
                {
                    float dt = cuiWindowManager_Unity.get().getElapsedTime();

                    Vector2f prevVelocity = new Vector2f(scrollVelocityX.valAtPlusInterval(dt),
                                                          scrollVelocityY.valAtPlusInterval(dt));

                    scroll(new Vector2i(prevVelocity * dt));
                }
            }
            else
            {
                gotoState_Idle();
            }
        }

        private void gotoState_Idle()
        {
            state = STATE.IDLE;
            OnUpdateEvent -= updateState_MomentumScrolling;
		}

		/// <summary>
		/// Only the finger that began the drag moves it; events from other fingers fall through to
		/// the base.
		/// </summary>
		private int activeTouchID;
        private Vector2f prevTouchPos;
		
		/// <summary>
		/// Unlike the mouse path, a touch starting during a glide takes focus but does not begin a
		/// new drag, since the state is not IDLE; only MOVED events are consumed.
		/// </summary>
		protected override void receiveTouchInput(cuiTouchEvent touchEvent)
		{
			if(touchEvent.Used == false && containsScreenPos(new Vector2i(touchEvent.Pos))
				 && touchEvent.State == cuiTouchEvent.TouchState.STARTED)
			{
				if(windowManager != null) windowManager.setWindowFocus(this);
				
				if(state == STATE.IDLE)
				{
					state = STATE.ACTIVE_SCROLLING;
					prevTouchPos = touchEvent.Pos;
					activeTouchID = touchEvent.FingerID;
				}
			}
			else if(state == STATE.ACTIVE_SCROLLING && activeTouchID == touchEvent.FingerID)
			{
				if(touchEvent.State == cuiTouchEvent.TouchState.MOVED)
				{
					// Finger moves down 20 pixels, the delta is -20, so ScrollPos drops by 20 and
					// the child offset grows by 20.
					scroll(new Vector2i(prevTouchPos - touchEvent.Pos));
					prevTouchPos = touchEvent.Pos;
					touchEvent.use();
				}
				else if(touchEvent.State == cuiTouchEvent.TouchState.ENDED
				        || touchEvent.State == cuiTouchEvent.TouchState.CANCELED
				        || touchEvent.State == cuiTouchEvent.TouchState.ERROR)
				{
					if(EnableScrollingMomentum)
					{
                        gotoState_MomentumScrolling(new Vector2i(prevTouchPos), new Vector2i(touchEvent.Pos));
					}
					else
					{
						state = STATE.IDLE;
					}
				}
			}
			base.receiveTouchInput(touchEvent);
		}

        /// <summary>
        /// Subscribes to the child's size, position and visibility events so the extent stays
        /// current, then recomputes at once; removeSubWindow undoes exactly these three
        /// subscriptions.
        /// </summary>
        public override bool addSubWindow(cuiWindow window)
        {
            if (window != null)
            {
                base.addSubWindow(window);
                window.OnSizeEvent += onChildResize;
                window.OnPosEvent += onChildResize;
                window.onWindowShowEvent += onChildShow;
                onChildResize(window);
                return true;
            }
            return false;
        }

        /// <summary>
        /// If this removed the last child, onChildResize does nothing and ScrollSize keeps its
        /// previous value.
        /// </summary>
        public override bool removeSubWindow(cuiWindow window)
        {
            if (window != null)
            {
                base.removeSubWindow(window);
                window.OnSizeEvent -= onChildResize;
                window.OnPosEvent -= onChildResize;
                window.onWindowShowEvent -= onChildShow;
                onChildResize(window);
                return true;
            }
            return false;
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();
            attributes.Add(cuiFactory.makeScrollSizeAttr(ScrollSize));
            attributes.Add(cuiFactory.makeScrollPosAttr(ScrollPos));
            attributes.Add(cuiFactory.makeAutoScrollSizeAttr(AutoScrollSize));
            // These two literal keys match the cases in setWindowDataAttributes.
            attributes.Add(cuiFactory.makeAttr("EnableScrollingMomentum", EnableScrollingMomentum));
            attributes.Add(cuiFactory.makeAttr("AutoScrollSizeRecursive", AutoScrollSizeRecursive));
            return attributes;
        }

        /// <summary>
        /// Applies pairs in list order through the public setters, so their side effects run: a
        /// ScrollPos listed before ScrollSize is clamped against the older extent, and
        /// AutoScrollSize set true recomputes and can replace a ScrollSize read earlier. Keys not
        /// matched here are left to the base call.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair pair = null;
            for(int i = 0; i < attributes.Count; i++)
            {
                pair = attributes[i];
                switch(pair.Key)
                {
                    case "ScrollSize":
                        ScrollSize = cuiFactory.parseSize(pair.Value);
                        break;
                    case "ScrollPos":
                        ScrollPos = cuiFactory.parsePos(pair.Value);
                        break;
                    case "AutoScrollSize":
                        AutoScrollSize = cuiFactory.parseBool(pair.Value);
                        break;
                    case "AutoScrollSizeRecursive":
                        AutoScrollSizeRecursive = cuiFactory.parseBool(pair.Value);
                        break;
                    case "EnableScrollingMomentum":
                        EnableScrollingMomentum = cuiFactory.parseBool(pair.Value);
                        break;
                }
            }
        }
	}
}
