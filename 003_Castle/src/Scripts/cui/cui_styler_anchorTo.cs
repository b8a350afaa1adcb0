/*
 * Positions a target window relative to a separate source window in screen coordinates, using the
 * same alignment and fixed or size-relative offset scheme as the parent anchor. calculatePosition
 * starts from the source's screen position and adds the alignment shift. apply writes the
 * resulting region to the target when it changed. The styler listens to the source's position and
 * size events and re-applies on either, and every alignment or offset setter also re-applies. The
 * region and size entry points return the position result.
 */
using UnityEngine;
using System.Collections.Generic;

using static Castle.Defines;
using Castle.Units;

namespace Castle {
public class cuiStylerAnchorTo : cuiStyler_Sourced, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {

	private Defines.AlignmentHorizontal horizontal = AlignmentHorizontal.LEFT;
    private Defines.AlignmentVertical vertical = AlignmentVertical.TOP;
    private bool useRelativeOffset = false;
    private Vector2i offset = new Vector2i(0, 0);
    private Vector2f relativeOffset = new Vector2f(0, 0);
    
    /// <summary>
    /// Set during apply so that a nested apply call returns at once.
    /// </summary>
    private bool fallacy = false;
    
    
    public cuiStylerAnchorTo(){}
    
    public cuiStylerAnchorTo(cuiStylerAnchorTo anchor)
        : base(anchor) {

        this.Horizontal = anchor.Horizontal;
        this.Vertical = anchor.Vertical;
        this.useRelativeOffset = anchor.useRelativeOffset;
        this.offset = anchor.offset;
        this.relativeOffset = anchor.relativeOffset;
    }

	public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
		bool px = false;
		newRegion = new WindowRegion(region);

        // OR-ing into px keeps just the position result, since no other step contributes.
        px |= calculatePosition(window, region, out newRegion);
		
		return px;
	}
	
	public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
        newRegion = new WindowRegion(region);
        
		if (Source == null) {
		    return false;
		}
		
		// Results are screen positions built on Source.ScreenPos rather than positions local to
		// the parent.
		newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;
		
	    newRegion.ScreenPos = new Vector2i(Source.ScreenPos);
        
		if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
			newRegion.ScreenPos.x += 0 + getAppliableOffset(region).x;
		} else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
			// A source at x 100 and 300 wide, with a target 100 wide and an offset of 0, gives 100
			// + (300-100)/2 = 200.
			newRegion.ScreenPos.x += (Source.Size.x - region.Size.x) / 2 + getAppliableOffset(region).x;
		} else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
			// The offset pushes inward from the source's right edge: 100 + 300 - 100 - 10 = 290.
			newRegion.ScreenPos.x += Source.Size.x - region.Size.x - getAppliableOffset(region).x;
		} else if (Horizontal == Defines.AlignmentHorizontal.CUSTOM) {
            // CUSTOM discards the source-based start and keeps the region's own x.
            newRegion.ScreenPos.x = region.ScreenPos.x;
        }

		if (Vertical == Defines.AlignmentVertical.TOP) {
			newRegion.ScreenPos.y += 0 + getAppliableOffset(region).y;
		} else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
			newRegion.ScreenPos.y += (Source.Size.y - region.Size.y) / 2 + getAppliableOffset(region).y; 
		} else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
			newRegion.ScreenPos.y += Source.Size.y - region.Size.y  - getAppliableOffset(region).y;
		} else if (Vertical == Defines.AlignmentVertical.CUSTOM) {
		    newRegion.ScreenPos.y = region.ScreenPos.y;
        }
		
		// A change is reported only for windows that have a parent; for a parentless window apply
		// writes nothing.
		if (region.ScreenPos != newRegion.ScreenPos && window.Parent != null) {
		    newRegion.calculatePositionFromWindow(window);
		    
		    return true;
		}
		
		return false;
	}
	
	public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
	    newRegion = new WindowRegion(region);
	    
		return calculatePosition(window, region, out newRegion);
	}
	
    public override void apply(){
        // A target equal to its source is refused, since the target would follow its own position.
        if (fallacy || Target == null || Source == null || Target == Source || Target.WindowManager == null) {
			return;
		}
		fallacy = true;
				
		WindowRegion targetRegion = Target.WindowRegion;		
		WindowRegion newPos;
		
		if (calculatePosition(Target, targetRegion, out newPos)) {
			newPos.applyToWindow(Target);
			// Restores the coordinate mode read before the calculation, since newPos carries
			// Screen.
			Target.PositionCoordinates = targetRegion.PositionCoordinates;
		}
		
		fallacy = false;
    } 
    

    ////////////////////////////////////////////////////////////////////////////////////////////////////
	// properties
	////////////////////////////////////////////////////////////////////////////////////////////////////
    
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
    
    public Vector2i Offset {
        get { return this.offset; }
        set { 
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
    
    
    ////////////////////////////////////////////////////////////////////////////////////////////////////
	// methods
	////////////////////////////////////////////////////////////////////////////////////////////////////

    protected Vector2i getAppliableOffset(WindowRegion region) {
        // Scales by the target's own size: a relative x of 0.5 on a width of 200 gives 100.
        if (useRelativeOffset) {
            return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
        }

        return offset;
    }
	
	/// <summary>
	/// Both position and size changes of the source re-apply, since the alignment shifts depend on
	/// the source's position and size.
	/// </summary>
	protected override void addSourceEvents(cuiWindow win) {
	    win.OnPosEvent += targetEvent;
	    win.OnSizeEvent += targetEvent;
	}

	protected override void removeSourceEvents(cuiWindow win) {
	    win.OnPosEvent -= targetEvent;
	    win.OnSizeEvent -= targetEvent;
	}

	protected void targetEvent(cuiWindow sender){
        apply();
	}
	
	/// <summary>
	/// This overload also just re-applies and ignores the value.
	/// </summary>
	protected void targetEvent(Vector2i pos){
        apply();
	}

    public override List<cuiAttributePair> getSerialAttributes(){
        List<cuiAttributePair> list = base.getSerialAttributes();
        
        list.Add(new cuiAttributePair("Horizontal", Horizontal.ToString()));
        list.Add(new cuiAttributePair("Vertical", Vertical.ToString()));
        
        // Offset is written only in absolute mode when it is non-zero; otherwise the
        // relativeOffset field is saved, which selects relative mode when loaded.
        if (!useRelativeOffset && (offset.x != 0 || offset.y != 0)) {  
            list.Add(cuiFactory.makeAttr("Offset", offset));
        } else {
            list.Add(cuiFactory.makeAttr("RelativeOffset", relativeOffset));
        }
        
        return list;
    }

    public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null){
        base.setSerialAttributes(attrList, relativeTo);
        
        foreach (cuiAttributePair attr in attrList){
            switch (attr.Key) {
                case "Horizontal": 
                    // Names are case-sensitive here. On failure the value is read as an integer,
                    // and if that also fails, the parse exception leaves this method.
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
            }
        }
        
        // Re-applies once more after all attributes, on top of the applies that each setter
        // already ran.
        this.apply();
    }
}
}
