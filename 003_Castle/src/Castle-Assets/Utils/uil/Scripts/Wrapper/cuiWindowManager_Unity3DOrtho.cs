/*
 * Window manager that roots Castle windows under pooled GameObjects and renders them with a stack
 * of layered cameras. _Start builds guiHome and guiTop, claims the scene's audio listener, creates
 * the first camera and hooks viewport events that move every camera. GuiHome and GUICamera call
 * Start themselves if it has not run yet. An anchored top window hangs under guiTop and is laid
 * out again after each UpdateRequest. calculateWindowOrder splits the ordered window list into
 * camera groups around each cuiCameraWindow.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

public class cuiWindowManager_Unity3DOrtho : cuiWindowManager_Unity
{
  /// <summary>
  /// Base depth for cameras assigned in calculateWindowOrder; each camera group takes two depth
  /// steps.
  /// </summary>
  private const int DefaultCameraDepth = 100;
  /// <summary>
  /// Static, so one listener reference is shared by every instance of this manager.
  /// </summary>
  protected static AudioListener audioListener = (AudioListener) null;
  protected Castle.cuiWindowLayer castle_layer = Castle.cuiLayerManager.DefaultLayer;
  public float CASTLE_DEPTH_INCREMENT = 0.005f;
  public int InitCastleGameObjectPool = 100;
  public List<Castle.cuiWindowManagerCamera> CastleCameras = new List<Castle.cuiWindowManagerCamera>();
  private GameObject guiHome;
  private GameObject guiTop;
  private Vector3 upperLeft = new Vector3(0.0f, 0.0f, 0.0f);
  /// <summary>
  /// Starts true so the first Update after a top anchor is set lays it out.
  /// </summary>
  private bool updateRequest_Ortho3D = true;
  protected Castle.cuiAnchoredWindow topAnchor;
  public bool inLayoutEditorMode;

  public cuiWindowManager_Unity3DOrtho()
  {
  }

  public static void make()
  {
    new GameObject("Castle.Instance").AddComponent<cuiWindowManager_Unity3DOrtho>();
  }

  protected int CullingMask
  {
    get
    {
      return this.castle_layer.LayerCullingMask;
    }
  }

  public Castle.cuiWindowLayer CastleLayer
  {
    get
    {
      return this.castle_layer;
    }
  }

  public override int CASTLE_LAYER
  {
    get
    {
      return this.castle_layer.Layer;
    }
  }

  public override float CastleDepthIncrement
  {
    get
    {
      return this.CASTLE_DEPTH_INCREMENT;
    }
  }

  public override GameObject GuiHome
  {
    get
    {
      // Reading GuiHome before Start has run builds the GUI hierarchy first.
      if ((UnityEngine.Object) this.guiHome == (UnityEngine.Object) null)
        this.Start();
      return this.guiHome;
    }
  }

  public override Camera GUICamera
  {
    get
    {
      // Any exception, such as no camera existing after Start or a missing Camera component, makes
      // this return null.
      try
      {
        if (this.CastleCameras.Count == 0)
          this.Start();
        return this.CastleCameras[0].guiCamera.GetComponent<Camera>();
      }
      catch (Exception ex)
      {
        return (Camera) null;
      }
    }
  }

  public override Ray createRayCast(Vector2i screenPt)
  {
    return this.GUICamera.ScreenPointToRay(new Vector3((float) screenPt.x, (float) screenPt.y, 0.0f));
  }

  protected override void _Start()
  {
    cuiWindowManager_Unity.instances.Add((cuiWindowManager_Unity) this);
    // The manager's own layer is withdrawn here, while the first camera below is built on
    // DefaultLayer.
    this.castle_layer = Castle.cuiLayerManager.WithdrawCastleLayer();
    cauGameObjectPool.Reserve((int) this.InitCastleGameObjectPool);
    if (this.InputCollector == null)
      this.InputCollector = (Castle.cuiInputCollector) new Castle.cuiInputCollector_Unity();
    // The name carries the layer number; for example, layer 8 gives "Castle.Home.Layer8".
    this.guiHome = cauGameObjectPool.Withdraw("Castle.Home.Layer" + this.CASTLE_LAYER.ToString());
    this.guiHome.layer = this.CASTLE_LAYER;
    this.guiHome.transform.position = this.transform.position;
    this.guiHome.transform.parent = this.gameObject.transform;
    // Every active AudioListener in the scene is destroyed, and the static reference is cleared if
    // it was one of them. A single listener is then added on guiHome, except in layout editor
    // mode.
    AudioListener[] objectsOfType = UnityEngine.Object.FindObjectsOfType<AudioListener>();
    if (objectsOfType.Length > 0)
    {
      foreach (AudioListener audioListener in objectsOfType)
      {
        if ((UnityEngine.Object) audioListener == (UnityEngine.Object) cuiWindowManager_Unity3DOrtho.audioListener)
          cuiWindowManager_Unity3DOrtho.audioListener = (AudioListener) null;
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) audioListener);
      }
    }
    if ((UnityEngine.Object) cuiWindowManager_Unity3DOrtho.audioListener == (UnityEngine.Object) null && !this.inLayoutEditorMode)
      cuiWindowManager_Unity3DOrtho.audioListener = this.guiHome.AddComponent<AudioListener>();
    this.CastleCameras.Add(new Castle.cuiWindowManagerCamera(this.guiHome, this, Castle.cuiLayerManager.DefaultLayer));
    this.guiTop = cauGameObjectPool.Withdraw("Castle.GUITop");
    this.guiTop.transform.parent = this.guiHome.transform;
    this.guiTop.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
    this.guiTop.transform.localPosition = Vector3.zero;
    this.guiTop.layer = this.CASTLE_LAYER;
    if (this.Viewport == null)
    {
      this.Viewport = (Castle.cuiViewport) new Castle.cuiViewport_Unity();
      if (this.AutoResizeViewportToWindowSize)
      {
        this.Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
        this.Viewport.ViewportRegion = new Regioni(0, 0, (int) Screen.width, (int) Screen.height);
        this.Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
        // With auto-resize on a 1920x1080 screen, the resolution, region and size all match the
        // screen, and the castle-space centre is (960, 540).
        this.Viewport.CastleSpaceCenter = this.Viewport.ScreenSize / 2f;
      }
    }
    this.Viewport.UseUnityDPI = this.AutoDPI;
    this.Viewport.update();
    // Zoom and centre changes only move the cameras; resolution, screen size and region changes go
    // to onViewportEvent.
    this.Viewport.onViewportZoomFactorEvent += new Castle.ViewportEvent(this.updateCameraPosition);
    this.Viewport.onCastleSpaceCenterEvent += new Castle.ViewportEvent(this.updateCameraPosition);
    this.Viewport.OnResolutionChange += new Castle.Defines.OnPositionDelegate(this.onViewportEvent);
    this.Viewport.onScreenSizeChange += new Castle.Defines.OnPositionDelegate(this.onViewportEvent);
    this.Viewport.OnViewportRegionChange += new Castle.Defines.OnRegionDelegate(this.onViewportEvent);
    // Initial camera placement, since the events above fire only on later changes.
    this.updateCameraPosition(this.Viewport);
    Castle.Defines.UseCastleImpl = Castle.Defines.CastleImplementation.UNITY3D;
  }

  public override void Update()
  {
    base.Update();
    // The flag is cleared before the update, so each UpdateRequest triggers one anchor update
    // here.
    if (this.topAnchor == null || !this.updateRequest_Ortho3D)
      return;
    this.updateRequest_Ortho3D = false;
    this.topAnchor.Anchor.update();
  }

  public override void LateUpdate()
  {
    base.LateUpdate();
    try
    {
      // The flag is not cleared here: a request made after Update is handled in LateUpdate and
      // again in the next Update.
      if (this.topAnchor == null || !this.updateRequest_Ortho3D)
        return;
      this.topAnchor.Anchor.update();
    }
    catch (Exception ex)
    {
    }
  }

  public override void draw()
  {
    base.draw();
  }

  public override void OnDestroy()
  {
    Debug.Log((object) "cuiWindowManager_Unity3DOrtho.OnDestroy()");
    cuiWindowManager_Unity.instances.Remove((cuiWindowManager_Unity) this);
    this.destroyAllWindows();
    // Cameras are disposed front to back, then guiTop is released before its parent, guiHome.
    while (this.CastleCameras.Count > 0)
    {
      this.CastleCameras[0].Dispose();
      this.CastleCameras.RemoveAt(0);
    }
    cauGameObjectPool.DestroyThis(this.guiTop);
    cauGameObjectPool.DestroyThis(this.guiHome);
  }

  protected void updateCameraPosition(Castle.cuiViewport sender)
  {
    for (int index = 0; index < this.CastleCameras.Count; ++index)
      this.CastleCameras[index].updateCameraPosition(sender);
  }

  public override void UpdateRequest()
  {
    base.UpdateRequest();
    this.updateRequest_Ortho3D = true;
  }

  protected override void updateCameraDistanceToWindowStack()
  {
    this.updateCameraPosition(this.Viewport);
  }

  public override void setTopWindow(Castle.cuiWindow window)
  {
    // Overload resolution is static, so this runtime type check is what routes anchored windows to
    // the overload that wires the anchor.
    if ((object) window is Castle.cuiAnchoredWindow)
      this.setTopWindow((Castle.cuiAnchoredWindow) (object) window);
    else
      base.setTopWindow(window);
  }

  public virtual void setTopWindow(Castle.cuiAnchoredWindow window)
  {
    // The anchor is stored even when null, which stops Update and LateUpdate from touching the
    // previous anchor.
    this.topAnchor = window;
    if (window != null)
    {
      this.topAnchor.WindowManager = (Castle.cuiWindowManager) this;
      this.topAnchor.Anchor.setParentTransform(this.guiTop.transform);
      base.setTopWindow(window.getWindow());
    }
    else
      base.setTopWindow((Castle.cuiWindow) null);
  }

  protected override void calculateWindowOrder()
  {
    // There is nothing to order before _Start has created guiHome.
    if ((UnityEngine.Object) this.guiHome == (UnityEngine.Object) null)
      return;
    this.orderList.Clear();
    if (this.topWindow != null)
      this.topWindow.calculateWindowOrder(0, out this.totalDepth, this.orderList);
    int num = 0;
    LinkedList<Castle.cuiWindow> windowList = new LinkedList<Castle.cuiWindow>();
    // The current cameras are copied into a queue before the list is cleared so they can be reused
    // in their old order. New cameras, each on a newly withdrawn layer, are made only when the
    // queue runs out.
    Queue<Castle.cuiWindowManagerCamera> innerQueue = new Queue<Castle.cuiWindowManagerCamera>((IEnumerable<Castle.cuiWindowManagerCamera>) this.CastleCameras.GetRange(0, this.CastleCameras.Count));
    this.CastleCameras.Clear();
    for (LinkedListNode<Castle.cuiWindow> linkedListNode = this.orderList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
    {
      // In play mode only, a cuiCameraWindow closes the run of plain windows before it. That run
      // gets a manager camera at depth 100 + 2n, and the camera window's own Camera gets 100 + 2n
      // + 1, where n counts camera windows already seen. Example: [A, B, Cam1, C] puts A and B on
      // a camera at 100, Cam1 at 101 and C at 102, while [Cam1, A] gives Cam1 101 and A 102.
      // Outside play mode all windows form one run at depth 100.
      if (Application.isPlaying && (object) linkedListNode.Value is Castle.cuiCameraWindow)
      {
        Castle.cuiCameraWindow cuiCameraWindow = (object) linkedListNode.Value as Castle.cuiCameraWindow;
        if (windowList.Count > 0)
        {
          this.CastleCameras.Add(innerQueue.Count <= 0 ? new Castle.cuiWindowManagerCamera(this.guiHome, this, Castle.cuiLayerManager.WithdrawCastleLayer()) : innerQueue.Dequeue());
          this.CastleCameras[this.CastleCameras.Count - 1].Enable = true;
          this.CastleCameras[this.CastleCameras.Count - 1].Depth = DefaultCameraDepth + num * 2;
          this.CastleCameras[this.CastleCameras.Count - 1].setOrdererWindowList(windowList);
        }
        if ((UnityEngine.Object) cuiCameraWindow.Camera != (UnityEngine.Object) null)
          ((Camera) cuiCameraWindow.Camera).depth = (float) (DefaultCameraDepth + num * 2 + 1);
        ++num;
        windowList = new LinkedList<Castle.cuiWindow>();
      }
      else
        windowList.AddLast(linkedListNode.Value);
    }
    // The run after the last camera window gets its own camera.
    if (windowList.Count > 0)
    {
      this.CastleCameras.Add(innerQueue.Count <= 0 ? new Castle.cuiWindowManagerCamera(this.guiHome, this, Castle.cuiLayerManager.WithdrawCastleLayer()) : innerQueue.Dequeue());
      this.CastleCameras[this.CastleCameras.Count - 1].Enable = true;
      this.CastleCameras[this.CastleCameras.Count - 1].Depth = DefaultCameraDepth + num * 2;
      this.CastleCameras[this.CastleCameras.Count - 1].setOrdererWindowList(windowList);
    }
    // Cameras left in the queue were not needed this pass, so they are disabled and disposed.
    while (innerQueue.Count > 0)
    {
      Castle.cuiWindowManagerCamera windowManagerCamera = innerQueue.Dequeue();
      windowManagerCamera.Enable = false;
      windowManagerCamera.Dispose();
    }
  }
}
