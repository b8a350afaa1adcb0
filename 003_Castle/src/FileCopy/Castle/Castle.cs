/*
 * A text field window is paired with an anchor that draws its text as a mesh in an orthographic
 * Unity scene. Each window constructor creates the anchor, and the window then hands cursor
 * hit-testing, required size and string-index lookup to it. The anchor listens to the window's
 * text, font, cursor, focus, size and rotation events, and records pending work in three flags.
 * update() acts on those flags in a fixed order: full mesh rebuild, then resize, then in-place
 * text and cursor edits. Each mesh swap reloads one pooled material per submesh font from
 * caMaterialPool and returns the previous set to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

//adding more specificity to the typing ie: floating point vs double so that some conflicts are avoided
using Float = System.Single;
using Double = System.Double;
using Int = System.Int32;
using Long = System.Int64;
using Bool = System.Boolean;
using String = System.String;
using Byte = System.Byte;

using UQuaternion = UnityEngine.Quaternion;
using UVector2 = UnityEngine.Vector2;
using UVector3 = UnityEngine.Vector3;
using UVector4 = UnityEngine.Vector4;
using UMesh = UnityEngine.Mesh;
using UComponent = UnityEngine.Component;
using UGameObject = UnityEngine.GameObject;
using UMathf = UnityEngine.Mathf;

using UMonoBehaviour = UnityEngine.MonoBehaviour;
using UTime = UnityEngine.Time;
using UDebug = UnityEngine.Debug;
using UApplication = UnityEngine.Application;
using UVector2i = Castle.Units.Vector2i;

using System.Xml.Serialization;
using System.Linq;

using Object = UnityEngine.Object;



namespace Castle {
////
////  CONCRETE WINDOWS  //////////////
////
public class cuiTextField_Unity3D : cuiTextField_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow {
    //fields
    protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

    //constructors
    protected cuiTextField_Unity3D(cuiWindow parent, string name) : base(parent, name) {

        // The anchor's constructor reads this window's Font and Text and subscribes to its events,
        // so it is created only after the base constructor has run.
        this.anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    protected cuiTextField_Unity3D(cuiWindow parent, string val, string name) : base(parent, val, name) {

        this.anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    protected cuiTextField_Unity3D(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name) {
        this.anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    //public static functions for external allocation
    public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, string name = "") {
        // The constructors are protected, so these static overloads are how code outside the class
        // hierarchy creates a text field.
        cuiTextField_Unity3D window = new cuiTextField_Unity3D(parent, name);
        return window;
    }

    public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, string val, string name) {
        cuiTextField_Unity3D window = new cuiTextField_Unity3D(parent, val, name);
        return window;
    }

    public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, dtTextInterface text, string name) {
        cuiTextField_Unity3D window = new cuiTextField_Unity3D(parent, text, name);
        return window;
    }

    //overrides
    protected override void destroyThis() {
        // The anchor is torn down after the base teardown; it holds subscriptions to this window's
        // events and pooled materials.
        base.destroyThis();
        anchor.destroyAnchor();
    }

    /// <summary>
    /// Nothing is drawn here because the visible text is the anchor's mesh, rebuilt through the
    /// anchor's update().
    /// </summary>
    protected override void drawThis() {
    }

    /// <summary>
    /// Hit-tests the click against the anchor's letter meshes. A hit on a line break puts the
    /// cursor one before it; for example, a '\n' with totalPosition 3 gives cursor 2, so the cursor
    /// stays at the end of the clicked line. A miss places the cursor at Value.Length + 1.
    /// </summary>
    protected override void jumpCursor(Vector2i mousePoint) {
        LetterMesh letter = anchor.getLetterAtPoint(mousePoint);

        if (letter != null) {
            if (letter.ch == '\n' || letter.ch == '\r') {
                CursorPosition = letter.totalPosition - 1;
            } else {
                CursorPosition = letter.totalPosition;
            }
        } else {
            CursorPosition = Value.Length + 1;
        }
    }

    /// <summary>
    /// Height comes from the current text mesh, or 10 when no mesh exists yet.
    /// </summary>
    public override int getRequiredHeight() {
        return this.anchor.getRequiredHeight();
    }

    /// <summary>
    /// Width is measured by the anchor from the text DOM and includes 10 units of padding.
    /// </summary>
    public override int getRequiredWidth() {
        return this.anchor.getRequiredWidth();
    }

    //properties
    public cuiAnchoredWindow Parent {
        // Returns null instead of throwing when the parent does not implement cuiAnchoredWindow.
        get {
            if (this.parent is cuiAnchoredWindow)
                return (cuiAnchoredWindow)this.parent;
            else
                return null;
        }
    }

    public cuiWindowAnchor Anchor { get { return this.anchor; } }

    /// <summary>
    /// Lets code that holds only the interface get back the concrete window; the anchor uses it to
    /// read Rot.
    /// </summary>
    public cuiWindow getWindow() {
        return this;
    }

    //methods
    protected override int returnStringIndex(Vector2i pt) {
        // Returns 0 when the point hits no letter, unlike jumpCursor, which goes past the end of
        // the text.
        return this.anchor.returnStringIndex(pt);
    }

    //explicit interface implementations    
    void cuiAnchoredTextWindow.sendNewRequiredHeight() {
        // The explicit implementations below route each cuiAnchoredTextWindow and
        // cuiAnchoredWindow member to the same-named member this class inherits. This lets the
        // anchor subscribe and read state through the interfaces alone.
        sendNewRequiredHeight();
    }

    bool cuiAnchoredTextWindow.DebugBorder {
        get { return DebugBorder; }
    }

    Castle.Generics.ObservableEvent<String> cuiAnchoredTextWindow.onValueChange {
        // The setter replaces the whole observable object, so handlers registered on the previous
        // instance are not carried over.
        get { return this.onValueChange; }
        set { this.onValueChange = value; }
    }

    event Defines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText {
        add {this.onSetText += value;}
        remove {this.onSetText -= value;}
    }

    event Defines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont {
        add {this.onSetFont += value;}
        remove {this.onSetFont -= value;}
    }

    Vector2i cuiAnchoredWindow.getScreenPos() { return getScreenPos(); }

    Castle.Generics.ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
        get { return this.onWindowShowEvent; }
        set { this.onWindowShowEvent = value; }
    }

    String cuiAnchoredWindow.Name { get { return Name; } }
    bool cuiAnchoredWindow.Show { get { return Show; } }
    bool cuiAnchoredWindow.WindowShow { get { return WindowShow; } }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
        add { this.OnParentEvent += value; }
        remove { this.OnParentEvent -= value; }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent {
        add { this.OnSizeEvent += value; }
        remove { this.OnSizeEvent -= value; }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent {
        add { this.OnPosEvent += value; }
        remove { this.OnPosEvent -= value; }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent {
        add { this.OnScreenPosEvent += value; }
        remove { this.OnScreenPosEvent -= value; }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent {
        add { this.OnRotEvent += value; }
        remove { this.OnRotEvent -= value; }
    }

    event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent {
        add { this.OnShowEvent += value; }
        remove { this.OnShowEvent -= value; }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange {
        add { this.OnWindowOrderChange += value; }
        remove { this.OnWindowOrderChange -= value; }
    }

    event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent {
        add { this.OnUpdateEvent += value; }
        remove { this.OnUpdateEvent -= value; }
    }

    event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent {
        add { this.OnNameEvent += value; }
        remove { this.OnNameEvent -= value; }
    }

    event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus {
        add { this.onWindowFocus += value; }
        remove { this.onWindowFocus -= value; }
    }

    event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange {
        add { this.OnWindowManagerChange += value; }
        remove { this.OnWindowManagerChange -= value; }
    }
}
}

namespace Castle {


/// <summary>
/// Renders a cuiAnchoredTextWindow's text as a TextMultiMesh on the MeshFilter of windowGeometry.
/// Event handlers only set flags and request an update, and the heavy work runs later in update().
/// </summary>
public class cuiTextMeshWindowAnchor_Unity3DOrtho : cuiWindowAnchor_Unity3DOrtho {
    //fields
    private static List<cuiTextMeshWindowAnchor_Unity3DOrtho> insts = new List<cuiTextMeshWindowAnchor_Unity3DOrtho>();
    /// <summary>
    /// For every live anchor, logs the render queue of each shared material along with the target's
    /// name. If reading one material throws, a fallback line is logged and the loop goes on.
    /// </summary>
    public static void PrintMaterialRenderQueue() {
        for (int x = 0; x < insts.Count; x++) {
            for (int y = 0; y < insts[x].renderer.sharedMaterials.Length; y++) {
                try {
                    Debug.Log(string.Format("<color=red>{1} insts[y].renderer.sharedMaterials[x].renderQueue  {0} ",
                        insts[x].renderer.sharedMaterials[y].renderQueue, insts[x].target.Name));
                } catch(System.Exception) {
                    Debug.Log(string.Format("<color=red>{1} could not print  {0} ",
                        insts[x].target.Name, insts[x].target.Name));
                }
            }
        }
    }

    

    /// <summary>
    /// Stays false until the first updateMesh assigns a mesh. Until then, the step that destroys
    /// the filter's previous mesh is skipped.
    /// </summary>
    private bool instantiateMeshFilter_Mesh = false;
    private MeshFilter meshFilter;
    /// <summary>
    /// Last height reported to the target. It starts at 10 to match getRequiredHeight's default, so
    /// the target is notified only when the mesh height differs from that.
    /// </summary>
    private int currentRequiredHeight = 10;

    /// <summary>
    /// The three update flags are set by event handlers and cleared by update() when it acts on
    /// them.
    /// </summary>
    private bool updateRePositionText = false;
    private bool updateReformatText = false;
    private bool updateTextValueOrCursor = false;
    /// <summary>
    /// False until the first updateMesh, which has no earlier material set to return to the pool.
    /// </summary>
    private bool deleteMaterials = false;
    
    /// <summary>
    /// One material per submesh font, in SubMeshFonts order. They are returned to caMaterialPool
    /// when replaced or when the anchor is destroyed.
    /// </summary>
    private Material[] materials = null;

    protected TextDOM textDOM;
    protected TextMultiMesh textMesh;
    protected dtFontInterface font;
    protected dtTextInterface text;
    protected cuiAnchoredTextWindow target;
    protected GUIStyle style = new GUIStyle();

    /// <summary>
    /// Last size seen by onSizeChange, used so the reposition flag is only set when the size
    /// actually changes.
    /// </summary>
    private Vector2i oldSize = new Vector2i(0, 0);

    //constructors
    public cuiTextMeshWindowAnchor_Unity3DOrtho(cuiAnchoredTextWindow target) : base(target) {
        // Target is set first because setFont and setText read target.DrawValue and target.Font.
        // The default font is applied, then replaced by the target's own font when it has one.
        this.Target = target;

        this.setFont(caMaterialPool.defaultFont());
        if (target.Font != null)
            this.setFont(target.Font);
        if (target.Text != null)
            this.setText(target.Text);

        // The MeshFilter must exist before update() runs generateMesh, because updateMesh assigns
        // the new mesh to it.
        this.meshFilter = (MeshFilter)this.windowGeometry.AddComponent(typeof(MeshFilter));

        // Forces the first full mesh build right away, since the flags set during setup were never
        // acted on.
        this.UpdateReformatText = true;
        this.update();
        insts.Add(this);
    }


    /// <summary>
    /// Removes every subscription made by the constructor, Target, setText, setFont and
    /// onWindowManagerChange. It then returns the current materials to the pool before the base
    /// teardown, and finally disposes the mesh and leaves the static list.
    /// </summary>
    protected override void _destroyAnchor() {
        if (WindowManager != null)
            WindowManager.OnFontSizeScaleFactorChange -= changeFontScale;
        if (this.text != null)
            this.text.OnValueChange -= this.updateTextValue;
        if (this.font != null)
            this.font.OnAttributeChange -= this.onFontChange;
        if (this.target != null) {
            this.target.onSetText -= this.setText;
            this.target.onSetFont -= this.setFont;
            this.target.onCursorPositionChange -= this.cursorChange;
            this.target.onCursorShowChange -= this.cursorChange;
            this.target.onWindowFocus -= this.onFocusChange;
            if (this.target.Font != null)
                this.target.Font.OnAttributeChange -= this.onFontChange;
        }
        if (this.materials != null) {
            for (int x = 0; x < this.materials.Length; x++) {
                caMaterialPool.depositFont(this.materials[x]);
            }
        }
        base._destroyAnchor();

        if (this.textMesh != null) {
            this.textMesh.Dispose();
            this.textMesh = null;
        }
        insts.Remove(this);
    }

    public virtual int getRequiredHeight() {
        // The mesh height is truncated to int; for example, 23.8 becomes 23.
        if (this.textMesh != null) {
            return (int)this.textMesh.Height;
        }
        return 10;
    }

    /// <summary>
    /// First re-applies the target's font through setFont, which also rebuilds the DOM and flags a
    /// full reformat. The DOM is then rebuilt from Text.DomValue whenever its top node no longer
    /// matches DrawValue. Without a mesh or a window manager the width falls back to 10.
    /// </summary>
    public virtual int getRequiredWidth() {
        if (this.target != null && target.Font != null)
            this.setFont(target.Font);
        if (this.textDOM == null || this.textDOM.TopNode.ToString() != target.DrawValue) {
            this.textDOM = new TextDOM(target.Text.DomValue, target.Font, null, true);
        }
        
        if (this.textMesh != null && this.WindowManager != null) {
            return (int)TextMultiMesh.calcWidth(style,
                this.textDOM,
                this.textMesh.ViewportHeight, this.WindowManager.FontSizeScaleFactor) + 10;
        }
        return 10;
    }

    /// <summary>
    /// Maps a screen point to a character index by hit-testing letter meshes; a miss yields 0.
    /// </summary>
    public virtual int returnStringIndex(Vector2i pt) {
        LetterMesh letter = this.getLetterAtPoint(pt);
        if (letter != null)
            return letter.totalPosition;
        else
            return 0;
    }

    /// <summary>
    /// Maps the screen point onto the 3D plane, then into mesh-local units by removing the
    /// geometry's offset and scale. Because updatePosition3D scales by 1/Resolution.y, a world
    /// offset of 0.5 at a height of 1080 becomes 540 local units, one per pixel. Local3DToPoint is
    /// the inverse.
    /// </summary>
    public Vector3 PointToLocal3D(Vector2i mousePoint) {
        Vector2f rawloc = this.PointTo3D(new Vector2f(mousePoint));
        Vector3 local = new Vector3((rawloc.x - this.windowGeometry.transform.localPosition.x) / this.windowGeometry.transform.lossyScale.x,
            (rawloc.y - this.windowGeometry.transform.localPosition.y) / this.windowGeometry.transform.lossyScale.y,
            0);
        return local;
    }

    public LetterMesh getLetterAtPoint(Vector2i mousePoint) {
        LetterMesh letterMesh = null;
        // Needs an existing textMesh; the mesh returns null when no letter lies under the point.
        letterMesh = this.textMesh.getLetterByCoord(this.PointToLocal3D(mousePoint));
        return letterMesh;
    }

    public Vector2i Local3DToPoint(Vector3 localCoord) {
        Vector2i worldPoint;

        // Reverses PointToLocal3D: it applies the geometry's scale and offset, then projects to
        // screen coordinates.
        Vector2f raw = this.World3DToScreenPoint(new Vector3(localCoord.x * this.windowGeometry.transform.lossyScale.x + this.windowGeometry.transform.localPosition.x,
            localCoord.y * this.windowGeometry.transform.lossyScale.y + this.windowGeometry.transform.localPosition.y,
            0));

        worldPoint = new Vector2i(raw.x, raw.y);
        return worldPoint;
    }

    /// <summary>
    /// Screen position of the cursor quad's upper-left vertex, or (0,0) when there is no mesh or
    /// cursor.
    /// </summary>
    public Vector2i getCursorScreenUpperLeftPoint() {
        if (this.textMesh != null && this.textMesh.CursorMesh != null) {
            return this.Local3DToPoint(this.textMesh.CursorMesh.Vert(LetterMesh.UpperLeft));
        } else {
            return new Vector2i(0, 0);
        }
    }

    /// <summary>
    /// Same as the upper-left case but for the bottom-right vertex, again (0,0) when no cursor is
    /// built.
    /// </summary>
    public Vector2i getCursorScreenBottonRightPoint() {
        if (this.textMesh != null && this.textMesh.CursorMesh != null) {
            return this.Local3DToPoint(this.textMesh.CursorMesh.Vert(LetterMesh.BottomRight));
        } else {
            return new Vector2i(0, 0);
        }
    }

    //methods
    override public void update() {
        // The order matters: a rebuild comes first so that a resize and text edits apply to the
        // new mesh. Each flag is cleared before its work runs, so a handler that sets it again
        // during that work keeps it set for the next update. While RenderEnable is false the flags
        // stay set, and the work waits until rendering resumes.
        base.update();

        if (this.RenderEnable) {
            //re-generate font2d values
            if (this.UpdateReformatText) {
                this.UpdateReformatText = false;
                this.generateMesh();
            }
            //re-calculate positions of font2d
            if (this.UpdateRePositionText) {
                this.UpdateRePositionText = false;
                this.updateMultiMeshSize();
            }
            if (this.UpdateTextValueOrCursor) {
                this.UpdateTextValueOrCursor = false;
                this.editMultiTextMesh();
            }
        }
    }

    public float getLineHeight() {
        return this.style.lineHeight;
    }

    /// <summary>
    /// Moves the value-change subscription to the new text and pushes its current value at once. A
    /// null text leaves nothing subscribed.
    /// </summary>
    public void setText(dtTextInterface text) {
        if (this.text != null)
            this.text.OnValueChange -= this.updateTextValue;
        this.text = text;
        if (this.text != null) {
            this.updateTextValue(this.text.Value);            
            this.text.OnValueChange += this.updateTextValue;
        }
    }

    /// <summary>
    /// The sender must be a cuiTextControlDynamic. If the mesh already shows the same cursor
    /// position and visibility, nothing happens. With no mesh or cursor yet, a full rebuild is
    /// requested instead of an in-place edit.
    /// </summary>
    public void cursorChange(cuiWindow sender) {
        if (this.textMesh != null && this.textMesh.CursorMesh != null) {
            if (((cuiTextControlDynamic)sender).CursorPosition == this.textMesh.CursorPosition &&
                ((cuiTextControlDynamic)sender).ShowCursor == this.textMesh.ShowCursor) {
                return;
            }
            this.UpdateTextValueOrCursor = true;
        } else {
            this.UpdateReformatText = true;
        }

        this.sendUpdateRequest();
    }

    /// <summary>
    /// Overload for the cursor-visibility event, which compares only the show state.
    /// </summary>
    public void cursorChange(cuiWindow sender, bool show) {
        if (this.textMesh != null && this.textMesh.CursorMesh != null) {
            if (show == this.textMesh.ShowCursor) {
                return;
            }
            this.UpdateTextValueOrCursor = true;
        } else {
            this.UpdateReformatText = true;
        }

        this.sendUpdateRequest();
    }

    /// <summary>
    /// Moves the attribute-change subscription to the new font and rebuilds style and DOM. A
    /// reformat is flagged even when font is null.
    /// </summary>
    public void setFont(dtFontInterface font) {
        if (this.font != null)
            this.font.OnAttributeChange -= onFontChange;
        this.font = font;
        if (font != null) {
            this.font.OnAttributeChange += onFontChange;
            this.generateStyle();
            this.textDOM = new TextDOM(target.DrawValue, font, null, true);
        }
        this.UpdateReformatText = true;
        this.RunUpdatePose();
    }

    /// <summary>
    /// Replaces the whole style with the font's UnityStyle, then sets fontSize to the truncated
    /// font size, so 12.7 becomes 12.
    /// </summary>
    public void generateStyle() {
        style = font.UnityStyle;
        this.style.fontSize = (int)font.getSize();
    }

    //event listeners
    protected void onFontChange(dtFontInterface font) {
        // Keeps this anchor's style and DOM in step with attribute changes and requests a full
        // rebuild.
        Debug.Log("<color=red>"+ Target.Name + " onFontChange: " + font.getUID() + "</color>");
        this.font = font;	// the Target setter listens to the target's font without setFont
        this.generateStyle();
        this.textDOM = new TextDOM(target.DrawValue, font, null, true);
        this.UpdateReformatText = true;
        this.sendUpdateRequest();
    }

    bool UpdateRePositionText {
        get { return updateRePositionText; }
        set { this.updateRePositionText = value; }
    }

    bool UpdateReformatText {
        get {
            return updateReformatText;
        }
        set {
            this.updateReformatText = value;
        }
    }


    /// <summary>
    /// Ignores the passed value and rebuilds the DOM from target.DrawValue. The fourth TextDOM
    /// argument is false for targets whose type derives from cuiTextControlDynamic; IsSubclassOf is
    /// false for that exact type. The first call only flags a rebuild, because the constructor's
    /// update() builds the mesh.
    /// </summary>
    protected void updateTextValue(String value) {
        if (textDOM == null) {
            this.UpdateReformatText = true;
            this.textDOM = new TextDOM(target.DrawValue, this.target.Font, null, !target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic)));
        } else {
            this.textDOM = new TextDOM(target.DrawValue, this.target.Font, null, !target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic)));

            // A DOM that reports rich text needs a full rebuild; plain text is edited in place on
            // the existing mesh.
            if (this.textDOM.richText)
                this.UpdateReformatText = true;
            else
                this.UpdateTextValueOrCursor = true;

            this.sendUpdateRequest();
        }

    }

    protected void onFocusChange(cuiWindow sender, bool focus) {
        // Only focus loss forces a full reformat, building a DOM first if none exists; gaining
        // focus does nothing here.
        if (!focus) {
            if (this.textDOM == null)
            { this.textDOM = new TextDOM(this.Target.DrawValue, this.Target.Font, null, !this.Target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic))); }
            this.UpdateReformatText = true;
            this.sendUpdateRequest();
        }
    }

    bool UpdateTextValueOrCursor {
        get {
            return updateTextValueOrCursor;
        }
        set {
            this.updateTextValueOrCursor = value; 
        }
    }
    

    //functions
    protected override void updatePosition3D() {
        // Places the geometry at the target's screen position projected into 3D and rotates it by
        // the window's Rot around z. It then scales it so one local unit is one pixel of viewport
        // height; at a height of 1080 the scale is 1/1080.
        if (target != null && target.WindowManager != null) {
            Vector2f newCoord3D = this.PointTo3D(new Vector2f(target.getScreenPos()));
            if (this.windowGeometry != null) {
                this.windowGeometry.transform.localPosition = new UVector3(newCoord3D.x, newCoord3D.y, GeoLocalZ);
                this.windowGeometry.transform.eulerAngles = new Vector3(0, 0, target.getWindow().Rot);
                float unitsPerPixel = 1.0f / (float)WindowManager.Viewport.Resolution.y;
                this.windowGeometry.transform.localScale = new UVector3(unitsPerPixel, unitsPerPixel, 1);
            }
        }
    }

    /// <summary>
    /// The mesh size is applied by Resize in updateMultiMeshSize, not here.
    /// </summary>
    protected override void updateSize() {
    }

    //this.updateSize() is never apparently called from here. Is this fixed size?
    //override this function
    protected override void onSizeChange(cuiWindow sender) {
        // Only a real size change flags a reposition; oldSize is updated after the check.
        if (oldSize != sender.Size) {
            UpdateRePositionText = true;
        }
        this.RunUpdatePose();
        this.oldSize = sender.Size;
    }

    protected override void onRotChange(cuiWindow sender) {
        //cause font to change, to have charaters rotate with the string
        this.UpdateReformatText = true;
        this.RunUpdatePose();
    }

    protected override void onWindowManagerChange(cuiManagedObject sender) {
        // The font-scale handler is removed before the base call and added after it, so the
        // subscription stays on whichever manager WindowManager returns at each point.
        if (WindowManager != null)
            WindowManager.OnFontSizeScaleFactorChange -= changeFontScale;
        base.onWindowManagerChange(sender);

        if (this.textMesh != null && this.WindowManager != null) {
            // Keeps the mesh's viewport height in step with the new manager's resolution.
            this.textMesh.ViewportHeight = this.WindowManager.Viewport.Resolution.y;
        }
        if (WindowManager != null)
            WindowManager.OnFontSizeScaleFactorChange += changeFontScale;
    }

    //explicit event listeners
    protected void updateMultiMeshSize() {
        // Resizes the existing mesh rather than rebuilding it. Height is at least one line, so a
        // window 8 high with a 16 line height uses 16. Without a manager, the viewport height and
        // scale both default to 1.
        if (target.Text != null && this.textMesh != null) {
            float height = target.Size.y;
            if (target.Size.y < this.style.lineHeight) {
                height = this.style.lineHeight;
            }
            float viewportHeight = 1;
            float fontScaleFactor = 1;
            if(WindowManager != null) {
                viewportHeight = this.WindowManager.Viewport.Resolution.y;
                fontScaleFactor = this.WindowManager.FontSizeScaleFactor;
            }
            this.textMesh.Resize(target.Size.x, height, viewportHeight, fontScaleFactor);
            this.updatePosition3D();
            this.updateMesh();

            //if the required height has changed, notify the target that is is now wrong!
            if (this.getRequiredHeight() != this.currentRequiredHeight) {
                this.currentRequiredHeight = this.getRequiredHeight();
                this.Target.sendNewRequiredHeight();
            }
        }        
    }

    protected void editMultiTextMesh() {
        // Applies the current DOM, cursor position and cursor visibility to the existing mesh
        // without a rebuild.
        if (this.textMesh != null )
            this.textMesh.ApplyChangesToText(textDOM, target.CursorPosition, target.ShowCursor);
    }

    protected void generateMesh() {        
        // Does nothing while the target has no text, leaving any earlier mesh in place. Otherwise
        // it disposes the old mesh and builds a new one from the target's width, clamped height,
        // cursor and multiline setting.
        if (target.Text != null) {
            float height = target.Size.y;
            if (target.Size.y < this.style.lineHeight) {
                height = this.style.lineHeight;
            }
            float viewportHeight = 1;
            float fontScaleFactor = 1;
            if(WindowManager != null) {
                viewportHeight = this.WindowManager.Viewport.Resolution.y;
                fontScaleFactor = this.WindowManager.FontSizeScaleFactor;
            }

            if (this.textMesh != null) {
                this.textMesh.Dispose();
            }
            this.textMesh = new TextMultiMesh(this.font, this.textDOM,
                (float)target.Size.x,
                height,
                viewportHeight, 
                target.ShowCursor,
                target.CursorPosition,
                target.Multiline,
                fontScaleFactor);
            this.updatePosition3D();//position the mesh properly
            this.updateMesh();
            // Later changes raised by the mesh re-run updateMesh, so the filter and materials
            // follow the mesh.
            this.textMesh.onUpdateMeshEvent += this.updateMesh;
            //if the required height has changed, notify the target that is is now wrong!
            if (this.getRequiredHeight() != this.currentRequiredHeight) {
                this.currentRequiredHeight = this.getRequiredHeight();
                this.Target.sendNewRequiredHeight();
            }
        }
    }

    protected void updateMesh() {        
        // Edit mode needs DestroyImmediate while play mode uses Destroy. Either way, the previous
        // mesh is destroyed only after a first assignment, and only when it is non-null and
        // differs from the new one.
        if (!UApplication.isPlaying) {
            if (this.instantiateMeshFilter_Mesh && this.meshFilter.sharedMesh != this.textMesh.Mesh.Mesh && this.meshFilter.sharedMesh != null) {
                Object.DestroyImmediate(this.meshFilter.mesh);
            }
        } else {
            if (this.instantiateMeshFilter_Mesh && this.meshFilter.mesh != this.textMesh.Mesh.Mesh && this.meshFilter.mesh != null) {
                Object.Destroy(this.meshFilter.mesh);
            }
        }
        this.instantiateMeshFilter_Mesh = true;
        this.meshFilter.mesh = this.textMesh.Mesh.Mesh;


        Material[] previousMaterials = this.materials; //save in temp variable so it can be deleted later

        //set the property on the new sharedmaterials array
        this.materials = new Material[this.textMesh.Mesh.SubMeshFonts.Count];
        //for each index in the submesh fonts, grab a corresponding get it, and 
        //dictionary may not loop in the order that we expect
        if (useRenderQueueOverride) {
            for (int x = 0; x < this.textMesh.Mesh.SubMeshFonts.Count; ++x) {
                this.materials[x] = caMaterialPool.loadFont(this.textMesh.Mesh.SubMeshFonts[x].Value.getFontPath(), this.renderQueueOverride);
            }
        } else {
            for (int x = 0; x < this.textMesh.Mesh.SubMeshFonts.Count; ++x) {
                this.materials[x] = caMaterialPool.loadFont(this.textMesh.Mesh.SubMeshFonts[x].Value.getFontPath(), -1);
            }
        }

        // From the second call on, the previous set is returned to the pool, and in edit mode also
        // destroyed. The first call has no previous set and only arms the flag.
        if (this.deleteMaterials) {        
            //destroy the old list if it's built out.
            //if the game is playing, call the function to DEPOSIT Fonts
            //if the game is STOPPED then call the function to DESTROY the materials
            if (!UApplication.isPlaying) {
                for (int x = 0; x < previousMaterials.Length; ++x) {
                    caMaterialPool.depositFont(previousMaterials[x]);
                    Object.DestroyImmediate(previousMaterials[x]);
                }
            } else {
                for (int x = 0; x < previousMaterials.Length; ++x) {
                    caMaterialPool.depositFont(previousMaterials[x]);
                }
            }
         } else {
            deleteMaterials = true;
        } 
        // The materials are assigned together, after all are loaded, so submesh i renders with
        // materials[i].
        this.renderer.sharedMaterials = this.materials;
    }

    protected void changeFontScale(object sender) {
        // Sets the field directly, so a change in font scale always triggers a full rebuild with
        // the new scale factor.
        updateReformatText = true;
        sendUpdateRequest();
    }
    

    //properties
    public TextMultiMesh TextMesh {
        get {
            return this.textMesh;
        }
    }

    protected String sourceText {
        get {
            return target.DrawValue;
        }
    }

    /// <summary>
    /// Detaches every handler from the old target, including its font's attribute event, then
    /// stores the new target in this field and in the base.
    /// </summary>
    public cuiAnchoredTextWindow Target {
        get {
            return this.target;
        }
        set {
            if (this.target != null) {
                this.target.onSetText -= this.setText;
                this.target.onSetFont -= this.setFont;
                this.target.onCursorPositionChange -= this.cursorChange;
                this.target.onCursorShowChange -= this.cursorChange;
                if (target.Font != null) {
                    this.target.Font.OnAttributeChange -= this.onFontChange;
                }
                this.target.onWindowFocus -= this.onFocusChange;
            }
            this.target = value;
            base.Target = value;
            if (this.target != null) {
                this.target.onSetText += this.setText;
                this.target.onSetFont += this.setFont;
                this.target.onCursorPositionChange += this.cursorChange;
                this.target.onCursorShowChange += this.cursorChange;
                this.target.onWindowFocus += this.onFocusChange;
                if (target.Font != null) {
                    this.target.Font.OnAttributeChange += this.onFontChange;
                }

                // Adopts the anchor of the target's parent as this anchor's parent, so
                // parent-child layering follows the window tree.
                if (this.target.Parent != null) {
                    this.Parent = this.target.Parent.Anchor;
                }
                // Pushes the new target's text immediately, which also builds the first DOM during
                // construction.
                this.setText(target.Text);
            }
        }
    }
}

}
