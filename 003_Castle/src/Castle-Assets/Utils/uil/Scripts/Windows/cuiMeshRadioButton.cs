/*
 * Radio-button counterpart of cuiMeshButton. cuiMeshRadioButton_UnityMono creates it through
 * makeMeshRadioButton with itself as mono. Hit tests go to that component while it is alive and
 * fall back to the base radio button's test once it is destroyed or absent. getWindowData returns
 * null.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
  public class cuiMeshRadioButton : cuiRadioButton
  {
    private cuiMeshRadioButton_UnityMono meshMono;

    protected cuiMeshRadioButton(cuiWindow parent, string dtTextValue, string name, cuiMeshRadioButton_UnityMono mono)
      : base(parent, dtTextValue, name)
    {
      this.meshMono = mono;
    }

    public static cuiMeshRadioButton makeMeshRadioButton(cuiWindow parent, string dtTextValue, string name, cuiMeshRadioButton_UnityMono mono)
    {
      return new cuiMeshRadioButton(parent, dtTextValue, name, mono);
    }

    public cuiMeshWindow_UnityMono MeshMono
    {
      get
      {
        return (cuiMeshWindow_UnityMono) this.meshMono;
      }
    }

    public override bool containsScreenPos(Vector2i point)
    {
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
