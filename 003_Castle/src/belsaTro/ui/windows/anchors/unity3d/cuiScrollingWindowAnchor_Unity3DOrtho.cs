/*
 * Draws a scrolling window as a frame mesh that covers the whole screen except a rectangular hole
 * at the window's own bounds, and keeps the window's content under a separate child object,
 * windowScroll. The frame is rebuilt from the target's screen position and size when the target is
 * set and whenever position, size or window manager changes. Sub-anchors of ordinary windows are
 * parented under windowScroll and background windows under the window geometry. Every sub-anchor
 * tree gets a render queue override taken from this anchor's Depth; it is reapplied on each depth
 * pass and undone when the sub-anchor is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

namespace Castle
{    
public class cuiScrollingWindowAnchor_Unity3DOrtho : cuiWindowAnchor_Unity3DOrtho {

	/// <summary>
	/// Same object as the base class's target, kept here under the narrower scrolling-window type
	/// so updateMask can read its position and size.
	/// </summary>
	protected cuiAnchoredScrollingWindow target;
		
	/// <summary>
	/// Shown through the MeshFilter that the constructor adds to windowGeometry; updateMask clears
	/// and refills this same Mesh instead of replacing it.
	/// </summary>
	private Mesh maskMesh = new Mesh();	
	
	/// <summary>
	/// Twelve points around the frame, reused on every rebuild: the four screen corners plus two
	/// points on each screen edge, where that edge meets the lines of the window's edges.
	/// </summary>
	private Vector3[] verts = new Vector3[12];
	/// <summary>
	/// Every normal points along +z, matching the flat mesh, which lies entirely at z = 0.
	/// </summary>
	private static Vector3[] normals = new Vector3[12] {new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1),
														new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1),
														new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1),new Vector3(0,0,1)};
	
    private SetRenderQueue renderQueueSelf;
    /// <summary>
    /// Parent object for non-background sub-anchors; it is placed at this anchor's GeoLocalZ, just
    /// above the mask geometry.
    /// </summary>
    protected GameObject windowScroll;
    private bool first_updateGameObjectDepth;

    public cuiScrollingWindowAnchor_Unity3DOrtho(cuiAnchoredScrollingWindow target)
        : base(target)
	{
		renderer.sharedMaterial = new Material(caMaterialPool.loadMask());
        renderer.sharedMaterial.color = Color.clear;
		// The mask material has its color set to clear before the mesh is attached.
		windowGeometry.AddComponent(typeof(MeshFilter));
        windowGeometry.GetComponent<MeshFilter>().mesh = maskMesh;
		// Taken from the object pool under the target's name plus ".SubWindows". It is parented to
		// windowObject with zero rotation, so it moves with the window and differs from it only in
		// the z set by updateGameObjectDepth.
		windowScroll = cauGameObjectPool.Withdraw(target.Name + ".SubWindows");
		windowScroll.transform.parent = windowObject.transform;
		windowScroll.transform.localEulerAngles = new Vector3(0,0,0);
		// Assigning through the property builds the first mask, because the setter ends with
		// updateMask.
		Target = target;
	}
	

	protected override void setLocalToCastleLayer (int layer)
	{
		base.setLocalToCastleLayer(layer);
		// windowScroll is a separate object, so it is moved to the same layer explicitly.
		setToCastleLayer(windowScroll, layer);
	}

	public cuiAnchoredScrollingWindow Target{
		get{return this.target;}
		set{
			target = value;
            ((cuiWindowAnchor_Unity3DOrtho)this).Target = target;
			updateMask();
		}
	}

	public override void addSubAnchor(cuiWindowAnchor anchor){
	    if(anchor != null){

			// Detaches the anchor from any previous parent before it is reparented and added to
			// this list.
			anchor.removeFromParentAnchor();
            // The parent choice depends on whether the target reports the sub-window as a
            // background.
            if (!target.isBackground(anchor.Target.getWindow()))
                anchor.setParentTransform(windowScroll.transform);
            else
            { 
                anchor.setParentTransform(windowGeometry.transform); //add background element to keep it with moving geometry.
            }
			subAnchor.AddLast(anchor);
            // Applies to the added anchor and all its descendants.
            applyQueueOverride(anchor);
		}
	}

    public override void removeSubAnchor(cuiWindowAnchor anchor)
    {
        if (anchor != null)
        { disableQueueOverride(anchor); }

        base.removeSubAnchor(anchor);
    }

	protected override void updatePosition3D ()
	{
		updateMask();
		updateGameObjectDepth();
	}

    protected override void updateSize()
    { updateMask(); }
	
    protected override void onWindowManagerChange(cuiManagedObject sender)
    { base.onWindowManagerChange(sender); updateMask(); }


	/// <summary>
	/// The frame is four strips. Left runs from screen left to x over the full height (0-1-8,
	/// 0-8-9), bottom from Y to the screen bottom over the full width (10-5-9, 9-5-6), right from X
	/// to the screen right (7-2-6, 6-2-3), and top from the screen top to y (4-11-3, 3-11-0). In
	/// pixels, a window at (100,50) of size (200,100) on 800x600 leaves a hole from (100,50) to
	/// (300,150), and each corner is covered by two strips.
	/// </summary>
	protected virtual void updateMask()
	{
		maskMesh.Clear();
        Vector2f maskUpperLeft = this.PointTo3D(new Vector2f(0, 0));
		Vector2f maskLowerRight = new Vector2f(1,1);
        // Without a window manager the far corner stays at (1,1), which is not passed through
        // PointTo3D.
        if (cuiWindowManager_Unity.get() != null)
        {
            maskLowerRight = this.PointTo3D(new Vector2f(cuiWindowManager_Unity.get().getViewport().Resolution));
        }
        Vector2f ul = this.PointTo3D(new Vector2f(Target.getScreenPos()));
        Vector2f lr = this.PointTo3D(  new Vector2f(  Target.getScreenPos()+Target.Size));	

		float x = ul.x;
		float y = ul.y;
		float X = lr.x;
		float Y = lr.y;
		
		verts[0]  = new Vector3(maskUpperLeft.x, maskUpperLeft.y,0);
			
		verts[1]  = new Vector3(x, maskUpperLeft.y,0);	
		verts[2]  = new Vector3(X, maskUpperLeft.y,0);	

        verts[3]  = new Vector3(maskLowerRight.x, maskUpperLeft.y, 0);
		
		verts[4]  = new Vector3(maskLowerRight.x,y,0);
		verts[5]  = new Vector3(maskLowerRight.x,Y,0);
		
		verts[6]  = new Vector3(maskLowerRight.x,maskLowerRight.y,0);
		verts[7]  = new Vector3( X, maskLowerRight.y,0);	
		verts[8]  = new Vector3(x, maskLowerRight.y,0);
		
		verts[9]  = new Vector3(maskUpperLeft.x, maskLowerRight.y,0);
		verts[10] = new Vector3(maskUpperLeft.x, Y,0);
		verts[11] = new Vector3(maskUpperLeft.x, y,0);


		
		maskMesh.vertices = verts;	
			
		int[] tris = new int[24];
		tris[0] = 0;
		tris[1] = 1;
		tris[2] = 8;
			
		tris[3] = 0;
		tris[4] = 8;
		tris[5] = 9;

		tris[6] = 10;
		tris[7] = 5;
		tris[8] = 9;
			
		tris[9] = 9;
		tris[10] = 5;
		tris[11] = 6;
			
		tris[12] = 7;
		tris[13] = 2;
		tris[14] = 6;
			
		tris[15] = 6;
		tris[16] = 2;
		tris[17] = 3;

			
		tris[18] = 4;
		tris[19] = 11;
		tris[20] = 3;
		tris[21] = 3;
		tris[22] = 11;
		tris[23] = 0;
			

		maskMesh.triangles = tris;	
		maskMesh.normals = normals;
	}

    protected override void updateGameObjectDepth()
    {
        // Runs the window-order notification once, only while the flag is set and a manager
        // exists, and then clears the flag.
        if (first_updateGameObjectDepth == true && Target != null && Target.WindowManager != null)
        {
            Target.WindowManager.notifyWindowOrderChange();
            first_updateGameObjectDepth = false;
        }

        Vector3 temp = windowGeometry.transform.localPosition;
        // The mask geometry sits 0.005 below GeoLocalZ, while windowScroll sits at GeoLocalZ
        // itself.
        temp.z = GeoLocalZ-0.005f;
        windowGeometry.transform.localPosition = temp;

        if (windowScroll!= null && windowScroll.transform !=null)
        windowScroll.transform.localPosition = new Vector3(
            windowScroll.transform.localPosition.x,
            windowScroll.transform.localPosition.y,
            this.GeoLocalZ);

        if(renderQueueSelf !=null)
        { renderQueueSelf.HideQueueDepth = -1 * (int)Depth; }

        // Each pass reapplies the queue override to every direct sub-anchor's tree and then
        // re-runs the Depth setters of that tree.
        LinkedListNode<cuiWindowAnchor> node = subAnchor.First;
        while (node != null)
        {
            applyQueueOverride(node.Value);
            runChildUpdateDepth(node.Value);

            node = node.Next;
        }
    }

    protected void applyQueueOverride(cuiWindowAnchor applyTo)
    {
        // Every anchor in the subtree gets the same value, taken from this anchor's Depth. For
        // example, Depth 5 gives (int)2995 + 1 = 2996.
        applyTo.setRenderQueueOverride(true, (int)(3000 - Depth) + 1);

        LinkedListNode<cuiWindowAnchor> node = applyTo.getSubAnchor().First;
        while (node != null)
        {
            cuiWindowAnchor tAnchor = node.Value;
            applyQueueOverride(tAnchor);
            node = node.Next;
        }
    }

    protected void disableQueueOverride(cuiWindowAnchor applyTo)
    {
        // Each anchor in the subtree returns to a queue taken from its own Depth rather than from
        // this anchor's.
        applyTo.setRenderQueueOverride(false, (int)applyTo.Depth);

        LinkedListNode<cuiWindowAnchor> node = applyTo.getSubAnchor().First;
        while (node != null)
        {
            disableQueueOverride(node.Value);
            node = node.Next;
        }
    }

    protected override void refreshRenderQueue()
    {
        if(Target != null)
        {
            // The mask's own queue follows the window order instead; for example, WindowOrder 2
            // gives 3002.
            renderer.sharedMaterial.renderQueue = 3000 + Target.getWindow().WindowOrder;
        }
    }

	protected void runChildUpdateDepth(cuiWindowAnchor anchor){
			// Assigning Depth to itself runs the Depth setter again with the unchanged value, and
			// the recursion does this for the whole subtree.
			anchor.Depth = anchor.Depth; 
			LinkedListNode<cuiWindowAnchor> subanchors = anchor.getSubAnchor().First;
			while(subanchors !=null){
				runChildUpdateDepth(subanchors.Value);
				subanchors = subanchors.Next;
			}
	}
}

}
