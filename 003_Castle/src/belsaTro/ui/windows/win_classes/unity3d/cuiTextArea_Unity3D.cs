/*
 * Unity-backed text area whose layout lives in a cuiTextMeshWindowAnchor_Unity3DOrtho. Size
 * requirements, hit-testing, the cursor's screen position and cursor movement by line or click are
 * all read from the anchor's text mesh. drawThis draws nothing. Anchor code reaches the area
 * through cuiAnchoredTextWindow and cuiAnchoredWindow, which are implemented explicitly by
 * forwarding to the area's own members.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    /// <summary>
    /// represents a [window to screen abstraction]
    /// Provides a Window that can be used on the screen.
    /// </summary>
    public class cuiTextArea_Unity3D : cuiTextArea_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// Created in every constructor and destroyed in destroyThis; the mobile subclass reads it
        /// directly.
        /// </summary>
        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

        #region cuiAnchoredTextWindow - Members
        /// <summary>
        /// The explicit members below forward to the area's own members of the same name.
        /// </summary>
        void cuiAnchoredTextWindow.sendNewRequiredHeight()
        {
            this.sendNewRequiredHeight();
        }

        bool cuiAnchoredTextWindow.DebugBorder
        {
            get { return this.DebugBorder; }
        }

        Generics.ObservableEvent<string> cuiAnchoredTextWindow.onValueChange
        {
            get
            {
                return this.onValueChange;
            }
            // The setter replaces the whole event object.
            set
            {
                this.onValueChange = value;
            }
        }

        event Defines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText
        {
            add { this.onSetText += value; }
            remove { this.onSetText -= value; }
        }

        event Defines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont
        {
            add { this.onSetFont += value; }
            remove { this.onSetFont -= value; }
        }
        #endregion

        protected cuiTextArea_Unity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            // Each constructor overload ends the same way, building the anchor with this after the
            // base constructor has run.
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        protected cuiTextArea_Unity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiTextArea_Unity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, string name = "")
        {
            cuiTextArea_Unity3D win = new cuiTextArea_Unity3D(parent, name);
            return win;
        }

        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, string val, string name)
        {
            cuiTextArea_Unity3D win = new cuiTextArea_Unity3D(parent, val, name);
            return win;
        }

        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextArea_Unity3D win = new cuiTextArea_Unity3D(parent, text, name);
            return win;
        }

        /// <summary>
        /// Intentionally empty: this class draws nothing itself.
        /// </summary>
        protected override void drawThis()
        {

        }

        protected override void lineShiftCursor(int direction)
        {
            int goalLine = anchor.TextMesh.CursorMesh.line + direction;
            CursorMesh cursor = anchor.TextMesh.CursorMesh;

            // A goal line outside 0 to Lines - 1 leaves the cursor unchanged.
            if (0 <= goalLine && goalLine < anchor.TextMesh.Lines)
            {
                Regionf region = anchor.TextMesh.getLineRegion(goalLine);
                Vector3 checkPoint = new Vector3();

                // If the cursor's x lies within the goal line, the probe point stays at that x, in
                // the vertical middle of the line.
                if (region.x <= cursor.Vert(0).x && cursor.Vert(0).x < (region.x + region.width))
                {
                    checkPoint = new Vector3(cursor.Vert(0).x, region.y + region.height / 2, 0);
                }
                else if (cursor.Vert(0).x < region.x)
                {
                    // If the cursor is left of the goal line, it moves to the line's first letter.
                    // If that line is empty, the lookup falls through to the probe at the line's
                    // left edge.
                    checkPoint = new Vector3(region.x, region.y + region.height / 2, 0);

                    LetterMeshLine tLine = anchor.TextMesh.getLine(goalLine);
                    if (tLine.Count > 0)
                    {
                        this.CursorPosition = tLine.list[0].totalPosition;
                        return;

                    }

                }
                else if (cursor.Vert(0).x > (region.x + region.width))
                {
                    // If the cursor is right of the goal line, it moves to one past the line's
                    // last letter. For example, if the last letter is at position 17, the cursor
                    // goes to 18.
                    checkPoint = new Vector3((region.x + region.width), region.y + region.height / 2, 0);
                    LetterMeshLine tLine = anchor.TextMesh.getLine(goalLine);
                    if (tLine.Count > 0)
                    {
                        this.CursorPosition = tLine.list[tLine.Count-1].totalPosition+1;
                        return;
                    }
                }

                LetterMesh letter = anchor.TextMesh.getLetterByCoord(checkPoint);
                if (letter != null)
                {
                    // A line break found under the probe puts the cursor one position before it
                    // rather than on it. If no letter is found, the cursor does not move.
                    if (letter.ch == '\n' || letter.ch == '\r')
                    {
                        CursorPosition = letter.totalPosition - 1;
                    }
                    else
                    {
                        CursorPosition = letter.totalPosition;
                    }
                }
            }
        }


        public override int getRequiredHeight()
        {
            return anchor.getRequiredHeight();
        }
        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }

        public cuiAnchoredWindow Parent
        {
            get
            {
                // Reads the parent field directly; the result is null for parents that are not
                // cuiAnchoredWindow, and for no parent.
                if (parent is cuiAnchoredWindow)
                    return (cuiAnchoredWindow)(object)parent;
                else
                    return null;
            }
        }

        public override Vector2i CursorScreenPosition
        {
            get
            {
                // The anchor works out the cursor's upper-left point in screen coordinates.
                return anchor.getCursorScreenUpperLeftPoint();
            }
        }

        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }

        protected override void jumpCursor(Vector2i mousePoint)
        {
            // The mouse point is converted to the anchor's local 3D space before the line and the
            // letter are looked up.
            LetterMeshLine line = anchor.TextMesh.getLine(anchor.PointToLocal3D(mousePoint));
            
            if (line != null)
            {
                int positionCandidate = line.getLetter(anchor.PointToLocal3D(mousePoint));

      

                // The candidate position is past the last letter of the line. If that last letter
                // is a line break, the cursor is placed one before the candidate; for a line
                // "ab\n" at positions 0 to 2, a candidate of 3 becomes 2.
                if (line[line.Count - 1] != null && positionCandidate > line[line.Count - 1].totalPosition)
                {
                    if (line[line.Count - 1].ch == '\n' || line[line.Count - 1].ch == '\r')
                    {
                        CursorPosition = positionCandidate-1;
                    }
                    else
                    {
                        CursorPosition = positionCandidate;
                    }
                }
                else
                {
                    CursorPosition = positionCandidate;
                }

            }
            else
            {
                // A click that hits no line puts the cursor at Value.Length + 1.
                CursorPosition = Value.Length+1;
            }

            // Logs the mouse point and the resulting cursor screen position after every jump.
            Debug.Log(string.Format("<color=orange>jumpCursor MousePos {0}   -> WorldPos {1}</color>", 
                    mousePoint.ToString(), 
                    this.CursorScreenPosition.ToString()));
        }

        public cuiWindowAnchor Anchor
        {
            get { return anchor; }
        }

        public cuiWindow getWindow()
        {
            return this;
        }

        protected override void destroyThis()
        {
            // The base window is torn down first and the anchor afterwards.
            base.destroyThis();
            anchor.destroyAnchor();
        }

        #region cuiAnchoredWindow
        /// <summary>
        /// The cuiAnchoredWindow members below forward to the area's own members in the same way.
        /// </summary>
        Vector2i cuiAnchoredWindow.getScreenPos()
        {
            return this.getScreenPos();
        }

        Generics.ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
        {
            get
            {
                return this.onWindowShowEvent;
            }
            set
            {
                this.onWindowShowEvent = value;
            }
        }

        string cuiAnchoredWindow.Name
        {
            get
            {
                return this.Name;
            }
        }

        bool cuiAnchoredWindow.Show
        {
            get
            {
                return this.Show;
            }
        }

        bool cuiAnchoredWindow.WindowShow
        {
            get
            {
                return this.WindowShow;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
        {
            add
            {
                this.OnParentEvent += value;
            }
            remove
            {
                this.OnParentEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
        {
            add
            {
                this.OnSizeEvent += value;
            }
            remove
            {
                this.OnSizeEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
        {
            add
            {
                this.OnPosEvent += value;
            }
            remove
            {
                this.OnPosEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
        {
            add
            {
                this.OnScreenPosEvent += value;
            }
            remove
            {
                this.OnScreenPosEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
        {
            add
            {
                this.OnRotEvent += value;
            }
            remove
            {
                this.OnRotEvent -= value;
            }
        }

        event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
        {
            add
            {
                this.OnShowEvent += value;
            }
            remove
            {
                this.OnShowEvent -= value;
            }
        }

        event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
        {
            add
            {
                this.OnWindowOrderChange += value;
            }
            remove
            {
                this.OnWindowOrderChange -= value;
            }
        }

        event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
        {
            add
            {
                this.OnUpdateEvent += value;
            }
            remove
            {
                this.OnUpdateEvent -= value;
            }
        }

        event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
        {
            add
            {
                this.OnNameEvent += value;
            }
            remove
            {
                this.OnNameEvent -= value;
            }
        }

        event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
        {
            add
            {
                this.onWindowFocus += value;
            }
            remove
            {
                this.onWindowFocus -= value;
            }
        }

        event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
        {
            add
            {
                this.OnWindowManagerChange += value;
            }
            remove
            {
                this.OnWindowManagerChange -= value;
            }
        }
        #endregion
    }
}
