/*
 * Plain mesh-backed window made through makeMeshWindow. It starts at size 1x1 and answers hit
 * tests through its cuiMeshWindow_UnityMono while that component is alive. Once the component is
 * destroyed or absent, hit tests go to the base window, and getWindowData returns null.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
  public class cuiMeshWindow : cuiWindow
  {
    private cuiMeshWindow_UnityMono meshMono;

    protected cuiMeshWindow(cuiWindow parent, string name, cuiMeshWindow_UnityMono mono)
      : base(parent, name)
    {
      this.meshMono = mono;
      this.Size = new Vector2i(1, 1);
    }

    public static cuiMeshWindow makeMeshWindow(cuiWindow parent, string name, cuiMeshWindow_UnityMono mono)
    {
      return new cuiMeshWindow(parent, name, mono);
    }

    public cuiMeshWindow_UnityMono MeshMono
    {
      get
      {
        return this.meshMono;
      }
    }

    public override bool containsScreenPos(Vector2i point)
    {
      // Unity's null check on the cast treats a destroyed component as null.
      if ((UnityEngine.Object) this.MeshMono != (UnityEngine.Object) null)
        return ((cuiMeshWindow_UnityMono) this.MeshMono).containsScreenPos(point);
      return base.containsScreenPos(point);
    }

    public override cuiWindowDataType getWindowData()
    {
      return (cuiWindowDataType) null;
    }
  }
}
