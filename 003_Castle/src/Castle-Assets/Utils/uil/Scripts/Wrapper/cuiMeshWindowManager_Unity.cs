/*
 * Collects the mesh window components under a GameObject and attaches them to a parent cuiWindow
 * with a shared camera. discover rebuilds the collection, and captureMeshWindow keeps it free of
 * nulls and duplicates. addToParent and removeFromParent attach or detach every captured window,
 * and setting ParentWindow detaches from the old parent before attaching to the new one. Dispose
 * detaches and forgets the windows without destroying them.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
  public class MeshWindowManager : IDisposable
  {
    private cuiWindow parentWindow;
    private Camera camera;
    private GameObject gameObject;
    private List<cuiMeshWindow_UnityMono> meshWindows = new List<cuiMeshWindow_UnityMono>();

    /// <summary>
    /// This constructor leaves parentWindow null, so discover collects windows but attaches nothing
    /// until ParentWindow is set.
    /// </summary>
    public MeshWindowManager(GameObject gameObject, Camera camera)
    {
      this.gameObject = gameObject;
      this.camera = camera;
      this.discover();
    }

    public MeshWindowManager(cuiWindow parentWindow, Camera camera, GameObject gameObject)
    {
      this.parentWindow = parentWindow;
      this.camera = camera;
      this.gameObject = gameObject;
      this.discover();
    }

    public cuiWindow ParentWindow
    {
      get
      {
        return this.parentWindow;
      }
      set
      {
        this.removeFromParent();
        this.parentWindow = value;
        this.addToParent();
      }
    }

    public void discover()
    {
      // Detaching and clearing first lets discover run again without windows staying attached to
      // the old parent.
      this.Dispose();
      if ((UnityEngine.Object) this.gameObject != (UnityEngine.Object) null)
      {
        // When parent components exist, their listed windows are captured along with every active
        // mesh window under each parent component's object. Otherwise every active mesh window
        // under gameObject is captured.
        cuiMeshWindowParent_UnityMono[] components = this.gameObject.GetComponents<cuiMeshWindowParent_UnityMono>();
        if (components != null && components.Length > 0)
        {
          for (int index = 0; index < components.Length; ++index)
          {
            if (components[index].MeshWindows != null)
            {
              for (int meshWindowsIndex = 0; meshWindowsIndex < components[index].MeshWindows.Length; ++meshWindowsIndex)
              {
                try
                {
                  this.captureMeshWindow(components[index].MeshWindows[meshWindowsIndex]);
                  // The children search runs once per listed entry, and captureMeshWindow's
                  // duplicate check keeps each window only once.
                  this.captureMeshWindows(System.Linq.Enumerable.ToArray<cuiMeshWindow_UnityMono>((IEnumerable<cuiMeshWindow_UnityMono>) components[index].GetComponentsInChildren<cuiMeshWindow_UnityMono>()));
                }
                catch (Exception ex)
                {
                }
              }
            }
          }
        }
        else
        {
          try
          {
            this.captureMeshWindows(this.gameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>());
          }
          catch (Exception ex)
          {
          }
        }
      }
      this.addToParent();
    }

    protected void captureMeshWindow(cuiMeshWindow_UnityMono window)
    {
      if ((UnityEngine.Object) window != (UnityEngine.Object) null && !this.meshWindows.Contains(window))
        this.meshWindows.Add(window);
    }

    protected void captureMeshWindows(cuiMeshWindow_UnityMono[] windows)
    {
      if (windows == null)
        return;
      for (int index = 0; index < windows.Length; ++index)
        this.captureMeshWindow(windows[index]);
    }

    protected void removeFromParent()
    {
      if (this.meshWindows == null)
        return;
      for (int index = 0; index < this.meshWindows.Count; ++index)
      {
        this.meshWindows[index].Window.Parent = (cuiWindow) null;
        this.meshWindows[index].Camera = (Camera) null;
      }
    }

    protected void addToParent()
    {
      if (this.parentWindow == null || this.meshWindows == null)
        return;
      for (int index = 0; index < this.meshWindows.Count; ++index)
      {
        this.meshWindows[index].Start();
        this.meshWindows[index].Camera = this.camera;
        // A window nested under another mesh window within gameObject is parented to that window,
        // so the mesh hierarchy is kept; only top-level ones go straight under parentWindow.
        cuiMeshWindow_UnityMono windowUnityMono = this.meshWindows[index].findParentMeshWindow_UnityMono(this.gameObject);
        if ((UnityEngine.Object) windowUnityMono == (UnityEngine.Object) null)
          this.meshWindows[index].Window.Parent = this.parentWindow;
        else
          this.meshWindows[index].Window.Parent = windowUnityMono.Window;
        // Pose and visibility are refreshed after reparenting so the window reflects its new
        // parent.
        this.meshWindows[index].updateWindowPose();
        this.meshWindows[index].updateWindowShow();
      }
    }

    public void Dispose()
    {
      this.removeFromParent();
      this.meshWindows.Clear();
    }
  }
}
