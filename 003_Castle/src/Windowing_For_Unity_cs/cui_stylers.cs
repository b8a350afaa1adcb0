/*
 * Two stylers that set a window's position. The first places its target at the screen point where
 * a named camera sees a world-space point, then applies a pixel or size-relative offset and an
 * alignment. It recomputes through apply() whenever a setting changes, and on each window update
 * once the camera has moved. The second gathers animation keys in six lists, each measured against
 * a different reference: absolute pixels, offsets from the target's current region, fractions of
 * the target, the parent or the viewport. At apply time it turns them into pixel keys in a
 * cuiWindowAnimation and plays it. Both write their settings to attribute pairs and read them back
 * under the same keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;
namespace Castle{ // Styler Section

public class cuiStylerAnchorVector3: cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {
	
	
	/// <summary>
	/// Camera world position at the last reapply from OnUpdate; comparing against it skips
	/// recomputation while the camera stands still.
	/// </summary>
	Vector3 prevCamPos = new Vector3 ();
	private Camera fromCamera;
	/// <summary>
	/// Kept so OnUpdate can look the camera up again by name while no Camera object is held, and so
	/// the name can still be serialized in that case.
	/// </summary>
	private string fromCameraName;
	private Vector3 anchorVector3 = new Vector3 ();
	/// <summary>
	/// Assigning null keeps the previous name, and apply() then returns early until a camera is
	/// present.
	/// </summary>
	public Camera FromCamera {
		set{ 
			fromCamera = value;
			if(fromCamera != null)
				fromCameraName = fromCamera.name;
			apply ();
		}
		get {return fromCamera;} 
	}
	public Vector3 AnchorVector3 {
		set{ 
			anchorVector3 = value;
			apply ();
		}
		get {return anchorVector3;} 
	}
	private Defines.AlignmentHorizontal horizontal = Defines.AlignmentHorizontal.LEFT;
	private Defines.AlignmentVertical vertical = Defines.AlignmentVertical.TOP;
	public Defines.AlignmentHorizontal Horizontal {
		set{ 
			horizontal = value;
			apply ();
		}
		get {return horizontal;} 
	}
	public Defines.AlignmentVertical Vertical {
		set{ 
			vertical = value;
			apply ();
		}
		get {return vertical;} 
	}
	/// <summary>
	/// Selects which of offset and relativeOffset AppliableOffset uses; whichever of Offset and
	/// RelativeOffset was assigned last wins.
	/// </summary>
	private bool useRelativeOffset = false;
	private Vector2i offset = new Vector2i(0, 0);
	public Vector2i Offset{
		set{ 
			offset = value; 
			useRelativeOffset = false;
			apply ();
		}
		get {return offset;} 
	} 
	private Vector2f relativeOffset = new Vector2f(0, 0);
	public Vector2f RelativeOffset{
		set{ 
			relativeOffset = value; 
			useRelativeOffset = true;
			apply ();
		}
		get {return relativeOffset;} 
	}
	/// <summary>
	/// Pixel offset added to the projected point. In relative mode it scales by the target's own
	/// size: a 200x100 target with RelativeOffset (0.5, -0.1) yields (100, -10). Without a target
	/// it yields zero.
	/// </summary>
	protected Vector2i AppliableOffset{
		get{
			if(useRelativeOffset){
				if(Target != null)
					return new Vector2i (Target.Size.x * relativeOffset.x, Target.Size.y * relativeOffset.y);
				else 
					return new Vector2i (0, 0);
			}else{
				return offset;
			}
		}
	} 
	/// <summary>
	/// Parent recorded by addParentEvents and cleared by removeParentEvents.
	/// </summary>
	protected cuiWindow targetParent = null;
	/// <summary>
	/// Caches compared by targetParentEvent and targetParentSizeEvent, so they reapply only when
	/// the parent or its size actually differs.
	/// </summary>
	private cuiWindow parentCache = null;
	private Vector2i parentSizeCache = null;
	/// <summary>
	/// Re-entrancy guard: apply sets it while writing target.Pos, so any nested apply triggered
	/// during that write returns at once.
	/// </summary>
	private bool fallacy = false;
	public cuiStylerAnchorVector3(){
	}
	/// <summary>
	/// Horizontal and Vertical go through their setters and so call apply(). The remaining settings
	/// are copied straight into fields and trigger no apply.
	/// </summary>
	public cuiStylerAnchorVector3(cuiStylerAnchorVector3 anchor) : base(anchor) {
		Horizontal = anchor.Horizontal;
		Vertical = anchor.Vertical;
		useRelativeOffset = 	anchor.useRelativeOffset;
		offset=			 		anchor.offset;
		relativeOffset=			anchor.relativeOffset;
		fromCamera =			anchor.fromCamera;
		anchorVector3=			anchor.anchorVector3;
	}
	/// <summary>
	/// Delegates to calculatePosition, so only the position part of the region changes and the size
	/// passes through as given.
	/// </summary>
	public bool calculateRegion(cuiWindow window, Castle.Units.WindowRegion region, out Castle.Units.WindowRegion newRegion){
		bool changed = false;
		newRegion = new Castle.Units.WindowRegion (region);
		changed |= this.calculatePosition (window, region, out newRegion); //newRegion's Pos and PosCoordinates are accendingly modified.
		return changed; // region.Pos should be produced as if no competitive stylers involved.
	}
	/// <summary>
	/// Projects anchorVector3 to viewport coordinates (0..1, origin bottom-left) and converts them
	/// to pixels with y measured from the top. Example: an 800x600 camera and viewport point (0.25,
	/// 0.75) give x = 200 and y = 600 - 450 = 150. An offset of (10, 0) makes x 210. CENTER
	/// alignment on a 100-wide region then gives x 160. Returns false and leaves an unchanged copy
	/// when no camera is set.
	/// </summary>
	public bool calculatePosition(cuiWindow window, Castle.Units.WindowRegion region, out Castle.Units.WindowRegion newRegion){
		newRegion = new Castle.Units.WindowRegion (region);
		if(fromCamera != null){
			Vector3 p = fromCamera.WorldToViewportPoint(anchorVector3);
			
			// The region is marked Local before Pos is written; calculatePositionFromWindow runs
			// only after Pos holds its final value.
			newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;
			// calculation in Local Coords;
			newRegion.Pos = new Vector2i (fromCamera.pixelWidth, fromCamera.pixelHeight);
			newRegion.Pos.x = (int) (newRegion.Pos.x * p.x);
			// Viewport y grows upward, so it is subtracted from the pixel height to get a top-down
			// window coordinate.
			newRegion.Pos.y = newRegion.Pos.y - (int) (newRegion.Pos.y * p.y);
			newRegion.Pos.x = newRegion.Pos.x + AppliableOffset.x;
			newRegion.Pos.y = newRegion.Pos.y + AppliableOffset.y;
			
			// LEFT and TOP leave the window's top-left corner on the point. The other modes shift
			// it back by half or all of the region size, so the centre or far edge sits on the
			// point instead.
			if(Horizontal == Defines.AlignmentHorizontal.LEFT){
			}else if(Horizontal == Defines.AlignmentHorizontal.CENTER){
				newRegion.Pos.x = newRegion.Pos.x - (int)(region.Size.x / 2);
			}else if(Horizontal == Defines.AlignmentHorizontal.RIGHT){
				newRegion.Pos.x = newRegion.Pos.x - region.Size.x;
			}
			
			if(Vertical == Defines.AlignmentVertical.TOP){
			}else if(Vertical == Defines.AlignmentVertical.MIDDLE){
				newRegion.Pos.y = newRegion.Pos.y - (int)(region.Size.y / 2);
			}else if(Vertical == Defines.AlignmentVertical.BOTTOM){
				newRegion.Pos.y = newRegion.Pos.y - region.Size.y;
			}
			
			newRegion.calculatePositionFromWindow(window);
			return true;
		}else{
			return false;
		}
	}
	/// <summary>
	/// This styler never changes size; it returns false with an unchanged copy.
	/// </summary>
	public bool calculateSize(cuiWindow window, Castle.Units.WindowRegion region, out Castle.Units.WindowRegion newRegion){
		newRegion = new Castle.Units.WindowRegion (region);
		return false;
	}
	/// <summary>
	/// Requires a target with a parent and a window manager, plus a camera. Only Pos is written
	/// back; size and the other region data are not touched.
	/// </summary>
	public override void apply(){ // styles target-window
		if(fallacy || Target == null || Target.Parent == null || fromCamera == null || Target.WindowManager == null){
			return;
		}
		fallacy = true;
		Castle.Units.WindowRegion newRegion;
		if(calculatePosition (Target, Target.WindowRegion, out newRegion)){
			target.Pos = newRegion.Pos;
		}
		fallacy = false;
	}
	/// <summary>
	/// Undoes addTargetEvents: stops per-update camera tracking and drops the recorded parent
	/// before the base detaches.
	/// </summary>
	protected override void removeTargetEvents(cuiWindow win){
		win.OnWindowUpdateEvent -= new Defines.BasicWindowDelegate (OnUpdate);
		removeParentEvents();
		base.removeTargetEvents(win);
	}
	/// <summary>
	/// Hooks the target's update event, so OnUpdate can follow camera movement every update.
	/// </summary>
	protected override void addTargetEvents(cuiWindow win){
		win.OnWindowUpdateEvent += new Defines.BasicWindowDelegate (OnUpdate);
		addParentEvents(win.Parent);
		base.addTargetEvents(win);
	}
	/// <summary>
	/// Replaces any earlier record with the new parent; a null parent leaves targetParent null.
	/// </summary>
	protected void addParentEvents(cuiWindow parent){
		removeParentEvents();
		if(parent != null){
			targetParent = parent;
		}
	}
	protected void removeParentEvents(){
		if(targetParent != null){
		}
		targetParent = null;
	}
	/// <summary>
	/// Reapplies only when the target's parent differs from the one seen last time.
	/// </summary>
	protected void targetParentEvent(cuiWindow sender){
		if(Target.Parent != parentCache){
			parentCache = Target.Parent;
			apply();
		}
	}
	/// <summary>
	/// Compares the sender's current size with the cached one and reapplies only on a difference.
	/// </summary>
	protected void targetParentSizeEvent(cuiWindow sender){
		if(parentSizeCache != sender.Size){
			parentSizeCache = sender.Size;
			apply();
		}
	}
	/// <summary>
	/// Runs only while the target is shown. It retries the name lookup while the camera is missing,
	/// for example after loading before that camera exists. The cached position is updated after
	/// apply, so the next call compares against the state just applied.
	/// </summary>
	private void OnUpdate(cuiWindow sender){
		if(target.Show){ // update anchor position when camera moves
			if(fromCamera == null){
				fromCamera = GetCamera(fromCameraName);
			}
			if(fromCamera != null && fromCamera.transform.position != prevCamPos){
				apply();
				prevCamPos = fromCamera.transform.position;
			}
		}
	}
	/// <summary>
	/// Writes only the active offset form, so loading restores the same mode. The camera name comes
	/// from the live camera when one is held. The Vector3 uses the invariant culture so its decimal
	/// separator does not clash with the comma between components.
	/// </summary>
	public override List<cuiAttributePair> getSerialAttributes(){
		 List<cuiAttributePair> SerialAttributes = base.getSerialAttributes();
		SerialAttributes.Add (new cuiAttributePair ("Horizontal", Horizontal.ToString()));
		SerialAttributes.Add (new cuiAttributePair ("Vertical", Vertical.ToString()));
		if(useRelativeOffset){
			SerialAttributes.Add (	cuiFactory.makeAttr("RelativeOffset", relativeOffset)	);
		}else{
			SerialAttributes.Add (	cuiFactory.makeAttr("Offset", offset)	);
		}
		if(fromCamera != null)
			SerialAttributes.Add (new cuiAttributePair ("Camera", this.fromCamera.name.ToString()));
		else
			SerialAttributes.Add (new cuiAttributePair ("Camera", this.fromCameraName));
		SerialAttributes.Add (new cuiAttributePair ("Vector3", this.anchorVector3.x.ToString(System.Globalization.CultureInfo.InvariantCulture) +  "," + this.anchorVector3.y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + this.anchorVector3.z.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		return SerialAttributes;
	}
	/// <summary>
	/// Alignments and offsets go through setters that call apply in attribute order. Camera and
	/// Vector3 are written to fields directly and apply nothing themselves. Alignment accepts an
	/// enum name or, when that parse throws, its integer value.
	/// </summary>
	public override void setSerialAttributes (List<cuiAttributePair> attrList, cuiWindow relativeTo = null){
		base.setSerialAttributes(attrList, relativeTo);
		foreach(cuiAttributePair attrPair in attrList){
			switch (attrPair.Key){
			case "Horizontal":
				try{
					Horizontal = (Defines.AlignmentHorizontal) System.Enum.Parse(typeof(Defines.AlignmentHorizontal), attrPair.Value);
				}catch(Exception){
					Horizontal = (Defines.AlignmentHorizontal) int.Parse(attrPair.Value);
				}
				break;
			case "Vertical":
				try{
					Vertical = (Defines.AlignmentVertical) 	System.Enum.Parse(typeof(Defines.AlignmentVertical), attrPair.Value);
				}catch(Exception){
					Vertical = (Defines.AlignmentVertical) int.Parse(attrPair.Value);
				}
				break;
			case "Offset":
				Offset = cuiFactory.parseVector2i(attrPair.Value);
				break;
			case "RelativeOffset":
				RelativeOffset = cuiFactory.parseVector2f(attrPair.Value);
				break;
			case "Camera":
				fromCameraName = attrPair.Value;
				fromCamera = GetCamera(attrPair.Value);
				break;
			case "Vector3":
				anchorVector3 = cuiFactory.parseUnityVector3(attrPair.Value);
				break;
			}
		}
	}
	/// <summary>
	/// Linear search over Camera.allCameras returning the first camera with a matching name, or
	/// null if none matches.
	/// </summary>
	private Camera GetCamera(string name){
		foreach( Camera c in Camera.allCameras){
			if(c.name == name){
				return c;
			}
		}
		return null;
	}
}
/// <summary>
/// Collects keys in several reference frames and resolves them into one pixel-based
/// cuiWindowAnimation each time apply or calcAppliedWindowData runs.
/// </summary>
public class cuiStylerAnimation: cuiStyler_Base {
	public cuiWindowAnimation animation;
	/// <summary>
	/// Absolute pixel keys, copied unchanged into the animation.
	/// </summary>
	private List<cuiWindowAnimation.AnimationKey> keyList = new List<cuiWindowAnimation.AnimationKey>();
	/// <summary>
	/// Pixel deltas, added to the target's position and size as they stand when the animation is
	/// generated.
	/// </summary>
	private List<cuiWindowAnimation.AnimationKey> offsetKeyList = new List<cuiWindowAnimation.AnimationKey>();
	/// <summary>
	/// Key holding fractions instead of pixels; which size the fractions scale depends on the list
	/// the key is stored in.
	/// </summary>
	protected struct RelativeAnimationKey{
		public bool show;
		public Vector2f pos;
		public Vector2f size;
		public readonly cuiWindowAnimation.AnimationKey.MODE mode;
		public float timePoint;
		
		public RelativeAnimationKey(   float _timePoint	   ,	bool _show, Vector2f _pos, Vector2f _size	,cuiWindowAnimation.AnimationKey.MODE _mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
			show = _show;
			timePoint = _timePoint;
			pos = _pos;
			size = _size;
			mode = _mode;
		}
		
		/// <summary>
		/// Produces "time;show;pos;size;mode", the layout parseRelativeKeyAttr reads back.
		/// </summary>
		public string getRelativeKeyAttr(){
			string attr = this.timePoint.ToString() + ";" + this.show.ToString() + ";" + cuiFactory.makeVector2f(this.pos) + ";" + cuiFactory.makeVector2f(this.size) + ";" + this.mode.ToString();
			return attr;
		}
		/// <summary>
		/// Four fields give mode NONE and five fields parse the mode by name. Any other field
		/// count, or any parse failure, returns a hidden zero key at time 0.
		/// </summary>
		public static RelativeAnimationKey parseRelativeKeyAttr(string keyAttr){
			string[] keys = keyAttr.Split(';');
			try{
				if(keys.Length == 4){
					return new RelativeAnimationKey(	float.Parse(keys[0])	,	bool.Parse(keys[1])		,	cuiFactory.parseVector2f(keys[2])		,	cuiFactory.parseVector2f(keys[3])		,	cuiWindowAnimation.AnimationKey.MODE.NONE	);
				}else if(keys.Length == 5){
					return new RelativeAnimationKey(	float.Parse(keys[0])	,	bool.Parse(keys[1])		,	cuiFactory.parseVector2f(keys[2])		,	cuiFactory.parseVector2f(keys[3])		,	(cuiWindowAnimation.AnimationKey.MODE) System.Enum.Parse ( typeof ( cuiWindowAnimation.AnimationKey.MODE ) , keys[4] )	);
				}
			}catch(Exception){}
			
			return new RelativeAnimationKey(	0f	,	false		,	new Vector2f ( 0.0f, 0.0f ), new Vector2f ( 0.0f, 0.0f ) 	);
		}
	}
	/// <summary>
	/// Fractions of the target's size, added to its current position and size.
	/// </summary>
	private List<RelativeAnimationKey> relativeOffsetKeyList = new List<RelativeAnimationKey>();
	/// <summary>
	/// Fractions of the viewport size, added to the target's current position and size.
	/// </summary>
	private List<RelativeAnimationKey> screenRelativeOffsetKeyList = new List<RelativeAnimationKey>();
	/// <summary>
	/// Absolute positions and sizes given as fractions of the viewport size.
	/// </summary>
	private List<RelativeAnimationKey> screenRelativeKeyList = new List<RelativeAnimationKey>();
	/// <summary>
	/// Absolute positions and sizes given as fractions of the parent's size.
	/// </summary>
	private List<RelativeAnimationKey> relativeKeyList = new List<RelativeAnimationKey>();
	
	/// <summary>
	/// Forwards subscriptions straight to the animation's own end event.
	/// </summary>
	public event Defines.BasicWindowDelegate OnAnimationEnd {
		add {
			this.animation.OnAnimationEnd += value;
		}
		remove {
			this.animation.OnAnimationEnd -= value;
		}
	}
	
	public cuiStylerAnimation(){
		// The animation starts without a window; addTargetEvents binds it once a target is
		// assigned.
		animation = new cuiWindowAnimation (null); // pass null as target it will be set Target is set
	}
	
	/// <summary>
	/// Assigning the current target does nothing. Otherwise the old target is unhooked and
	/// unregistered first. addTargetEvents then runs before the field is set, which binds the
	/// animation to the new window.
	/// </summary>
	public override Castle.cuiWindow Target {
		set {
			if (value != target) {
				if (target != null) {
					// remove old Target
					this.removeTargetEvents (target); // target is old target here
					target.removeStyler (this);
					target = null;
				}
				if (value != null) {
					addTargetEvents (value); // value is new target
					target = value;
					target.addStyler (this);
				}
			}
		}
	}
	/// <summary>
	/// This override does nothing; playback starts only through an explicit apply().
	/// </summary>
	protected override void autoApply(){
	}
	/// <summary>
	/// Rebuilds the animation from the target's current region and then starts playback.
	/// </summary>
	public override void apply(){
		if (Target == null) {
			return;
		}
		generateAnimation ();
		animation.play (string.Empty);
	}

	/// <summary>
	/// The add methods only store keys; they take effect at the next generateAnimation.
	/// </summary>
	public void addKey(float timePoint, bool show, Vector2i pos, Vector2i size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		keyList.Add (new cuiWindowAnimation.AnimationKey (timePoint, show, pos, size, mode));
	}
	
	public void addOffsetKey(float timePoint, bool show, Vector2i pos, Vector2i size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		offsetKeyList.Add (new cuiWindowAnimation.AnimationKey (timePoint, show, pos, size, mode));
	}
	public void addRelativeOffsetKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		relativeOffsetKeyList.Add (new RelativeAnimationKey (timePoint, show, pos, size, mode));
	}
	public void addScreenRelativeOffsetKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		screenRelativeOffsetKeyList.Add (new RelativeAnimationKey (timePoint, show, pos, size, mode));
	}
	
	public void addRelativeKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		relativeKeyList.Add (new RelativeAnimationKey (timePoint, show, pos, size, mode));
	}
	public void addScreenRelativeKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE){
		screenRelativeKeyList.Add (new RelativeAnimationKey (timePoint, show, pos, size, mode));
	}
	
	/// <summary>
	/// Keys already loaded into the animation remain until generateAnimation clears it on the next
	/// apply.
	/// </summary>
	public void clearAllKeys(){
		keyList.Clear ();
		offsetKeyList.Clear ();
		relativeOffsetKeyList.Clear ();
		screenRelativeOffsetKeyList.Clear ();
		relativeKeyList.Clear ();
		screenRelativeKeyList.Clear ();
	}
	public bool Loop{
		get{ 
			return animation.Loop;
		}
		set{
			animation.Loop = value;
		}
	}
	public float Speed{
		get{ 
			return animation.Speed;
		}
		set{
			animation.Speed = value;
		}
	}
	/// <summary>
	/// Refills the animation in list order: absolute, offset, relative-offset, parent-relative,
	/// then both screen lists. All lists but the first need a parent, and the screen lists also
	/// need a window manager. Example: target at (100,50) sized 200x100 with a relative-offset key
	/// pos (0.5,0) size (-0.5,0) yields pos (200,50) and size (100,100).
	/// </summary>
	private void generateAnimation(){
		animation.clear(); // clear timePoints
		foreach(cuiWindowAnimation.AnimationKey key in keyList){
			animation.addKey(key);
		}
		if( Target != null && Target.Parent != null ){
			foreach(cuiWindowAnimation.AnimationKey key in offsetKeyList){
				animation.addKey(		
				                 new cuiWindowAnimation.AnimationKey(key.timePoint
				                                                     ,	key.show
				                                                     ,	new Vector2i (Target.Pos.x + key.pos.x, Target.Pos.y + key.pos.y)
				                                                     ,	new Vector2i (Target.Size.x + key.size.x, Target.Size.y + key.size.y)
				                                                     ,	key.mode)						
				                 );
			}
			foreach(RelativeAnimationKey key in relativeOffsetKeyList){
				animation.addKey(		
				                 new cuiWindowAnimation.AnimationKey(key.timePoint
				                                                     ,	key.show
				                                                     ,	new Vector2i (Target.Pos.x + (int)(Target.Size.x * key.pos.x), Target.Pos.y + (int)(Target.Size.y * key.pos.y))
				                                                     ,	new Vector2i (Target.Size.x + (int)(Target.Size.x * key.size.x), Target.Size.y + (int)(Target.Size.y * key.size.y))
				                                                     ,	key.mode)					
				                 );
			}
			// With an 800x600 parent, pos (0.25, 0.5) resolves to (200, 300), independent of the
			// target's current position.
			foreach(RelativeAnimationKey key in relativeKeyList){
				animation.addKey(		
				                 new cuiWindowAnimation.AnimationKey(key.timePoint
				                                                     ,	key.show
				                                                     ,	new Vector2i (   (int)(Target.Parent.Size.x * key.pos.x), (int)(Target.Parent.Size.y * key.pos.y)   )
				                                                     ,	new Vector2i (   (int)(Target.Parent.Size.x * key.size.x), (int)(Target.Parent.Size.y * key.size.y)   )
				                                                     ,	key.mode)					
				                 );
			}
			
			if(Target.WindowManager != null){
				// Viewport size read once and shared by both screen-relative lists.
				Vector2i vp = Target.WindowManager.getViewport().ScreenSize;
				foreach(RelativeAnimationKey key in screenRelativeOffsetKeyList){
					animation.addKey(		
					                 new cuiWindowAnimation.AnimationKey(key.timePoint
					                                                     ,	key.show
					                                                     ,	new Vector2i (Target.Pos.x + vp.x * key.pos.x	,	Target.Pos.y + vp.y * key.pos.y)
					                                                     ,	new Vector2i (Target.Size.x + vp.x * key.size.x,	Target.Size.y + vp.y * key.size.y)
					                                                     ,	key.mode)						
					                 );
				}
				
				foreach(RelativeAnimationKey key in screenRelativeKeyList){
					animation.addKey(		
					                 new cuiWindowAnimation.AnimationKey(key.timePoint
					                                                     ,	key.show
					                                                     ,	new Vector2i (   vp.x * key.pos.x, vp.y * key.pos.y   )
					                                                     ,	new Vector2i (   vp.x * key.size.x, vp.y * key.size.y )
					                                                     ,	key.mode)						
					                 );
				}
			}
		}
	}
	/// <summary>
	/// Works only when ancestorOfTarget is the target or one of its ancestors; an empty path marks
	/// the target itself. It regenerates the animation, then writes the last key returned by
	/// getKeys into the target's entry as its resting state. Position and size are stored as
	/// fractions when the target uses relative values: a key pos of (200,150) under an 800x600
	/// parent becomes (0.25, 0.25).
	/// </summary>
	public override cuiWindowDataType calcAppliedWindowData( cuiWindow ancestorOfTarget ){
		if(Target != null){

			string pathToParent = Target.getPathToParent(ancestorOfTarget);
			if(pathToParent != string.Empty || Target == ancestorOfTarget){
				cuiWindowDataType wdt = ancestorOfTarget.getWindowData();
				if(animation != null){
					generateAnimation();
				}
				if(animation != null){
					cuiWindowDataType wdtT = cuiWindowDataType.getWdtByPath(pathToParent, wdt);
					if(wdtT != null){
						List<cuiWindowAnimation.AnimationKey> keys = animation.getKeys();
						if(keys.Count > 0){
							cuiWindowAnimation.AnimationKey key = keys[keys.Count-1];
							// Old position, size and visibility attributes in both forms are
							// removed, so the key's values are not stored next to stale ones.
							wdtT.removeAttribute("RelativePos");
							wdtT.removeAttribute("Pos");
							wdtT.removeAttribute("RelativeSize");
							wdtT.removeAttribute("Size");
							wdtT.removeAttribute("Show");
							if(Target.UseRelativePos && Target.Parent.RelativeSize != new Vector2f ( 0.0f, 0.0f )){							
								cuiAttributePair attrPair = cuiFactory.makeRelativePosAttr( new Vector2f(	(float)(key.pos.x) / (float)(Target.Parent.Size.x)	,	(float)(key.pos.y) / (float)(Target.Parent.Size.y)	)	);
								wdtT.addAttribute ( attrPair );
							}else{
								wdtT.addAttribute ( cuiFactory.makePosAttr(key.pos) );
							}
							if(Target.UseRelativeSize && Target.Parent.RelativeSize != new Vector2f ( 0.0f, 0.0f )){							
								cuiAttributePair attrPair = cuiFactory.makeRelativeSizeAttr( new Vector2f(	(float)(key.size.x) / (float)(Target.Parent.Size.x)	,	(float)(key.size.y) / (float)(Target.Parent.Size.y)	)	);
								wdtT.addAttribute ( attrPair );
							}else{
								wdtT.addAttribute ( cuiFactory.makeSizeAttr(key.size) );
							}
							wdtT.addAttribute ( "Show" , key.show.ToString () );
						}
					}
				}else{
					throw new Exception("cuiStyler_Base.calcAppliedWindowData: No Animation Generated");
				}
				
				return wdt;
			}else{
				throw new Exception("cuiStyler_Base.calcAppliedWindowData: ancestorOfTarget is NOT ancestor of Target Window");
			}
		}else{
			throw new Exception("cuiStyler_Base.calcAppliedWindowData: Target == NULL");
		}
	}

	protected override void removeTargetEvents(cuiWindow win){
		base.removeTargetEvents(win);
	}
	/// <summary>
	/// The base hooks run first; then the animation is pointed at the new window.
	/// </summary>
	protected override void addTargetEvents(cuiWindow win){
		base.addTargetEvents(win);
		this.animation.Target = win;
	}
	
	/// <summary>
	/// Speed and Loop come first, then each list under its own key name; parent-relative keys are
	/// stored under "RelativeAnimationKey".
	/// </summary>
	public override List<cuiAttributePair> getSerialAttributes(){
		 List<cuiAttributePair> SerialAttributes = base.getSerialAttributes();
		SerialAttributes.Add( cuiFactory.makeAttr("Speed",animation.Speed.ToString()) );
		SerialAttributes.Add( cuiFactory.makeAttr("Loop",animation.Loop.ToString()) );
		foreach(cuiWindowAnimation.AnimationKey key in keyList)
			SerialAttributes.Add( cuiFactory.makeAttr("Key",key.getKeyAttr()) );
		
		foreach(cuiWindowAnimation.AnimationKey key in offsetKeyList)
			SerialAttributes.Add( cuiFactory.makeAttr("OffsetKey",key.getKeyAttr()) );
		foreach(RelativeAnimationKey key in relativeOffsetKeyList)
			SerialAttributes.Add( cuiFactory.makeAttr("RelativeOffsetKey",key.getRelativeKeyAttr()) );
		foreach(RelativeAnimationKey key in screenRelativeOffsetKeyList)
			SerialAttributes.Add( cuiFactory.makeAttr("ScreenRelativeOffsetKey",key.getRelativeKeyAttr()) );
		
		foreach(RelativeAnimationKey key in screenRelativeKeyList)
			SerialAttributes.Add( cuiFactory.makeAttr("ScreenRelativeKey",key.getRelativeKeyAttr()) );
		foreach(RelativeAnimationKey key in relativeKeyList)
			SerialAttributes.Add( cuiFactory.makeAttr("RelativeAnimationKey",key.getRelativeKeyAttr()) );
		
		return SerialAttributes;
	}
	/// <summary>
	/// Loaded keys are appended to the existing lists, so call clearAllKeys first to replace them
	/// rather than extend them. Unknown attribute names are ignored.
	/// </summary>
	public override void setSerialAttributes (List<cuiAttributePair> attrList, cuiWindow relativeTo = null){
		base.setSerialAttributes(attrList, relativeTo);
		foreach(cuiAttributePair attrPair in attrList){
			switch (attrPair.Key){
			case "Speed":
				Speed = float.Parse(attrPair.Value);
				break;
			case "Loop":
				Loop = bool.Parse(attrPair.Value);
				break;
			case "Key":
				keyList.Add(cuiWindowAnimation.AnimationKey.parseKeyAttr(attrPair.Value));
				break;
			case "OffsetKey":
				offsetKeyList.Add(cuiWindowAnimation.AnimationKey.parseKeyAttr(attrPair.Value));
				break;
			case "RelativeOffsetKey":
				relativeOffsetKeyList.Add(RelativeAnimationKey.parseRelativeKeyAttr(attrPair.Value));
				break;
			case "ScreenRelativeOffsetKey":
				screenRelativeOffsetKeyList.Add(RelativeAnimationKey.parseRelativeKeyAttr(attrPair.Value));
				break;
			case "ScreenRelativeKey":
				screenRelativeKeyList.Add(RelativeAnimationKey.parseRelativeKeyAttr(attrPair.Value));
				break;
			case "RelativeAnimationKey":
				relativeKeyList.Add(RelativeAnimationKey.parseRelativeKeyAttr(attrPair.Value));
				break;
			default:
				break;
			}
		}
	}
}
}
