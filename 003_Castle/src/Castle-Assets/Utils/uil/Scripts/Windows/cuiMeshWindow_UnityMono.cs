/*
 * Links a scene mesh to a cuiWindow so the window can follow and hit-test a 3D object. Show and
 * hide events from the window switch the mesh renderers on or off. Every frame, the centre of the
 * mesh bounds is projected through the assigned camera into the window's screen position. Hit
 * tests go the other way, turning a Castle-space point into Unity input and raycasting against the
 * collider. The window is created on first access to Window, and setting Camera runs Start first
 * so the mesh and collider are found before posing.
 */
using Castle.Generics;
using Castle.Units;
using UnityEngine;

namespace Castle
{
  public class cuiMeshWindow_UnityMono : MonoBehaviour
  {
    public MeshRenderer WindowMesh;
    public MeshRenderer[] WindowMesh_Secondary;
    public Collider Collider;
    public bool GroupAllChildren;
    private bool started;
    protected Camera camera;
    protected cuiWindow window;

    public cuiMeshWindow_UnityMono()
    {
    }

    public void Start()
    {
      // Both Unity and the Camera setter call Start, so this flag keeps start() to a single run.
      if (this.started)
        return;
      this.started = true;
      this.start();
    }

    protected virtual void start()
    {
      if ((Object) this.WindowMesh == (Object) null)
        this.WindowMesh = (MeshRenderer) ((Component) this).gameObject.GetComponent<MeshRenderer>();
      // The collider is only looked up when none was assigned and a mesh exists. It is taken from
      // the mesh's object, which may differ from this one.
      if (!((Object) this.Collider == (Object) null) || !((Object) this.WindowMesh != (Object) null))
        return;
      this.Collider = ((Component) this.WindowMesh).GetComponent<Collider>();
    }

    protected virtual void initWindow()
    {
      if (this.window != null)
        return;
      // The new window is assigned through the Window setter, which subscribes HandleOnShowEvent
      // and poses it.
      this.Window = cuiMeshWindow.makeMeshWindow((cuiWindow) null, this.name, this);
    }

    protected virtual void HandleOnShowEvent(Castle.cuiWindow sender, bool show)
    {
      this.toggleRenderer(this.WindowMesh, show);
      this.toggleRenderer(this.WindowMesh_Secondary, show);
      // The pose is only refreshed when showing, since a hidden mesh needs no screen position.
      if (!show)
        return;
      this.updateWindowPose();
    }

    protected void toggleRenderer(MeshRenderer renderer, bool enabled)
    {
      if ((Object) renderer != (Object) null)
        ((Renderer) renderer).enabled = enabled;
      // With GroupAllChildren set, every MeshRenderer under the renderer's object, including
      // itself, gets the same enabled state.
      if (!this.GroupAllChildren || !((Object) renderer != (Object) null) || !((Object) ((Component) renderer).gameObject != (Object) null))
        return;
      MeshRenderer[] componentsInChildren = ((Component) renderer).gameObject.GetComponentsInChildren<MeshRenderer>();
      for (int index = 0; index < componentsInChildren.Length; ++index)
        ((Renderer) componentsInChildren[index]).enabled = enabled;
    }

    protected void toggleRenderer(MeshRenderer[] list, bool enabled)
    {
      // The array itself must not be null, but null entries are skipped by the single-renderer
      // overload.
      for (int index = 0; index < list.Length; ++index)
        this.toggleRenderer(list[index], enabled);
    }

    public void Update()
    {
      this.updateWindowPose();
    }

    public void updateWindowPose()
    {
      // If any link in this chain is missing, ScreenPos keeps its previous value. Reading Window
      // here may create the window.
      if ((Object) this.WindowMesh != (Object) null && (Object) this.Camera != (Object) null && this.Window != null && this.Window.WindowManager != null && this.Window.WindowManager.Viewport != null)
      {
        Vector3 screenPoint = this.Camera.WorldToScreenPoint(((Renderer) this.WindowMesh).bounds.center);
        // The depth component of the projected point is discarded; only x and y are converted.
        this.Window.ScreenPos = this.Window.WindowManager.Viewport.transformUnityInputToCastleSpace(new Vector2i(screenPoint.x, screenPoint.y));
      }
    }

    public void updateWindowShow()
    {
      this.HandleOnShowEvent(this.Window, this.Window.WindowShow);
    }

    public virtual bool containsScreenPos(Vector2i point)
    {
      if (this.Window != null && this.Window.WindowManager != null && (this.Window.WindowManager.Viewport != null && (Object) this.Collider != (Object) null) && (Object) this.Camera != (Object) null)
      {
        Vector2i pt = this.Window.WindowManager.Viewport.transformCastleSpaceToUnityInput(point);
        Vector3 vector3_1 = new Vector3((float) pt.x, (float) pt.y, 0.0f);
        // This normalises against the viewport size to match Camera.rect units. For example,
        // (400,300) on an 800x600 viewport gives (0.5,0.5).
        Vector3 vector3_2 = new Vector3(vector3_1.x / this.Window.WindowManager.Viewport.ScreenSize.x, vector3_1.y / this.Window.WindowManager.Viewport.ScreenSize.y, 0.0f);
        if (this.Camera.rect.Contains(vector3_2))
        {
          // A ray is cast only inside the camera's rect, and it reaches at most 1000 units.
          Ray ray = this.Camera.ScreenPointToRay(vector3_1);
          RaycastHit hitInfo;
          if (this.Collider.Raycast(ray, out hitInfo, 1000f))
            return true;
        }
      }
      return false;
    }

    public Camera Camera
    {
      get
      {
        return this.camera;
      }
      set
      {
        // Running Start here resolves WindowMesh and Collider even when the camera is set before
        // Unity's own Start.
        this.Start();
        this.camera = value;
        this.updateWindowPose();
      }
    }

    public cuiWindow Window
    {
      get
      {
        if (this.window == null)
          this.initWindow();
        return this.window;
      }
      protected set
      {
        // The old window is unsubscribed so its later show events no longer toggle this mesh.
        if (this.window != null)
          this.window.onWindowShowEvent -= new SenderDelegateResult<cuiWindow, bool>(this.HandleOnShowEvent);
        this.window = value;
        if (this.window == null)
          return;
        this.window.Pos = new Vector2i(0, 0);
        this.window.RelativePos = new Vector2f(1f, 1f);
        // Removing before adding leaves exactly one subscription when the same window is assigned
        // again.
        this.window.onWindowShowEvent -= new SenderDelegateResult<cuiWindow, bool>(this.HandleOnShowEvent);
        this.window.onWindowShowEvent += new SenderDelegateResult<cuiWindow, bool>(this.HandleOnShowEvent);
        this.updateWindowPose();
      }
    }

    public cuiMeshWindow_UnityMono findParentMeshWindow_UnityMono(GameObject finalPossibleParent = null)
    {
      GameObject gameObject = (GameObject) null;
      // The search begins at the parent, so a component on this object itself is never returned.
      if ((Object) ((Component) this).gameObject.transform.parent != (Object) null)
        gameObject = ((Component) ((Component) this).gameObject.transform.parent).gameObject;
      while ((Object) gameObject != (Object) null)
      {
        cuiMeshWindow_UnityMono component = (cuiMeshWindow_UnityMono) gameObject.GetComponent<cuiMeshWindow_UnityMono>();
        if ((Object) component != (Object) null)
          return component;
        // The walk moves upward until it has checked finalPossibleParent or reached the root. It
        // returns null if no ancestor carries the component.
        if ((Object) finalPossibleParent == (Object) null || (Object) finalPossibleParent != (Object) null && (Object) gameObject != (Object) finalPossibleParent)
        {
          if ((Object) gameObject.transform.parent != (Object) null)
          {
            gameObject = ((Component) gameObject.transform.parent).gameObject;
            continue;
          }
        }
        gameObject = (GameObject) null;
      }
      return (cuiMeshWindow_UnityMono) null;
    }
  }
}
