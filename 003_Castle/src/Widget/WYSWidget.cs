/*
 * Turns a cuiObject into an on-screen editing overlay for whichever window the user clicks, with
 * four corner handles to resize it, mouse dragging and arrow keys to move it, and a pop-up text
 * editor for text controls. A left press reported by the window manager is routed to assign, which
 * re-parents the handles and editor window onto the chosen target and subscribes update,
 * onMouseClick and onKeyInput to that target's events. Every frame, update turns the mouse
 * movement since the drag began into offsets in viewport resolution units and feeds new geometry
 * through updatePose. The state and clickstate fields, the captured start geometry and the corner
 * flags are shared by all of these handlers, so a drag works only if activateResize or
 * activateReposition recorded its baseline before update reads it.
 */
using System.Collections.Generic;
using Castle.Generics;
using Castle.Layouts;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    /// <summary>
    /// One instance is built once and then moved between targets through assign and unAssign; its
    /// handles and editor window are reused rather than recreated.
    /// </summary>
    public class WYSWidget : cuiObject
    {
        /// <summary>
        /// NONE when idle, RESIZE while a corner handle is held, REPOS while the body of the target
        /// is dragged; update reads it every frame to pick which geometry to write.
        /// </summary>
        private STATE state = STATE.NONE;
        /// <summary>
        /// Double-click detector: NONE, then SINGLE after the first press, and DOUBLE only for an
        /// instant before handleClick resets it and opens the editor.
        /// </summary>
        private CLICKSTATE clickstate = CLICKSTATE.NONE;
        /// <summary>
        /// Set by assign; activateTextEditor relies on it to guarantee the target can be cast to
        /// cuiTextControl.
        /// </summary>
        protected bool allowTextValueEditor = false;
        public cuiWindow textEditorWindow = null;
        private cuiLabel textValueLabel = null;
        private Castle.cuiTextArea textArea = null;

        // double click window
        protected float clickTime = 0;
        /// <summary>
        /// In seconds, compared against Time.time; a SINGLE click older than this is dropped by
        /// update.
        /// </summary>
        protected float clickTimeoutThresh = 0.5f;
        protected bool handlingClick = false;
        /// <summary>
        /// Half-width in mouse pixels of the square a second click must land in; differences must
        /// be strictly inside it, so at most 4 pixels either way.
        /// </summary>
        protected int nearbyClickWindowSz = 5;
        /// <summary>
        /// Raw Input.mousePosition of the first click, not scaled to viewport units.
        /// </summary>
        protected int clickedX = 0;
        protected int clickedY = 0;

        /// <summary>
        /// The window being edited; null between unAssign and the next assign, and most handlers
        /// read its Pos and Size without checking.
        /// </summary>
        protected cuiWindow targetWindow = null;
        protected cuiWindowManager winMgr = null;
        protected cuiViewport viewport = null;

        public cuiButton NEButton = null;
        public cuiButton NWButton = null;
        public cuiButton SEButton = null;
        public cuiButton SWButton = null;
        /// <summary>
        /// Which corner is being dragged; set by onResizeButtonClick from the handle's Name and
        /// cleared only by onResizeButtonRelease.
        /// </summary>
        protected bool resizeNE = false;
        protected bool resizeNW = false;
        protected bool resizeSE = false;
        protected bool resizeSW = false;

        /// <summary>
        /// Baseline geometry of the target at the start of a drag; update adds the mouse offsets to
        /// these, not to the live values, so rounding does not accumulate from frame to frame.
        /// </summary>
        protected int target_init_x = 0;
        protected int target_init_y = 0;
        protected int target_init_width = 0;
        protected int target_init_height = 0;

        /// <summary>
        /// Mouse position when a resize or reposition began, in screen pixels.
        /// </summary>
        protected float mouse_init_x = 0;
        protected float mouse_init_y = 0;
        /// <summary>
        /// Mouse travel since the drag began, converted to viewport resolution units by update.
        /// </summary>
        protected float xOffset = 0;
        protected float yOffset = 0;

        /// <summary>
        /// Screen pixels per resolution unit on each axis, recomputed every frame from the
        /// viewport.
        /// </summary>
        private double ratio_w = 0;
        private double ratio_h = 0;
        /// <summary>
        /// Holds the NW, NE, SW and SE handles and then the editor window, in that order.
        /// </summary>
        public List<object> childButtons = new List<object>();

        /// <summary>
        /// Changing the manager moves the onFocusClick subscription, so the widget listens to
        /// exactly one manager; assigning the same manager again does nothing.
        /// </summary>
        public cuiWindowManager WinMgr 
        {
            get { return winMgr; }
            set
            {
                if (this.winMgr != value)
                {
                    if (this.winMgr != null)
                    {
                        // Removing a newly built delegate works because delegates compare equal by
                        // target and method, so this detaches the handler added earlier.
                        this.winMgr.OnMouseEvent -= new Defines.MouseEventDelegate(onFocusClick);
                    }
                    this.winMgr = value;
                    this.winMgr.OnMouseEvent += new Defines.MouseEventDelegate(onFocusClick);
                }
            }
        }

        /// <summary>
        /// Drag mode of the widget.
        /// </summary>
        private enum STATE
        {
            NONE,
            RESIZE,
            REPOS
        };

        /// <summary>
        /// Progress of double-click detection.
        /// </summary>
        private enum CLICKSTATE
        {
            NONE,
            SINGLE,
            DOUBLE
        };

        /// <summary>
        /// Builds the four 20x20 corner handles with shared click and release handlers, and a
        /// hidden 300x200 editor window holding a label and a text area; none of them has a parent
        /// until assign.
        /// </summary>
        public WYSWidget()
        {
            NEButton = cuiButton_Unity.makeButton_Unity(null);
            // onResizeButtonClick tells the corners apart only by these names, so renaming a
            // handle stops its corner from resizing.
            NEButton.Name = "NE";
            NEButton.Pos = new Vector2i(0, 0);
            NEButton.Size = new Vector2i(20, 20);
            NEButton.OnClickDelegate += new SenderDelegate<cuiButton>(onResizeButtonClick);
            NEButton.OnReleaseDelegate += new SenderDelegate<cuiButton>(onResizeButtonRelease);

            NWButton = cuiButton_Unity.makeButton_Unity(null);
            NWButton.Name = "NW";
            NWButton.Pos = new Vector2i(0, 0);
            NWButton.Size = new Vector2i(20, 20);
            NWButton.OnClickDelegate += new SenderDelegate<cuiButton>(onResizeButtonClick);
            NWButton.OnReleaseDelegate += new SenderDelegate<cuiButton>(onResizeButtonRelease);

            SEButton = cuiButton_Unity.makeButton_Unity(null);
            SEButton.Name = "SE";
            SEButton.Pos = new Vector2i(0, 0);
            SEButton.Size = new Vector2i(20, 20);
            SEButton.OnClickDelegate += new SenderDelegate<cuiButton>(onResizeButtonClick);
            SEButton.OnReleaseDelegate += new SenderDelegate<cuiButton>(onResizeButtonRelease);

            SWButton = cuiButton_Unity.makeButton_Unity(null);
            SWButton.Name = "SW";
            SWButton.Pos = new Vector2i(0, 0);
            SWButton.Size = new Vector2i(20, 20);
            SWButton.OnClickDelegate += new SenderDelegate<cuiButton>(onResizeButtonClick);
            SWButton.OnReleaseDelegate += new SenderDelegate<cuiButton>(onResizeButtonRelease);

            // Starts hidden; activateTextEditor shows it and deactivateTextEditor hides it again.
            textEditorWindow = cuiWindow.makeWindow(null, string.Empty);
            textEditorWindow.DebugBorder = true;
            textEditorWindow.Size = new Vector2i(300, 200);
            textEditorWindow.Pos = new Vector2i(0, 0);
            textEditorWindow.Show = false;

            textValueLabel = cuiLabel.makeLabel(textEditorWindow, "Value:", "textValueLabel");
            textValueLabel.Pos = new Vector2i(0, 20);
            textValueLabel.Size = new Vector2i(50, 20);

            textArea = cuiTextArea.makeTextArea(textEditorWindow);
            textArea.Pos = new Vector2i(60, 20);
            textArea.Size = new Vector2i(230, 160);

            childButtons.Add(NWButton);
            childButtons.Add(NEButton);
            childButtons.Add(SWButton);
            childButtons.Add(SEButton);
            childButtons.Add(textEditorWindow);
        }

        /// <summary>
        /// Attaches the widget to a window, detaching from any previous target first; passing null
        /// leaves the widget unattached.
        /// </summary>
        public void assign(cuiWindow target)
        {
            // Clicking one of the widget's own handles or the editor must not make the widget edit
            // its own parts, so such windows are ignored and the current target stays.
            if (isWidgetMember(target))
            {
                return;
            }

            // Re-assigning the same target also passes through here, which drops and re-adds the
            // event subscriptions so they are never doubled.
            if (targetWindow != null)
            {
                unAssign();
            }

            targetWindow = target;
            if (target != null)
            {
                WinMgr = targetWindow.WindowManager;
                
                // Only static text controls get the editor; cuiTextControlDynamic is excluded even
                // though it is tested after the base type.
                if (targetWindow is cuiTextControl && !(targetWindow is cuiTextControlDynamic))
                {
                    allowTextValueEditor = true;
                }
                else
                {
                    allowTextValueEditor = false;
                }

                // Parenting to the target makes handle and editor positions relative to the
                // target, which is why updateWidgetMemberPositions can use offsets such as -20 and
                // Size.x.
                if (NEButton != null)
                {
                    NEButton.Parent = targetWindow;
                }

                if (NWButton != null)
                {
                    NWButton.Parent = targetWindow;
                }

                if (SEButton != null)
                {
                    SEButton.Parent = targetWindow;
                }

                if (SWButton != null)
                {
                    SWButton.Parent = targetWindow;
                }

                if (textEditorWindow != null)
                {
                    textEditorWindow.Parent = targetWindow;
                }

                // Initial baseline, so a drag that starts before any release still has real
                // values.
                target_init_x = targetWindow.Pos.x;
                target_init_y = targetWindow.Pos.y;
                target_init_width = targetWindow.Size.x;
                target_init_height = targetWindow.Size.y;

                // These are removed with matching delegates in unAssign; update only runs while a
                // target is assigned.
                this.targetWindow.OnUpdateEvent += new Defines.OnWindowUpdate(update);
                this.targetWindow.OnMouseEvent += new Defines.MouseEventDelegate(onMouseClick);
                this.targetWindow.OnKeyEvent += new Defines.KeyEventDelegate(onKeyInput);

                // Needed by update for the pixel ratios and by the editor placement for the
                // resolution width.
                viewport = winMgr.getViewport();

                updateWidgetMemberPositions();
            }
        }

        /// <summary>
        /// Detaches the handles and editor from the target, removes the target's event handlers,
        /// ends any drag, hides the editor and clears the baseline.
        /// </summary>
        public void unAssign()
        {
            NEButton.Parent = null;
            NWButton.Parent = null;
            SEButton.Parent = null;
            SWButton.Parent = null;
            textEditorWindow.Parent = null;

            if (targetWindow != null)
            {
                this.targetWindow.OnUpdateEvent -= new Defines.OnWindowUpdate(update);
                this.targetWindow.OnMouseEvent -= new Defines.MouseEventDelegate(onMouseClick);
                this.targetWindow.OnKeyEvent -= new Defines.KeyEventDelegate(onKeyInput);
            }

            releaseState();
            deactivateTextEditor();

            target_init_x = 0;
            target_init_y = 0;
            target_init_width = 0;
            target_init_height = 0;
            targetWindow = null;
        }

        /// <summary>
        /// Records the mouse and target geometry that update measures a corner drag against; it
        /// overrides a reposition already in progress.
        /// </summary>
        public void activateResize()
        {
            state = STATE.RESIZE;
            mouse_init_x = Input.mousePosition.x;
            mouse_init_y = Input.mousePosition.y;
            target_init_x = targetWindow.Pos.x;
            target_init_y = targetWindow.Pos.y;
            target_init_width = targetWindow.Size.x;
            target_init_height = targetWindow.Size.y;
        }

        /// <summary>
        /// Shows the editor beside the target, preferring the right side and flipping to the left
        /// when it would pass the viewport's resolution width, then loads the target's text into
        /// the text area.
        /// </summary>
        public void activateTextEditor()
        {
            if (!allowTextValueEditor)
            {
                return;
            }

            // Same placement rule as updateWidgetMemberPositions, so opening the editor and later
            // resizes agree on the side.
            int edWindowEdge = 0;
            if (textEditorWindow != null && NEButton != null)
            {
                edWindowEdge = targetWindow.Size.x + targetWindow.getScreenPos().x + textEditorWindow.Size.x + NEButton.Size.x;
            }

            bool defaultPos = true;
            if (edWindowEdge > viewport.Resolution.x)
            {
                defaultPos = false;
            }
            
            if (defaultPos)
            {
                textEditorWindow.Pos = new Vector2i(targetWindow.Size.x + NWButton.Size.x, 0);
            }
            else
            {
                textEditorWindow.Pos = new Vector2i(-textEditorWindow.Size.x - NEButton.Size.x, 0);
            }

            // Both the text object and its RawValue are handed over, so the text area receives the
            // control's text and its raw value separately.
            textArea.setText(((cuiTextControl)targetWindow).Text);
            textArea.Value = ((cuiTextControl)targetWindow).Text.RawValue;          
            textEditorWindow.Show = true;
        }

        public void deactivateTextEditor()
        {
            if (textEditorWindow != null)
            {
                textEditorWindow.Show = false;
            }
        }

        /// <summary>
        /// Starts a body drag only from idle, so a press during a resize does not switch modes; the
        /// target baseline is the one kept current by releaseState.
        /// </summary>
        public void activateReposition()
        {
            if (state == STATE.NONE)
            {
                state = STATE.REPOS;
                mouse_init_x = Input.mousePosition.x;
                mouse_init_y = Input.mousePosition.y;
            }
        }

        /// <summary>
        /// Ends any drag and stores the target's current position as the next baseline, so the next
        /// drag starts from where this one left the window.
        /// </summary>
        public void releaseState()
        {
            state = STATE.NONE;
            if (targetWindow != null)
            {
                target_init_x = targetWindow.Pos.x;
                target_init_y = targetWindow.Pos.y;
            }
        }

        /// <summary>
        /// Runs every frame through the target's OnUpdateEvent; it applies the active drag and
        /// expires stale single clicks.
        /// </summary>
        public void update()
        {
            // Example: ScreenSize.x 1600 and Resolution.x 800 give ratio_w 2, so a 10-pixel mouse
            // move yields xOffset 5.
            ratio_w = (double)viewport.ScreenSize.x / (double)viewport.Resolution.x;
            ratio_h = (double)viewport.ScreenSize.y / (double)viewport.Resolution.y;
            float mouseX = Input.mousePosition.x;
            float mouseY = Input.mousePosition.y;
            xOffset = (float)((1 / ratio_w) * (mouseX - mouse_init_x));
            // Mouse y grows upward here while window y grows the other way, as the UP key's -1
            // step also shows, so yOffset is subtracted from positions.
            yOffset = (float)((1 / ratio_h) * (mouseY - mouse_init_y));
            
            if (state == STATE.RESIZE)
            {
                // NE keeps the bottom edge fixed: from 100x50 at y 40, offsets +8 and +6 give
                // 108x56 at y 34, and 34+56 still equals 40+50.
                if (resizeNE)
                {
                    int new_width = (int)(target_init_width + xOffset);
                    int new_height = (int)(target_init_height + yOffset);
                    int new_pos_x = targetWindow.Pos.x;
                    int new_pos_y = (int)(target_init_y - yOffset);

                    updatePose(new_width, new_height, new_pos_x, new_pos_y);
                    updateWidgetMemberPositions();
                }

                // NW grows leftward and upward: x moves by xOffset while width shrinks by it, so
                // the right and bottom edges stay put.
                if (resizeNW)
                {
                    int new_width = (int)(target_init_width - xOffset);
                    int new_height = (int)(target_init_height + yOffset);
                    int new_pos_x = (int)(target_init_x + xOffset);
                    int new_pos_y = (int)(target_init_y - yOffset);

                    updatePose(new_width, new_height, new_pos_x, new_pos_y);
                    updateWidgetMemberPositions();
                }

                // SE keeps the top-left corner: dragging down gives a negative yOffset, which
                // increases the height.
                if (resizeSE)
                {
                    int new_width = (int)(target_init_width + xOffset);
                    int new_height = (int)(target_init_height - yOffset);
                    int new_pos_x = targetWindow.Pos.x;
                    int new_pos_y = target_init_y;

                    updatePose(new_width, new_height, new_pos_x, new_pos_y);
                    updateWidgetMemberPositions();
                }

                // SW keeps the right and top edges: x follows the mouse and the width shrinks by
                // the same amount.
                if (resizeSW)
                {
                    int new_width = (int)(target_init_width - xOffset);
                    int new_height = (int)(target_init_height - yOffset);
                    int new_pos_x = (int)(target_init_x + xOffset);
                    int new_pos_y = target_init_y;

                    updatePose(new_width, new_height, new_pos_x, new_pos_y);
                    updateWidgetMemberPositions();
                }
            }
            // Body drag moves the window by the offsets and keeps its current size.
            if (state == STATE.REPOS)
            {
                int new_pos_x = (int)(target_init_x + xOffset);
                int new_pos_y = (int)(target_init_y - yOffset);
                updatePose(targetWindow.Size.x, targetWindow.Size.y, new_pos_x, new_pos_y);
            }
            
            // single click timeout
            if (clickstate != CLICKSTATE.NONE)
            {
                // A first click that sees no second one within the threshold is forgotten, so two
                // slow clicks count as two singles.
                if ((Time.time - clickTime) > clickTimeoutThresh)
                {
                    clickTimeout();
                }
            }
        }

        /// <summary>
        /// Writes new geometry to the target; width and height are in resolution units and are
        /// turned into a relative size when the target sizes itself relatively.
        /// </summary>
        protected void updatePose(int new_width, int new_height, int new_pos_x, int new_pos_y)
        {
            if (!targetWindow.UseRelativePos)
            {
                targetWindow.Pos = new Vector2i(new_pos_x, new_pos_y);
            }
            else
            {
                targetWindow.Pos = new Vector2i(new_pos_x, new_pos_y);
                targetWindow.UseRelativePos = true;
            }

            if (!targetWindow.UseRelativeSize)
            {
                targetWindow.Size = new Vector2i(new_width, new_height);
            }
            else
            {
                // Size divided by RelativeSize gives units per 1.0 of relative size; for Size.x
                // 200 and RelativeSize.x 0.5 that is 400, so a new width of 300 becomes 0.75.
                targetWindow.RelativeSize = new Vector2f(new_width / (targetWindow.Size.x / targetWindow.RelativeSize.x), new_height / (targetWindow.Size.y / targetWindow.RelativeSize.y));
            }
        }

        /// <summary>
        /// Hangs the handles just outside the target's corners and places the editor beside it; it
        /// must run after every size change, since the right-hand handles depend on Size.
        /// </summary>
        protected void updateWidgetMemberPositions()
        {
            if (targetWindow != null)
            {
                if (NEButton != null)
                {
                    // The NE and NW handles sit 10 units above the top edge; the left handles
                    // start 20 units left of the target, their full width.
                    NEButton.Pos = new Vector2i(targetWindow.Size.x, -10);
                }

                if (NWButton != null)
                {
                    NWButton.Pos = new Vector2i(-20, -10);
                }

                if (SEButton != null)
                {
                    SEButton.Pos = new Vector2i(targetWindow.Size.x, targetWindow.Size.y);
                }

                if (SWButton != null)
                {
                    SWButton.Pos = new Vector2i(-20, targetWindow.Size.y);
                }

                // calculate right edge of text edit window
                int edWindowEdge = 0;
                // Example: width 100 at screen x 500, editor 300 and handle 20 give an edge of
                // 920; with Resolution.x 800 the editor goes left at x -320, otherwise right at
                // 120. With no editor or NE handle the edge stays 0 and the right side is kept.
                if (textEditorWindow != null && NEButton != null)
                {
                    edWindowEdge = targetWindow.Size.x + targetWindow.getScreenPos().x + textEditorWindow.Size.x + NEButton.Size.x;
                }

                // determine where to position the text editor
                bool defaultPos = true;
                if (edWindowEdge > viewport.Resolution.x)
                {
                    defaultPos = false;
                }

                if (NWButton != null && NEButton != null)
                {
                    if (defaultPos)
                    {
                        textEditorWindow.Pos = new Vector2i(targetWindow.Size.x + NWButton.Size.x, 0);
                    }
                    else
                    {
                        textEditorWindow.Pos = new Vector2i(-textEditorWindow.Size.x - NEButton.Size.x, 0);
                    }
                }
            }
        }

        /// <summary>
        /// True for the four handles, the editor window and its label and text area.
        /// </summary>
        public bool isWidgetMember(cuiWindow window)
        {
            return (window == NEButton || window == NWButton || window == SEButton || window == SWButton || window == textValueLabel || window == textArea || window == textEditorWindow);
        }

        /// <summary>
        /// Captures the drag baseline first, then flags the corner named by the sender; update
        /// reads the flag on the next frame.
        /// </summary>
        protected void onResizeButtonClick(cuiButton sender)
        {
            activateResize();
            if (sender.Name == "NE")
            {
                resizeNE = true;
            }
            if (sender.Name == "NW")
            {
                resizeNW = true;
            }
            if (sender.Name == "SE")
            {
                resizeSE = true;
            }
            if (sender.Name == "SW")
            {
                resizeSW = true;
            }
        }

        /// <summary>
        /// Stores the final size and position as the new baseline and clears every corner flag so
        /// update stops resizing.
        /// </summary>
        protected void onResizeButtonRelease(cuiButton sender)
        {

            releaseState();
            target_init_width = targetWindow.Size.x;
            target_init_height = targetWindow.Size.y;
            target_init_x = targetWindow.Pos.x;
            target_init_y = targetWindow.Pos.y;
            resizeNE = false;
            resizeNW = false;
            resizeSE = false;
            resizeSW = false;
        }

        /// <summary>
        /// Arrow keys nudge the target by one unit, ignoring events another handler already used.
        /// </summary>
        protected void onKeyInput(cuiKeyEvent keyEvent)
        {
            if (!keyEvent.Used)
            {
                Vector2i windowPos = targetWindow.Pos;
                
                bool useKeyEvent = false;
                // Only the first matching key in this chain is handled per event, so one event
                // moves along one axis.
                if (keyEvent.isKey(Defines.Keycode.UP, cuiKeyEvent.KeyState.PRESS))
                {
                    windowPos.y += -1;
                    useKeyEvent = true;
                }
                else if (keyEvent.isKey(Defines.Keycode.DOWN, cuiKeyEvent.KeyState.PRESS))
                {
                    windowPos.y += 1;
                    useKeyEvent = true;
                }
                else if (keyEvent.isKey(Defines.Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS))
                {
                    windowPos.x += 1;
                    useKeyEvent = true;
                }
                else if (keyEvent.isKey(Defines.Keycode.LEFT, cuiKeyEvent.KeyState.PRESS))
                {
                    windowPos.x += -1;
                    useKeyEvent = true;
                }

                if (useKeyEvent)
                {
                    updatePose(targetWindow.Size.x, targetWindow.Size.y, windowPos.x, windowPos.y);
                    // Marking the event used keeps other listeners from acting on the same key
                    // press.
                    keyEvent.use();
                }
            }
        }

        /// <summary>
        /// Left button DOWN inside the target starts a body drag; any other left-button state ends
        /// one. A PRESS inside the target also feeds double-click detection.
        /// </summary>
        protected void onMouseClick(cuiMouseEvent ev)
        { 
            // setup repositioning window
            if (ev.button(0) == cuiMouseEvent.MouseState.DOWN)
            {
                if (state == STATE.NONE)
                {
                    if (targetWindow.containsScreenPos(ev.Pos))
                    {
                        activateReposition();
                    }
                }
            }
            else 
            {
                // Only a reposition is ended here; a corner resize ends through
                // onResizeButtonRelease.
                if (state == STATE.REPOS)
                {
                    releaseState();
                }
            }

            if (ev.button(0) == cuiMouseEvent.MouseState.PRESS)
            {
                if (targetWindow.containsScreenPos(ev.Pos))
                {
                    handleClick();
                }
            }
        }
        
        /// <summary>
        /// Subscribed on the window manager, so it sees presses anywhere: the window under the
        /// pointer gets focus and becomes the widget's target.
        /// </summary>
        protected void onFocusClick(cuiMouseEvent ev)
        {
            if (ev.button(0) == cuiMouseEvent.MouseState.PRESS)
            {
                cuiWindow focus = winMgr.getTopWindow().getWindowByFocus(ev.Pos);
                winMgr.setWindowFocus(focus);
                // assign ignores the widget's own parts, so pressing a handle focuses it without
                // moving the widget off its target.
                assign(focus);
            }
        }

        /// <summary>
        /// A press while idle records time and position; a second press close enough counts as a
        /// double click and opens the editor, while a distant one restarts the single click there.
        /// </summary>
        protected void handleClick()
        {
            if (clickstate == CLICKSTATE.NONE) 
            {
                clickTime = Time.time;
                clickstate = CLICKSTATE.SINGLE;
                clickedX = (int)Input.mousePosition.x;
                clickedY = (int)Input.mousePosition.y;
            }
            else if (clickstate == CLICKSTATE.SINGLE && nearbyClick()) 
            {
                // Within the time limit because update resets a SINGLE older than
                // clickTimeoutThresh before the next press.
                clickstate = CLICKSTATE.DOUBLE;
            }
            else if (clickstate == CLICKSTATE.SINGLE && !nearbyClick()) 
            {
                clickTime = Time.time;
                clickstate = CLICKSTATE.SINGLE;
                clickedX = (int)Input.mousePosition.x;
                clickedY = (int)Input.mousePosition.y;
            }
            
            // Reset before opening the editor, so a third press begins a new detection.
            if (clickstate == CLICKSTATE.DOUBLE)
            {
                clickstate = CLICKSTATE.NONE;
                activateTextEditor();
            }
        }

        /// <summary>
        /// Called only from update once the single-click window has passed.
        /// </summary>
        protected void clickTimeout()
        {
            clickstate = CLICKSTATE.NONE;
        }

        /// <summary>
        /// Example: first click at x 100, a second at 104 gives diffX -4 and counts; at 105 diffX
        /// -5 fails the strict comparison.
        /// </summary>
        protected bool nearbyClick()
        {
            bool used = false;
            int mouseX = (int)Input.mousePosition.x;
            int mouseY = (int)Input.mousePosition.y;
            int diffX = clickedX - mouseX;
            int diffY = clickedY - mouseY;

            if (diffX < nearbyClickWindowSz && diffX > -nearbyClickWindowSz && diffY < nearbyClickWindowSz && diffY > -nearbyClickWindowSz)
            {
                used = true;
            }

            return used;
        }
    }
}
