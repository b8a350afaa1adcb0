/*
 * Places a cui window on screen so that it follows a scene object as seen through a camera. The
 * object and camera are found by path with GameObject.Find when their paths are set, and again on
 * each update of the target window until found. TargetWindowUpdate compares their transforms with
 * the last seen values and calls apply only when something moved or turned. apply runs
 * calculatePosition, which projects the object to screen pixels, adds the offset, shifts by
 * alignment and writes the resulting Pos back to the target. Alignment, the active offset kind and
 * both paths are written out and read back as attributes.
 */
using UnityEngine;
using System.Collections.Generic;

using static Castle.Defines;
using Castle.Units;

namespace Castle {
public class cuiStylerAnchorToGameObject : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {
    private string _gameObjectPath = "";
    private string _cameraPath = "";

    private Transform gameObjectTransform = null;
    private Transform cameraTransform = null;
    private Camera cam = null;

    /// <summary>
    /// Last seen transforms start as zero vectors and a zero quaternion; any real rotation compares
    /// unequal to a zero quaternion, so the first update that finds both transforms always calls
    /// apply.
    /// </summary>
    private Vector3 gameObjectLastPosition = new Vector3();
    private Quaternion gameObjectLastRotation = new Quaternion();
    private Vector3 cameraLastPosition = new Vector3();
    private Quaternion cameraLastRotation = new Quaternion();

    private bool useRelativeOffset = false;
    private Vector2i offset = new Vector2i(0, 0);
    private Vector2f relativeOffset = new Vector2f(0, 0);

    private Defines.AlignmentHorizontal horizontal = AlignmentHorizontal.LEFT;
    private Defines.AlignmentVertical vertical = AlignmentVertical.TOP;
    
    /// <summary>
    /// Set while apply runs so that a nested call to apply returns at once instead of recursing.
    /// </summary>
    private bool fallacy = false;   

    private cuiWindow parentCache = null;
	private Vector2i parentSizeCache;
    
    public cuiStylerAnchorToGameObject(){}
    
    /// <summary>
    /// Copies mostly through properties, so each assignment may run apply or GameObject.Find; the
    /// offset fields are copied directly so the source's useRelativeOffset mode is kept rather than
    /// reset by a setter.
    /// </summary>
    public cuiStylerAnchorToGameObject(cuiStylerAnchorToGameObject anchor)
        : base(anchor) {
        
        this.Horizontal = anchor.Horizontal;
        this.Vertical = anchor.Vertical;
        this.useRelativeOffset = anchor.useRelativeOffset;
        this.offset = anchor.offset;
        this.relativeOffset = anchor.relativeOffset;
        this.cameraPath = anchor.cameraPath;
        this.gameObjectPath = anchor.gameObjectPath;
    }
    
    ////////////////////////////////////////////////////////////////////////////////////////////////////
	// properties
	////////////////////////////////////////////////////////////////////////////////////////////////////

    public string gameObjectPath {
        get { return _gameObjectPath; }
        // applyGameObject searches only while no transform is held, so a path set after one was
        // found leaves the held transform in use.
        set {
            _gameObjectPath = value;
            applyGameObject();
        }
    }
    
    public string cameraPath {
        get { return _cameraPath; }
        set {
            _cameraPath = value;
            applyCamera();
        }
    }
	
	public Vector2i Offset {
        get { return this.offset; }
        set { 
            // Setting Offset switches to pixel mode and setting RelativeOffset switches to
            // relative mode; whichever was set last decides.
            this.offset = value;
            this.useRelativeOffset = false;
            this.apply();
        }
    }
    
    public Vector2f RelativeOffset {
        get { return this.relativeOffset; }
        set {
            this.relativeOffset = value;
            this.useRelativeOffset = true;
            this.apply();
        }
    }

	protected Vector2i AppliableOffset {
		get {
			if (this.useRelativeOffset) {
				// Relative values are fractions of the target size, e.g. size (200, 50) with
				// relative offset (0.5, -1) gives (100, -50); with no target the offset is zero.
				return Target == null ? new Vector2i(0, 0) : new Vector2i(Target.Size.x * this.relativeOffset.x, Target.Size.y * this.relativeOffset.y);
			} else {
				return this.offset;
			}
		}
	}
	
    public Defines.AlignmentHorizontal Horizontal {
        get { return this.horizontal; } 
        set {
            this.horizontal = value;
            this.apply();
        }
    }
    
    public Defines.AlignmentVertical Vertical {
        get { return this.vertical; } 
        set {
            this.vertical = value;
            this.apply();
        }
    } 
    
    public override List<cuiAttributePair> getSerialAttributes(){
        List<cuiAttributePair> list = base.getSerialAttributes();
        
        list.Add(new cuiAttributePair("Horizontal", this.Horizontal.ToString()));
        list.Add(new cuiAttributePair("Vertical", this.Vertical.ToString()));
         
        // Only the offset kind in use is written, so reading the list back restores the same mode.
        if (useRelativeOffset) {
            list.Add(cuiFactory.makeAttr( "RelativeOffset", relativeOffset));
        } else {   
            list.Add(cuiFactory.makeAttr( "Offset", offset));
        }
        
        // Camera is written only once a Camera component was found, while GameObject is always
        // written even if empty.
        if(cam != null) {
            list.Add(new cuiAttributePair("Camera", cameraPath));
        }
        
        list.Add(new cuiAttributePair("GameObject", gameObjectPath));
        
        return list;
    }
    
    public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
        base.setSerialAttributes(attrList, relativeTo);
        
        // Attributes are applied in list order through the properties, so apply or a Find may run
        // after each one, and a later Offset or RelativeOffset overrides an earlier one.
        foreach (cuiAttributePair attr in attrList){
            switch (attr.Key) {
                case "Horizontal": 
                    // Accepts an enum name or, failing that, its integer value; if the value is
                    // neither, int.Parse throws out of this method.
                    try { this.Horizontal = (Defines.AlignmentHorizontal)System.Enum.Parse(typeof(Defines.AlignmentHorizontal), attr.Value); }
                    catch(System.Exception) { this.Horizontal = (Defines.AlignmentHorizontal) (int.Parse(attr.Value)); }

                    break;
                case "Vertical": 
                    try { this.Vertical = (Defines.AlignmentVertical)System.Enum.Parse(typeof(Defines.AlignmentVertical), attr.Value); }
                    catch(System.Exception) { this.Vertical = (Defines.AlignmentVertical) (int.Parse(attr.Value)); }

                    break;
                      
                case "Offset": 
                    this.Offset = cuiFactory.parseVector2i(attr.Value);
                    break;
                                                              
                case "RelativeOffset": 
                    this.RelativeOffset = cuiFactory.parseVector2f(attr.Value);
                    break;
                                       
                case "Camera":
                    this.cameraPath = attr.Value;
                    break; 
                    
                case "GameObject":
                    this.gameObjectPath = attr.Value;
                    break;
            }
        }

    }

	public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
		bool px = false;
		newRegion = new WindowRegion(region);

        // OR-ing with false leaves the position result unchanged, and the size is not altered.
        px |= calculatePosition(window, region, out newRegion);
		
		return px;
	}
	
	public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
        newRegion = new WindowRegion(region);
        
		// Without both a camera and an object transform the region is returned unchanged and false
		// tells callers nothing was computed.
		if (cam == null || gameObjectTransform == null) {
		    return false;
		}
		
		newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;

        // Viewport y grows upward while screen y here grows downward, so y is flipped: a 1920x1080
        // camera with viewport point (0.25, 0.75) gives screen (480, 1080 - 810 = 270).
        Vector3 viewPos = cam.WorldToViewportPoint(gameObjectTransform.position);
	    Vector2i screenPos = new Vector2i(cam.pixelWidth, cam.pixelHeight);
	    screenPos.x = (int)(screenPos.x * viewPos.x);
	    screenPos.y = screenPos.y - (int)(screenPos.y * viewPos.y);
	    
        newRegion.ScreenPos = screenPos;
        
        newRegion.Pos.x += AppliableOffset.x;
		newRegion.Pos.y += AppliableOffset.y;
		
		// LEFT and TOP keep the projected point at the window's top-left corner; CENTER and MIDDLE
		// subtract half the size by integer division, so a width of 101 shifts by 50.
		if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
		} else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
			newRegion.Pos.x -= region.Size.x / 2;
		} else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
			newRegion.Pos.x -= region.Size.x;
		} 

		if (Vertical == Defines.AlignmentVertical.TOP) {
		} else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
			newRegion.Pos.y -= region.Size.y / 2; 
		} else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
			newRegion.Pos.y -= region.Size.y;
		}
		
	    // Converts the screen placement into a position relative to the given window's frame.
	    newRegion.calculatePositionFromWindow(window);
	    
		return true;
	}
	
	public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
	    newRegion = new WindowRegion(region);
	    
		// Size is never changed; the result reports whether a position could be computed.
		return calculatePosition(window, region, out newRegion);
	}

	public override void apply() {
		// Nothing is placed until the target has a parent and a window manager and a camera has
		// been found.
		if (this.fallacy || Target == null || Target.Parent == null || cam == null || Target.WindowManager == null) {
			return;
		}
		fallacy = true;
				
		WindowRegion newRegion;
		
		if (calculatePosition(Target, Target.WindowRegion, out newRegion)) {
			// Only Pos is copied back; the rest of the computed region is discarded.
			target.Pos = newRegion.Pos;
		}
		fallacy = false;
    } 
	
	protected Vector2i getAppliableOffset(WindowRegion region) {
        if (useRelativeOffset) {
            // Same rule as AppliableOffset but sized from the given region instead of the target.
            return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
        }

        return offset;
    }
	
	protected override void removeTargetEvents(cuiWindow win){
        base.removeTargetEvents(win);
        
        win.OnWindowUpdateEvent -= TargetWindowUpdate;
	}

	protected override void addTargetEvents(cuiWindow win){
        base.addTargetEvents(win);
        
        // Hooks the per-update tracking to the target window; removeTargetEvents detaches the same
        // handler.
        win.OnWindowUpdateEvent += TargetWindowUpdate;
	}

	private void applyGameObject() {
		if (gameObjectTransform == null) {
		    
		    Debug.Log("find gameObjectTransform: " + gameObjectPath);
		    
			GameObject go = GameObject.Find(gameObjectPath);
			
			if (go != null) {    
			    Debug.Log("set gameObjectTransform");
				gameObjectTransform = go.GetComponent<Transform>();
			}
		}
	}
	
	private void applyCamera() {
		if (cameraTransform == null) {
			GameObject cameraGO = GameObject.Find(cameraPath);
			
			if (cameraGO != null) {
			    cam = cameraGO.GetComponent<Camera>();
				cameraTransform = cameraGO.GetComponent<Transform>();
			}
		}
	}

	protected void TargetWindowUpdate(cuiWindow sender) {
		// While hidden the last seen transforms are not updated, so any movement made meanwhile
		// triggers apply after the window is shown again.
		if (!target.Show) {
			return;
		}
		
		applyGameObject();
		applyCamera();
		
		if (gameObjectTransform == null) {
			return;
		}		
		
		if (cameraTransform == null || cam == null) {
			return;
		}
		
		// The last values are stored even when apply returned early, so a skipped placement is
		// retried only after the object or camera moves again.
		if (gameObjectTransform.position != gameObjectLastPosition || 
		        cameraTransform.position != cameraLastPosition || 
		        gameObjectTransform.rotation != gameObjectLastRotation || 
		        cameraTransform.rotation != cameraLastRotation) {

            apply();

		    gameObjectLastPosition = gameObjectTransform.position;
		    gameObjectLastRotation = gameObjectTransform.rotation;
		    cameraLastPosition = cameraTransform.position;
		    cameraLastRotation = cameraTransform.rotation;
		}
	}

	protected void targetParentEvent(cuiWindow sender){
        // Reapplies only when the parent actually changes, using parentCache to compare.
        if (Target.Parent != parentCache) {
			parentCache = Target.Parent;
			apply();
		}
	}
	
    protected void targetParentSizeEvent(cuiWindow sender) {
        // Reapplies only when the reported size differs from the cached one.
        if (parentSizeCache != sender.Size) {
            parentSizeCache = sender.Size;
            apply();
        }
    }
}
}
