/*
 * Button whose hit testing and per-state visuals are handed to a scene component.
 * cuiMeshButton_UnityMono creates it through makeMeshButton and passes itself as mono. The button
 * keeps that component to answer screen hit tests and to hold one MeshRenderer per button state.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
  public class cuiMeshButton : cuiButton
  {
    private cuiMeshButton_UnityMono meshMono;

    protected cuiMeshButton(cuiWindow parent, string dtTextValue, string name, cuiMeshButton_UnityMono mono)
      : base(parent, dtTextValue, name)
    {
      this.meshMono = mono;
    }

    public static cuiMeshButton makeMeshButton(cuiWindow parent, string dtTextValue, string name, cuiMeshButton_UnityMono mono)
    {
      return new cuiMeshButton(parent, dtTextValue, name, mono);
    }

    public cuiMeshButton_UnityMono MeshMono
    {
      get
      {
        return this.meshMono;
      }
    }

    public override bool containsScreenPos(Vector2i point)
    {
      // The cast to UnityEngine.Object makes this use Unity's null check, so a destroyed component
      // counts as null and the base hit test is used instead.
      if ((UnityEngine.Object) this.MeshMono != (UnityEngine.Object) null)
        return ((cuiMeshWindow_UnityMono) this.MeshMono).containsScreenPos(point);
      return base.containsScreenPos(point);
    }

    public override cuiWindowDataType getWindowData()
    {
      return (cuiWindowDataType) null;
    }

    public void SetMeshGraphic(cuiButton.ButtonState state, MeshRenderer renderer)
    {
      // Normal has no field of its own here: its renderer is the mesh window's WindowMesh. The
      // forced update afterwards shows or hides the new renderer at once, without waiting for a
      // state change.
      switch (state)
      {
        case cuiButton.ButtonState.Normal:
          ((cuiMeshWindow_UnityMono) this.meshMono).WindowMesh = renderer;
          break;
        case cuiButton.ButtonState.Hover:
          this.meshMono.HoverMesh = renderer;
          break;
        case cuiButton.ButtonState.Depressed:
          this.meshMono.DepressedMesh = renderer;
          break;
        case cuiButton.ButtonState.Focused:
          this.meshMono.FocusedMesh = renderer;
          break;
        case cuiButton.ButtonState.Disabled:
          this.meshMono.DisabledMesh = renderer;
          break;
      }
      this.meshMono.ForceStateRendererUpdate();
    }
  }
}
