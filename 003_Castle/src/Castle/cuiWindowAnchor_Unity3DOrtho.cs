/*
 * Shows a window from the Castle UI system in a Unity scene. It uses a pooled GameObject with a
 * child ".GEO" object that carries a MeshRenderer, and keeps that child's position, rotation,
 * scale, depth, layer, visibility and render queue in step with the window. The Target setter
 * subscribes to the window's events. Each handler either requests a pose update, which also asks
 * the window manager for an update, or sets UpdateShow. The real work happens later in update(),
 * which refreshes visibility, updates sub-anchors and then applies position and size once per
 * request. Anchors form a tree that the Unity transform hierarchy mirrors, and screen points map
 * to a plane one unit tall centred on zero, with y flipped and x scaled by the aspect ratio.
 */
using UnityEngine;
using System.Collections.Generic;


using Unity = UnityEngine;
using cCore = Castle.Core;
using cUtil = Castle.Utility;
using cUnits = Castle.Units;
using cExt = Castle.Extentions;
using cGen = Castle.Generics;
using cBase = Castle;

namespace Castle
{
    /// <summary>
    /// Anchor between one cuiAnchoredWindow (dd) and its Unity objects; sub-anchors hang under
    /// windowObject.
    /// </summary>
    public class cuiWindowAnchor_Unity3DOrtho : cuiWindowAnchor
    {
        protected Unity.MeshRenderer renderer;

        protected Unity.GameObject windowObject;
        protected Unity.GameObject windowGeometry;

        protected cuiWindowManager cache_windowManager;

        private cuiWindowManagerCamera _WMCamera;
        protected cuiAnchoredWindow dd;
        private float depth;
        protected bool useRenderQueueOverride;
        protected int renderQueueOverride;
        protected cuiWindowAnchor parent;

        private int castleCameraLayer;

        /// <summary>
        /// Pending pose flag: set by RunUpdatePose, consumed once by update().
        /// </summary>
        private bool runUpdatePose = true;

        protected LinkedList<cuiWindowAnchor> subAnchor = new LinkedList<cuiWindowAnchor>();

        /// <summary>
        /// Pending visibility flag, cleared by updateWindowActiveRec; its setter queues update() on
        /// the false-to-true transition.
        /// </summary>
        private bool updateShow = true;
        private bool renderEnabled = true;
        protected bool RenderEnable { get { return renderEnabled; } }

        /// <summary>
        /// Target must be assigned before createRenderer, because createRenderer reads dd. The
        /// closing nullParent sets the initial visibility and either detaches the anchor or applies
        /// the parent's show state.
        /// </summary>
        public cuiWindowAnchor_Unity3DOrtho(cuiAnchoredWindow target)
        {
            windowObject = cauGameObjectPool.Withdraw(target.Name);
            windowObject.transform.localPosition = new Vector3(0, 0, 0);
            windowObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            windowGeometry = cauGameObjectPool.Withdraw(target.Name + ".GEO");
            // Geometry is a child of windowObject, so moving or reparenting windowObject carries
            // the geometry with it.
            windowGeometry.transform.parent = windowObject.transform;
            windowGeometry.transform.localEulerAngles = new Vector3(0, 0, 0);
            Target = target;
            createRenderer();
            // updateShow already starts true, so this assignment does not queue an extra update().
            UpdateShow = true;
            nullParent();
        }

        /// <summary>
        /// Any previous renderer is destroyed before a new one is added. The new renderer starts
        /// enabled only when the window is shown and has a parent.
        /// </summary>
        protected void createRenderer()
        {
            if (renderer != null)
            {
                Object.Destroy(renderer);
            }
            renderer = windowGeometry.AddComponent<MeshRenderer>();
            renderer.enabled = dd.WindowShow && dd.Parent != null;
        }

        public Unity.Renderer Renderer
        {
            get { return renderer; }
        }

        /// <summary>
        /// The layer is applied before reparenting. With a parent, the object jumps to the parent's
        /// world position. With null it moves to the scene root, and Unity keeps its world
        /// position. In both cases scale is reset to 1 and local rotation to zero.
        /// </summary>
        public virtual void setParentTransform(Transform transform)
        {
            if (windowObject != null)
            {
                applyWindowManagerCameraLayer();
                windowObject.transform.parent = transform;
                if (transform != null)
                {
                    windowObject.transform.position = transform.position;
                }
                windowObject.transform.localScale = new Vector3(1, 1, 1);
                windowObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
            }
        }

        /// <summary>
        /// The anchor is first removed from any earlier parent, so it sits in only one subAnchor
        /// list. Its own parent field is set by its Parent setter, which calls this method and then
        /// assigns the field.
        /// </summary>
        public virtual void addSubAnchor(cuiWindowAnchor anchor)
        {
            if (anchor != null)
            {
                anchor.removeFromParentAnchor();
                anchor.setParentTransform(windowObject.transform);
                subAnchor.AddLast(anchor);
            }
        }

        /// <summary>
        /// Ignored unless the anchor's Parent is this one, so a stale or foreign anchor leaves the
        /// list untouched.
        /// </summary>
        public virtual void removeSubAnchor(cuiWindowAnchor anchor)
        {
            if (anchor != null && anchor.Parent == this)
            {
                anchor.setParentTransform(null);
                subAnchor.Remove(anchor);
            }
        }

        /// <summary>
        /// Parent is still set when removeSubAnchor runs, which is required by its Parent == this
        /// check. Clearing it first would leave this anchor in the old parent's list. The object is
        /// then parked under the holding window.
        /// </summary>
        public virtual void removeFromParentAnchor()
        {
            if (Parent != null)
            {
                Parent.removeSubAnchor(this);
            }
            if (windowObject != null)
            {
                windowObject.transform.parent = cuiWindowManager_Unity.HoldingWindow.transform;
            }
            parent = null;
        }

        /// <summary>
        /// Returns the live list, so changes to it change the anchor tree without any reparenting.
        /// </summary>
        public LinkedList<cuiWindowAnchor> getSubAnchor()
        {
            return subAnchor;
        }

        /// <summary>
        /// Detaches first. The pool deposit is then deferred to the next OnUpdateOnce of this
        /// window's manager, or of the global Unity manager when there is none, provided that
        /// manager is not inside its update loop. Otherwise the deposit happens at once.
        /// </summary>
        public void destroyAnchor()
        {
            removeFromParentAnchor();
            if (WindowManager != null
                && !WindowManager.isInUpdateLoop())
            {
                WindowManager.OnUpdateOnce += _destroyAnchor;
            }
            else if (WindowManager == null
                && cuiWindowManager_Unity.get() != null
                && !cuiWindowManager_Unity.get().isInUpdateLoop())
            {
                cuiWindowManager_Unity.get().OnUpdateOnce += _destroyAnchor;
            }
            else
            {
                _destroyAnchor();
            }
        }

        protected virtual void _destroyAnchor()
        {
            // Only windowObject is deposited. It is passed by ref, so Deposit may change the
            // field.
            cauGameObjectPool.Deposit(ref windowObject);
        }

        /// <summary>
        /// Clears the pending flag, then returns early only when the anchor is already visible and
        /// the parent state matches. A hidden subtree is therefore walked again on every call. For
        /// example, a parent turning false sets renderEnabled to false here and passes false to
        /// every sub-anchor.
        /// </summary>
        public void updateWindowActiveRec(bool parentActive)
        {
            UpdateShow = false;
            if (renderEnabled == parentActive && dd.WindowShow && isAnchorActive())
            {
                return;
            }
            renderEnabled = parentActive && dd.WindowShow;
            setAnchorActive(renderEnabled);
            for (var here = subAnchor.First; here != null; here = here.Next)
            {
                here.Value.updateWindowActiveRec(renderEnabled);
            }
        }

        /// <summary>
        /// Only the renderer is toggled; the GameObjects stay active.
        /// </summary>
        protected virtual void setAnchorActive(bool enabled)
        {
            if (windowGeometry != null)
            {
                renderer.enabled = enabled;
            }
        }

        protected virtual bool isAnchorActive()
        {
            return (windowGeometry != null) ? renderer.enabled : false;
        }

        protected void onResolutionChange(cUnits.Vector2i resolution)
        {
            RunUpdatePose();
        }

        protected void onPosChange(cuiWindow sender)
        {
            RunUpdatePose();
        }

        protected virtual void onRotChange(cuiWindow sender)
        {
            RunUpdatePose();
        }

        /// <summary>
        /// Gaining a parent attaches to its anchor and queues a pose and show refresh. Losing one
        /// runs nullParent now if there is no manager or it is already updating; otherwise
        /// nullParent waits for the manager's next OnUpdateOnce.
        /// </summary>
        protected virtual void onParentChange(cuiWindow sender)
        {
            if (dd.Parent != null)
            {
                this.Parent = dd.Parent.Anchor;
                RunUpdatePose();
                this.UpdateShow = true;
            }
            else
            {
                if (WindowManager == null || WindowManager.isInUpdateLoop())
                {
                    nullParent();
                }
                else
                {
                    WindowManager.OnUpdateOnce += nullParent;
                }
            }
        }
        /// <summary>
        /// With no parent, the subtree is hidden and detached. Otherwise the parent's WindowShow is
        /// applied. In both cases the geometry's z is then refreshed.
        /// </summary>
        protected void nullParent()
        {
            if (dd.Parent == null)
            {
                updateWindowActiveRec(false);
                removeFromParentAnchor();
            }
            else
            {
                updateWindowActiveRec(dd.Parent.WindowShow);
            }
            updateGameObjectDepth();
        }

        /// <summary>
        /// Depth is the negated window order. For example, WindowOrder 5 gives Depth -5, which
        /// feeds GeoLocalZ and, outside play mode, the render queue.
        /// </summary>
        protected virtual void onDepthChange(cuiWindow sender)
        {
            this.Depth = -1 * sender.WindowOrder;
        }

        /// <summary>
        /// Runs only outside play mode. The queue is 3000 plus WindowOrder; for example, order 4
        /// gives 3004.
        /// </summary>
        protected virtual void refreshRenderQueue()
        {
            if (this.Target != null && !Application.isPlaying)
            {
                this.setRenderQueue((3000 + this.Target.getWindow().WindowOrder));
            }
        }

        /// <summary>
        /// The WindowManager setter moves the resolution subscription to the new manager. A pose
        /// update is then queued and the show state is re-evaluated.
        /// </summary>
        protected virtual void onWindowManagerChange(cuiManagedObject sender)
        {
            if (dd != null)
            {
                WindowManager = dd.WindowManager;
                RunUpdatePose();
                onShowChange(dd.getWindow(), dd.WindowShow);
            }
            else
            {
                UpdateShow = true;
            }
        }

        /// <summary>
        /// Visibility is updated first, then every sub-anchor. This anchor's own pose is applied
        /// last.
        /// </summary>
        public virtual void update()
        {
            if (UpdateShow)
            {
                updateWindowActiveRec(dd.WindowShow);
            }
            for (var here = subAnchor.First; here != null; here = here.Next)
            {
                here.Value.update();
            }
            if (runUpdatePose)
            {
                // The flag is cleared before the work, so a request raised during the update stays
                // pending for the next one.
                runUpdatePose = false;
                updatePosition3D();
                updateSize();
            }
        }

        protected void RunUpdatePose()
        {
            runUpdatePose = true;
            sendUpdateRequest();
        }

        protected void sendUpdateRequest()
        {
            if (dd != null && dd.WindowManager != null)
            {
                dd.WindowManager.UpdateRequest();
            }
        }

        /// <summary>
        /// The window's screen position is mapped into windowObject's local plane, with z from
        /// GeoLocalZ. Rotation is set in world euler angles about z from the window's Rot. Nothing
        /// moves without a manager.
        /// </summary>
        protected virtual void updatePosition3D()
        {
            if (dd.WindowManager != null)
            {
                //position vs the quad
                cUnits.Vector2f pos = PointTo3D(new cUnits.Vector2f(dd.getScreenPos())); 

                if(Target.Name == "UpLeft")
                {
                    Debug.Log("UpLeft updatePosition3D screen pos:" + dd.getScreenPos());
                }

                if (windowGeometry != null)
                {
                    windowGeometry.transform.localPosition = new Vector3(pos.x, pos.y, GeoLocalZ);
                    windowGeometry.transform.eulerAngles = new Vector3(0.0f, 0.0f, dd.getWindow().Rot);
                }
            }
            else if (Target.Name == "UpLeft")
            {
                Debug.Log("UpLeft updatePosition3D does not have a window manager");
            }
        }

        /// <summary>
        /// Width scale is width over screen width times the aspect ratio; height scale is height
        /// over the viewport region height. For example, size 200x100, screen 1000 wide, resolution
        /// 1920x1080 and region height 500 give x = 0.2 * 1.778 ≈ 0.356 and y = 0.2.
        /// </summary>
        protected virtual void updateSize()
        {
            if (windowGeometry != null && dd.WindowManager != null)
            {
                cuiViewport vp = dd.WindowManager.getViewport();
                float xSize = (float)dd.Size.x / (float)vp.ScreenSize.x
                    * ((float)vp.Resolution.x / (float)vp.Resolution.y);
                float ySize = (float)dd.Size.y / (float)vp.ViewportRegion.Size.y;
                windowGeometry.transform.localScale = new Vector3(
                    xSize,
                    ySize,
                    1);
            }
        }

        /// <summary>
        /// Corners 0 to 3 are the screen position, plus width, plus width and height, and plus
        /// height, with screen y growing downward. Any other value yields corner 0. For example,
        /// position (100,50) and size (20,10) give (120,60) for corner 2 before PointTo3D.
        /// </summary>
        public Vector3 getCorner(int corner)
        {
            cUnits.Vector2f cornerPos = new cUnits.Vector2f(dd.getScreenPos());

            switch (corner)
            {
                case 1:
                case 2:
                    cornerPos.x += dd.Size.x;
                    break;
            }
            switch (corner)
            {
                case 2:
                case 3:
                    cornerPos.y += dd.Size.y;
                    break;
            }

            cornerPos = PointTo3D(cornerPos);

            return new Vector3(cornerPos.x, cornerPos.y, GeoLocalZ);
        }

        protected virtual void onSizeChange(cuiWindow sender)
        {
            RunUpdatePose();
        }

        /// <summary>
        /// Keeps the same naming pair as the constructor: the window name and the name plus ".GEO".
        /// </summary>
        protected virtual void onNameChange(cuiManagedObject sender)
        {
            if (windowObject != null && windowGeometry != null && sender != null)
            {
                windowObject.name = sender.Name;
                windowGeometry.name = sender.Name + ".GEO";
            }
        }

        protected virtual void onShowChange(cuiWindow sender, bool show)
        {
            UpdateShow = true;
        }


        /// <summary>
        /// Returns (0,0) without a manager. For example, with screen and resolution 800x600, point
        /// (400,150) maps to x = (0.5 - 0.5) * 1.333 = 0 and y = (600 - 150) / 600 - 0.5 = 0.25.
        /// </summary>
        public cUnits.Vector2f PointTo3D(
            cUnits.Vector2f screenPoint)
        {
            var result = new cUnits.Vector2f();
            if (this.dd != null
                && this.dd.WindowManager != null)
            {
                                    cuiViewport vpm = dd.WindowManager.getViewport();

                                    cUnits.Vector2f windowPos = new cUnits.Vector2f(screenPoint);
                                    cUnits.Vector2f resolution = new cUnits.Vector2f(vpm.Resolution);
                                    cUnits.Vector2f screenSize = new cUnits.Vector2f(vpm.ScreenSize);
                                    result.x
                                        = (
                                            (windowPos.x / screenSize.x)
                                            - 0.5f)
                                        * ((resolution.x / resolution.y));
                                    result.y
                                        = (screenSize.y - windowPos.y) / screenSize.y
                                            - 0.5f;
            }

            return result;
        }

        /// <summary>
        /// Inverse of PointTo3D; worldPoint.z is ignored and (0,0) is returned without a manager.
        /// With height 600, y 0.25 gives -((0.75 * 600) - 600) = 150.
        /// </summary>
        public cUnits.Vector2f World3DToScreenPoint(Vector3 worldPoint)
        {
            var result = new cUnits.Vector2f();

            if (this.dd != null
                && this.dd.WindowManager != null)
            {
            cuiViewport vpm = dd.WindowManager.getViewport();
            Vector2 resolution = new Vector2(vpm.Resolution.x, vpm.Resolution.y);
            Vector2 screenSize = new Vector2(vpm.ScreenSize.x, vpm.ScreenSize.y);
            result.x
                = ((screenSize.x)
                    * (((worldPoint.x) / ((resolution.x) / (resolution.y))) + 0.5f));
            result.y
                = ((((worldPoint.y) + 0.5f) * screenSize.y) - screenSize.y)
                    * -1;
            }
            return result;
        }

        public GameObject WindowObject { get { return windowObject; } }

        /// <summary>
        /// The getter reads dd's manager live. The setter only moves the OnResolutionChange handler
        /// from the previously cached manager's viewport to the new one, so it must be called
        /// whenever dd's manager changes.
        /// </summary>
        protected cuiWindowManager WindowManager
        {
            get { return this.dd.WindowManager; }
            set
            {
                if (cache_windowManager != null && cache_windowManager.getViewport() != null)
                {
                    cache_windowManager.getViewport().OnResolutionChange -= onResolutionChange;
                }
                cache_windowManager = value;
                if (cache_windowManager != null && cache_windowManager.getViewport() != null)
                {
                    cache_windowManager.getViewport().OnResolutionChange += onResolutionChange;
                }
            }
        }

        /// <summary>
        /// Setting the camera reapplies the layer at once.
        /// </summary>
        public cuiWindowManagerCamera WindowManagerCamera
        {
            get { return _WMCamera; }
            set
            {
                this._WMCamera = value;
                applyWindowManagerCameraLayer();
            }
        }

        /// <summary>
        /// The camera's layer takes precedence over the manager's CASTLE_LAYER; with neither, the
        /// layers are left unchanged.
        /// </summary>
        protected void applyWindowManagerCameraLayer()
        {
            if (WindowManagerCamera != null)
            {
                this.setLocalToCastleLayer(WindowManagerCamera.CastleLayer.Layer);
            }
            else if (WindowManager != null)
            {
                this.setLocalToCastleLayer(WindowManager.CASTLE_LAYER);
            }
        }

        /// <summary>
        /// windowObject itself gets the layer, and so do the geometry and all of its descendants.
        /// Sub-anchor objects under windowObject keep their own layers.
        /// </summary>
        protected virtual void setLocalToCastleLayer(int layer)
        {
            if (this.windowObject != null)
            {
                this.windowObject.layer = layer;
                this.setToCastleLayer(windowGeometry, layer);
            }
        }

        /// <summary>
        /// A layer outside 0..31 is logged but still assigned. The call then recurses through every
        /// child.
        /// </summary>
        protected void setToCastleLayer(GameObject go, int layer)
        {
            if (go != null)
            {
                if (layer > 31
                    || layer < 0)
                {
                    Debug.Log("cannot set castle layer to: " + layer);
                }
                go.layer = layer;
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    setToCastleLayer(go.transform.GetChild(i).gameObject, layer);
                }
            }
        }

        //////////////// Target

        public cuiAnchoredWindow Target
        {
            get { return dd; }
            // All eight handlers are removed from the old window before the new window is hooked,
            // so swapping targets never leaves double subscriptions. The setter ends by requesting
            // a pose update.
            set
            {
                if (dd != null)
                {
                    dd.OnRotEvent -= onRotChange;
                    dd.OnScreenPosEvent -= onPosChange;
                    dd.OnSizeEvent -= onSizeChange;
                    dd.OnParentEvent -= onParentChange;
                    dd.OnWindowOrderChange -= onDepthChange;
                    dd.OnWindowManagerChange -= onWindowManagerChange;
                    dd.OnNameEvent -= onNameChange;
                    dd.OnShowEvent -= onShowChange;
                }

                this.dd = value;

                if (dd != null)
                {
                    dd.OnRotEvent += onRotChange;
                    dd.OnScreenPosEvent += onPosChange;
                    dd.OnSizeEvent += onSizeChange;
                    dd.OnParentEvent += onParentChange;
                    dd.OnWindowOrderChange += onDepthChange;
                    dd.OnWindowManagerChange += onWindowManagerChange;
                    dd.OnNameEvent += onNameChange;
                    dd.OnShowEvent += onShowChange;
                    if (dd.Parent != null)
                    {
                        // Attaching here requires the parent window's Anchor to already exist.
                        this.Parent = dd.Parent.Anchor;
                    }
                    WindowManager = dd.WindowManager;
                }
                else
                {
                    this.WindowManager = null;
                }
                RunUpdatePose();
            }
        }

        /// <summary>
        /// A new depth refreshes the render queue (outside play mode only) and then the geometry's
        /// z.
        /// </summary>
        public virtual float Depth
        {
            get { return depth; }
            set
            {
                depth = value;

                this.refreshRenderQueue();

                updateGameObjectDepth();
            }
        }

        /// <summary>
        /// 			Set the render queue override.
        /// 			The assumed usage is providing object that is constrained to 
        /// 			a camera that outputs to the same queue group as the gui for this.
        /// 			Use cautiously
        /// </summary>
        public void setRenderQueueOverride(bool set, int renderQueue)
        {
            useRenderQueueOverride = set;
            renderQueueOverride = renderQueue;
            applyRenderQueue();
        }

        /// <summary>
        /// Last requested queue, tracked even while an override is active.
        /// </summary>
        public int queueDepth { get; private set; }

        /// <summary>
        /// Skips the work when nothing changed. For example, requesting 3004 while queueDepth is
        /// 3004 and no override is active does nothing.
        /// </summary>
        protected void setRenderQueue(int renderQueue)
        {
            if (renderQueue != this.queueDepth
                || (useRenderQueueOverride && renderQueueOverride != queueDepth))
            {
                queueDepth = renderQueue;
                applyRenderQueue();
            }
        }

        protected void applyRenderQueue()
        {
            if (useRenderQueueOverride)
            {
                setRenderQueue(windowGeometry, renderQueueOverride);
            }
            else
            {
                setRenderQueue(windowGeometry, queueDepth);
            }
        }

        /// <summary>
        /// Recurses into every child even when applyTo has no renderer.
        /// </summary>
        protected static void setRenderQueue(GameObject applyTo, int depth)
        {
            if (applyTo == null)
                return;

            Unity.Renderer renderer = applyTo.GetComponent<Unity.Renderer>();
            if (renderer != null)
            {
                // In play mode, each material with a _MainTex texture is swapped for a pooled
                // shared material keyed by texture, material and depth. Other materials stay as
                // they are, and the array is reassigned only if something changed.
                if (Application.isPlaying)
                {
                    Material[] sharedMaterials = renderer.sharedMaterials;
                    Material[] sm = new Material[sharedMaterials.Length];
                    bool anythingChanged = false;
                    for (int i = 0; i < sharedMaterials.Length; ++i)
                    {
                        if (sharedMaterials[i] != null
                            && sharedMaterials[i].HasProperty("_MainTex")
                            && sharedMaterials[i].mainTexture != null)
                        {
                            anythingChanged = true;
                            sm[i] = caMaterialPool.getSharedMaterial(
                                sharedMaterials[i].mainTexture,
                                sharedMaterials[i],
                                depth);
                        }
                        else
                        {
                            sm[i] = sharedMaterials[i];
                        }
                    }
                    if (anythingChanged)
                    {
                        renderer.sharedMaterials = sm;
                    }
                }
                else
                {
                    // The non-playing materials can be changed without affecting the file and the GC needs to clean it up
                    Material[] materials = new Material[renderer.sharedMaterials.Length];
                    for (int i = 0; i < renderer.sharedMaterials.Length; ++i)
                    {
                        if (renderer.sharedMaterials[i] != null)
                        {
                            materials[i] = new Material(renderer.sharedMaterials[i]);
                            materials[i].renderQueue = depth;
                        }
                    }
                    renderer.materials = materials;
                }
            }
            for (int i = 0; i < applyTo.transform.childCount; ++i)
            {
                setRenderQueue(applyTo.transform.GetChild(i).gameObject, depth);
            }
        }

        /// <summary>
        /// Only z is rewritten; x and y keep what updatePosition3D set.
        /// </summary>
        protected virtual void updateGameObjectDepth()
        {
            if (windowGeometry == null)
            {
                return;
            }

            {
                Vector3 localpos = windowGeometry.transform.localPosition;
                localpos.z = GeoLocalZ;
                windowGeometry.transform.localPosition = localpos;
            }
        }

        /// <summary>
        /// The result is Depth times the manager's depth increment, minus windowObject's world z;
        /// the global Unity manager's increment is used when this window has none. For example,
        /// Depth -3, increment 0.1 and world z 2 give -2.3. With no manager at all, the world z
        /// itself is returned.
        /// </summary>
        protected float GeoLocalZ
        {
            get
            {
                float parentZ = 0;
                if (windowObject != null
                    && windowObject.transform != null)
                {
                    parentZ = this.windowObject.transform.position.z;
                }
                if (WindowManager != null)
                {
                    return Depth * WindowManager.CastleDepthIncrement - parentZ;
                }
                else if (cuiWindowManager_Unity.get() != null)
                {
                    return Depth * cuiWindowManager_Unity.get().CastleDepthIncrement - parentZ;
                }
                return parentZ;
            }
        }

        /// <summary>
        /// A non-null value calls addSubAnchor, which first detaches from the old parent and clears
        /// the field; the field is then assigned. Null simply detaches.
        /// </summary>
        public cuiWindowAnchor Parent
        {
            get { return parent; }
            set
            {
                if (value != null)
                {
                    value.addSubAnchor(this);
                }
                else
                {
                    removeFromParentAnchor();
                }
                parent = value;
            }
        }

        protected bool UpdateShow
        {
            get { return updateShow; }
            // update() is queued on OnUpdateOnce only on a false-to-true transition with a
            // manager, so repeated sets while pending queue nothing extra.
            set
            {
                if (value && !updateShow && Target != null && Target.WindowManager != null)
                {
                    Target.WindowManager.OnUpdateOnce += update;
                }
                updateShow = value;
            }
        }

        /// <summary>
        /// Stores the layer, applies it to the object and its geometry, and refreshes z.
        /// </summary>
        public int Layer { get { return castleCameraLayer; }
            set
            {
                castleCameraLayer = value;
                setLocalToCastleLayer(castleCameraLayer);
                updateGameObjectDepth();
            }
        }
    }
}
