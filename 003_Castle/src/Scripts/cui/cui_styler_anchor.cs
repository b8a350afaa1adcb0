/*
 * Positions a target window inside its parent using a horizontal and a vertical alignment plus an
 * offset. The offset is either fixed pixels or a fraction of the window's own size. Setting any
 * alignment or offset property re-runs apply, which computes a local position through
 * calculatePosition and writes it to the target; the region and size entry points return that same
 * position result. When a target is attached, the styler subscribes to its parent's size event and
 * re-applies whenever the parent's size actually changes. Alignment and offset round-trip through
 * named serial attributes.
 */
using UnityEngine;
using System.Collections.Generic;

using static Castle.Defines;
using Castle.Units;

namespace Castle{
public class cuiStylerAnchor : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {

	private Defines.AlignmentHorizontal horizontal = AlignmentHorizontal.LEFT;
	private Defines.AlignmentVertical vertical = AlignmentVertical.TOP;
	private bool useRelativeOffset = false;
	/// <summary>
	/// Pixel offset, used while useRelativeOffset is false; the Offset and RelativeOffset setters
	/// each switch the flag to match whichever was set last.
	/// </summary>
	private Vector2i offset = new Vector2i(0, 0);
	private Vector2f relativeOffset = new Vector2f(0, 0);

    protected cuiWindow targetParent = null;
	
	/// <summary>
	/// Last parent size seen by targetParentSizeEvent, so repeated size events with an unchanged
	/// size do not re-apply.
	/// </summary>
	private Vector2i parentSizeCache;
	/// <summary>
	/// Set while apply runs so that any nested call to apply during that time returns at once.
	/// </summary>
	private bool fallacy = false;
    
    public cuiStylerAnchor(){}
    
    public cuiStylerAnchor(cuiStylerAnchor anchor)
        : base(anchor) {
        
        // These go through the properties, so each assignment calls apply, which returns early
        // unless a target, its parent and a window manager are all present.
        this.Horizontal = anchor.Horizontal;
        this.Vertical = anchor.Vertical;
        this.useRelativeOffset = anchor.useRelativeOffset;
        this.offset = anchor.offset;
        this.relativeOffset = anchor.relativeOffset;
    }

	public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
		newRegion = new WindowRegion(region);
		
		return calculatePosition(window, region, out newRegion);
	}
	
	public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
	    newRegion = new WindowRegion(region);
	    
		return calculatePosition(window, region, out newRegion);
	}
	
	public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion){
        newRegion = new WindowRegion(region);
        // The result is in the parent's local space, so LEFT and TOP start from 0.
        newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;
        
		if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
			newRegion.Pos.x = 0 + getAppliableOffset(region).x;
		} else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
            if (window.Parent != null) {
			    // Centres within the parent: a parent width of 800, a window width of 200 and an
			    // offset of 10 give (800-200)/2+10 = 310. Without a parent, Pos.x keeps the copied
			    // value.
			    newRegion.Pos.x = (window.Parent.Size.x - window.Size.x) / 2 + getAppliableOffset(region).x;
            }
		} else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
            if (window.Parent != null) {
			    // The offset is subtracted, so it pushes inward from the right edge: 800-200-10 =
			    // 590.
			    newRegion.Pos.x = window.Parent.Size.x - region.Size.x - getAppliableOffset(region).x;
			} else {
			    // With no parent, the window's right edge sits at 0 and the offset moves it
			    // further left.
			    newRegion.Pos.x = - region.Size.x - getAppliableOffset(region).x;
			}
		} else if (Horizontal == Defines.AlignmentHorizontal.CUSTOM) {
            // CUSTOM keeps whatever position the region already has.
            newRegion.Pos.x = region.Pos.x;
        }

		if (Vertical == Defines.AlignmentVertical.TOP) {
			newRegion.Pos.y = 0 + getAppliableOffset(region).y;
		} else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
            if (window.Parent != null) {
			    // MIDDLE and BOTTOM need a parent; without one, Pos.y keeps the copied value.
			    newRegion.Pos.y = (window.Parent.Size.y - region.Size.y) / 2 + getAppliableOffset(region).y;
			}
		} else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
            if (window.Parent != null) {
			    newRegion.Pos.y = window.Parent.Size.y - region.Size.y - getAppliableOffset(region).y;
			}
		} else if (Vertical == Defines.AlignmentVertical.CUSTOM) {
		    newRegion.Pos.y = region.Pos.y;
        }
		
		// Only a real change triggers recalculation from the window and a true result, which lets
		// apply skip writing an unchanged position.
		if (region.Pos != newRegion.Pos) {
		    newRegion.calculatePositionFromWindow(window);
		    
		    return true;
		}
		
		return false;
	}
	
    public override void apply(){
		if (this.fallacy || Target == null || targetParent == null || Target.WindowManager == null) {
			return;
		}
		fallacy = true;
		
		WindowRegion newRegion;
		if (calculatePosition(Target, Target.WindowRegion, out newRegion)) {
			Target.Pos = newRegion.Pos;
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
        // Relative offsets scale with the window's own size, not the parent's: 0.5 of a width of
        // 200 gives 100.
        if (useRelativeOffset) {
            return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
        }

        return offset;
    }
	
    protected override void removeTargetEvents(cuiWindow target){
        removeParentEvents();
        
        base.removeTargetEvents(target);
    }
	
    /// <summary>
    /// The parent listener is bound before the base hooks, and removal mirrors this order.
    /// addParentEvents first drops any earlier parent subscription, so at most one parent is
    /// listened to.
    /// </summary>
    protected override void addTargetEvents(cuiWindow target){   
        addParentEvents(target.Parent);
        
        base.addTargetEvents(target);
    }
	
    protected void addParentEvents(cuiWindow parent){
		removeParentEvents();
		
		if (parent != null) {
		    targetParent = parent;
		    targetParent.OnSizeEvent += targetParentSizeEvent;
		}
    }
    
	protected void removeParentEvents(){
		if (targetParent != null) {
		    targetParent.OnSizeEvent -= targetParentSizeEvent;
		}
		// Cleared even when already null, so apply stays inert until a new parent is bound.
		targetParent = null;
	}

	/// <summary>
	/// Moves the size subscription to sender's current parent and re-applies the anchor.
	/// </summary>
	protected void targetParentEvent(cuiWindow sender){
		addParentEvents(sender.Parent);
        apply();
	}

    protected void targetParentSizeEvent(cuiWindow sender) {
        if (parentSizeCache != sender.Size) {
            parentSizeCache = sender.Size;
            apply();
        }
    }
    
    public override List<cuiAttributePair> getSerialAttributes(){
        List<cuiAttributePair> list = base.getSerialAttributes();
        
        list.Add(new cuiAttributePair("Horizontal", Horizontal.ToString()));
        list.Add(new cuiAttributePair("Vertical", Vertical.ToString()));
        
        // Offset is written only when absolute mode is active and non-zero; otherwise the
        // relativeOffset field is written under RelativeOffset, which selects relative mode when
        // loaded.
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
                    // Names are matched after upper-casing; if that fails the value is read as the
                    // enum's integer, and only a failure of both is logged.
                    try { this.Horizontal = (Defines.AlignmentHorizontal)System.Enum.Parse(typeof(Defines.AlignmentHorizontal), attr.Value.ToUpper()); }
                    catch(System.Exception) { 
                        try { this.Horizontal = (Defines.AlignmentHorizontal) (int.Parse(attr.Value)); } 
                        catch(System.Exception){ Debug.LogError(" cuiStylerAnchor could not parse value: " + attr.Value + " into integer. Check values for Defines.AlignmentHorizontal. Page Name: " + this.Name); }
                    }

                    break;
                case "Vertical": 
                    try { this.Vertical = (Defines.AlignmentVertical)System.Enum.Parse(typeof(Defines.AlignmentVertical), attr.Value.ToUpper()); }
                    catch(System.Exception) { 
                        try { this.Vertical = (Defines.AlignmentVertical) (int.Parse(attr.Value)); } 
                        catch(System.Exception){ Debug.LogError(" cuiStylerAnchor could not parse value: " + attr.Value + " into integer. Check values for Defines.AlignmentVertical Page Name: " + this.Name ); }
                    }

                    break;
                      
                case "Offset": 
                    // Attributes are applied in list order and each setter re-applies; when both
                    // Offset and RelativeOffset appear, the later one decides the mode.
                    this.Offset = cuiFactory.parseVector2i(attr.Value);
                    break;
                                                              
                case "RelativeOffset":
                    this.RelativeOffset = cuiFactory.parseVector2f(attr.Value);
                    break;
            }
        }
    }
}
}
