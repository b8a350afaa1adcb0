/*
 * Drags a window by its button: onClick stores the start position and subscribes the move and
 * release handlers, _onMove shifts the window by the pointer's change since the previous mouse
 * event, and onRelease unsubscribes them. _onMove uses one of three modes: relative position when
 * the window uses it and there is no bounding window, screen position limited by a bounding
 * window, or plain position. onRelease can roll the window back to the stored start position when
 * validateStop returns false. prevMouse, relPrevMouse, originalPos and originalRelativePos carry
 * state between these calls.
 */
using UnityEngine;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    public class WindowDragNDrop
    {
        /// <summary>
        /// The window that gets repositioned; the single-button constructors set it to the button
        /// itself, so the button drags itself.
        /// </summary>
        protected cuiWindow moveWindow;
        protected cuiButton button;
        protected cuiWindow boundingWindow;
        protected bool useEdge;
        protected Vector2f ButtonSize;

        public event Defines.BasicDelegate onStart;
        public event Defines.BasicValidateDelegate validateStop;
        public event Defines.BasicDelegate onMove;
        public event Defines.BasicDelegate onStop;

        protected bool disable;

        protected bool lockX = false;
        protected bool lockY = false;
        protected Vector2i originalPos;
        protected Vector2f originalRelativePos;
        protected Vector2i prevMouse;
        protected Vector2f relPrevMouse;

        public WindowDragNDrop(cuiButton source)
        {
            moveWindow = source;
            button = source;
            ButtonSize = source.RelativeSize;
            button.onClickDelegate += onClick;
        }
        
        public WindowDragNDrop(cuiWindow target, cuiButton source)
        {
            moveWindow = target;
            button = source;
            button.onClickDelegate += onClick;
        }

        /// <summary>
        /// With useEdge, the pointer must stay half the window's size inside the bounding window's
        /// edges before an axis moves.
        /// </summary>
        public WindowDragNDrop(cuiButton source, cuiWindow boundingWindow, bool useEdge)
        {
            moveWindow = source;
            button = source;
            this.boundingWindow = boundingWindow;
            this.useEdge = useEdge;
            button.onClickDelegate += onClick;
        }

        //Basic Accessors
        public bool Disable { get { return disable; } set { disable = value; } }

        /// <summary>
        /// Setting a lock stores the current position, so the locked axis is held where the window
        /// was when the lock changed; onClick stores it again when a drag starts.
        /// </summary>
        public bool LockX { get { return lockX; } set { originalPos = moveWindow.Pos; originalRelativePos = moveWindow.RelativePos; lockX = value; } }
        public bool LockY { get { return lockY; } set { originalPos = moveWindow.Pos; originalRelativePos = moveWindow.RelativePos; lockY = value; } }

        public cuiWindow TargetWindow { get { return moveWindow; } }
        public cuiButton Button { get { return button; } }

        public Vector2i OriginalPos { get { return originalPos; } }
        public Vector2i PrevMouse { get { return prevMouse; } }

        //Listener
        protected void onClick(cuiButton button)
        {
            if (Disable)
            {
                return;
            }
            // These handlers are added on each click and removed in onRelease; an exit counts as a
            // release, so the drag ends when the pointer leaves the button.
            button.OnMouseEvent += _onMove;
            button.onReleaseDelegate += onRelease;
            button.onExitDelegate += onRelease;
            // A zeroed prevMouse marks the first move event, which only records the pointer and
            // does not move the window.
            prevMouse = new Vector2i(0, 0);
            originalPos = moveWindow.Pos;
            originalRelativePos = moveWindow.RelativePos;
            if (onStart != null)
            {
                onStart(this);
            }
        }

        protected void _onMove(cuiMouseEvent ev)
        {
            if (Disable)
            {
                return;
            }
            Vector2i ePos = ev.Pos;
            // Converts the pointer to relative units by dividing by a fraction of the viewport
            // resolution; for example, a resolution x of 1000 and a pointer x of 327 give about
            // 0.5.
            Vector2f reEpos = new Vector2f(ev.Pos.x / (moveWindow.WindowManager.getViewport().Resolution.x * 0.6536f), ev.Pos.y / (moveWindow.WindowManager.getViewport().Resolution.y * 0.77976f));
            // Both coordinates must be nonzero, so a previous sample at x 0 or y 0 is treated like
            // no sample and this event does not move the window.
            if (prevMouse.x != 0 && prevMouse.y != 0)
            {
                if (moveWindow.UseRelativePos && boundingWindow == null)
                {
                    // Adds the relative delta, then clamps x to 0 through 0.751 and y to 0 through
                    // 0.891; the locks are applied after the clamps and restore the stored axis.
                    moveWindow.RelativePos = moveWindow.RelativePos + reEpos + -1 * relPrevMouse;
                    if (moveWindow.RelativePos.x <= 0)
                    {
                        moveWindow.RelativePos = new Vector2f(0, moveWindow.RelativePos.y);
                    }
                    if (moveWindow.RelativePos.x >= 1f - .249f)
                    {
                        moveWindow.RelativePos = new Vector2f(1f - .249f, moveWindow.RelativePos.y);
                    }
                    if (moveWindow.RelativePos.y <= 0)
                    {
                        moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, 0);
                    }
                    if (moveWindow.RelativePos.y >= 1f - .109f)
                    {
                        moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, 1f - .109f);
                    }
                    if (lockX)
                    {
                        moveWindow.RelativePos = new Vector2f(originalRelativePos.x, moveWindow.RelativePos.y);
                    }
                    if (lockY)
                    {
                        moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, originalRelativePos.y);
                    }
                }
                else if (boundingWindow != null)
                {
                    // An axis moves only while the pointer is inside the bounding window, shrunk
                    // by half the window size when useEdge is set; for example, a bound at x 100
                    // with width 400 and a window 60 wide allow pointer x 130 through 470.
                    float WidthOfButton = useEdge ? moveWindow.Size.x / 2 : 0;
                    float MaxScreenX = boundingWindow.ScreenPos.x + boundingWindow.Size.x;
                    float MinScreenX = boundingWindow.ScreenPos.x;

                    float HeightOfButton = useEdge ? moveWindow.Size.y / 2 : 0;
                    float MaxScreenY = boundingWindow.ScreenPos.y + boundingWindow.Size.y;
                    float MinScreenY = boundingWindow.ScreenPos.y;

                    float x = ((ev.Pos.x >= MinScreenX + WidthOfButton) && (ev.Pos.x <= MaxScreenX - WidthOfButton)) ? moveWindow.ScreenPos.x + ev.Pos.x + -1 * prevMouse.x : moveWindow.ScreenPos.x;
                    float y = ((ev.Pos.y >= MinScreenY + HeightOfButton) && (ev.Pos.y <= MaxScreenY - HeightOfButton)) ? moveWindow.ScreenPos.y + ev.Pos.y + -1 * prevMouse.y : moveWindow.ScreenPos.y;
                    moveWindow.ScreenPos = new Vector2i(x, y);

                    // After the locks, Pos is clamped so that Pos plus half the window size stays
                    // between 0 and the bounding window's size on each axis.
                    if (lockX) moveWindow.Pos = new Vector2i(originalPos.x, moveWindow.Pos.y);
                    if (lockY) moveWindow.Pos = new Vector2i(moveWindow.Pos.x, originalPos.y);
                    if (moveWindow.Pos.x + moveWindow.Size.x / 2 < 0)
                    { moveWindow.Pos = new Vector2i(0 - moveWindow.Size.x / 2, moveWindow.Pos.y); }
                    if (moveWindow.Pos.x + moveWindow.Size.x / 2 > boundingWindow.Size.x)
                    { moveWindow.Pos = new Vector2i(boundingWindow.Size.x - moveWindow.Size.x / 2, moveWindow.Pos.y); }
                    if (moveWindow.Pos.y + moveWindow.Size.y / 2 < 0)
                    { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, 0 - moveWindow.Size.y / 2); }
                    if (moveWindow.Pos.y + moveWindow.Size.y / 2 > boundingWindow.Size.y)
                    { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, boundingWindow.Size.y - moveWindow.Size.y / 2); }
                }
                else
                {
                    // Without a bounding window or relative positioning, the pixel delta is added
                    // with no clamping; only the locks limit it.
                    moveWindow.Pos = moveWindow.Pos + ev.Pos + -1 * prevMouse;
                    if (lockX) moveWindow.Pos = new Vector2i(originalPos.x, moveWindow.Pos.y);
                    if (lockY) moveWindow.Pos = new Vector2i(moveWindow.Pos.x, originalPos.y);
                }

            }
            // Stored after the move, so the next event's delta is measured from this event.
            prevMouse = ePos;
            relPrevMouse = reEpos;
            if (onMove != null)
            {
                onMove(this);
            }
        }

        protected void onRelease(cuiButton button)
        {
            // Handlers are detached before the Disable check, so a drag disabled partway through
            // still stops listening.
            button.OnMouseEvent -= _onMove;
            button.onReleaseDelegate -= onRelease;
            button.onExitDelegate -= onRelease;

            if (Disable)
            {
                return;
            }
            // A veto from validateStop restores the position stored at the click or at the last
            // lock change; onStop fires in either case.
            if (validateStop != null && (!validateStop(this)))
            {
                if (moveWindow.UseRelativePos) moveWindow.RelativePos = originalRelativePos;
                else moveWindow.Pos = originalPos;
            }
            if (onStop != null)
            {
                onStop(this);
            }
        }

    }
}
