/*
 * Scene component that owns a cuiButton and shows only the primary and secondary renderers that
 * match the button's current state. initWindow builds the button once, and the Button setter
 * subscribes to its OnStateChange. Each state change, show event or ForceStateRendererUpdate call
 * re-runs the same visibility pass over every renderer.
 */
using UnityEngine;

namespace Castle
{
  public class cuiMeshButton_UnityMono : cuiMeshWindow_UnityMono
  {
    public MeshRenderer DepressedMesh;
    public MeshRenderer HoverMesh;
    public MeshRenderer DisabledMesh;
    public MeshRenderer FocusedMesh;
    public MeshRenderer[] DepressedMesh_Secondary;
    public MeshRenderer[] HoverMesh_Secondary;
    public MeshRenderer[] DisabledMesh_Secondary;
    public MeshRenderer[] FocusedMesh_Secondary;
    public cuiButton.ButtonState InitialButtonState;
    private cuiButton button;
    /// <summary>
    /// Copied into the button's MessageText each time a non-null button is assigned through Button.
    /// </summary>
    public string MessageText = string.Empty;

    public cuiMeshButton_UnityMono()
    {
    }

    protected override void HandleOnShowEvent(cuiWindow sender, bool show)
    {
      this.HandleOnStateChange(this.button, this.button.State);
    }

    protected cuiButton Button
    {
      get
      {
        return this.button;
      }
      // It unsubscribes from the previous button first, so a replaced button can no longer toggle
      // these renderers. The new button also becomes this component's Window. A null button stops
      // after that; otherwise the text is copied, the handler is subscribed and visibility is
      // refreshed at once.
      set
      {
        if (this.button != null)
          this.button.OnStateChange -= new cuiButton.StateChangeDel(this.HandleOnStateChange);
        this.button = value;
        this.Window = (cuiWindow) this.button;
        if (this.button == null)
          return;
        this.button.MessageText.RawValue = this.MessageText;
        this.button.OnStateChange += new cuiButton.StateChangeDel(this.HandleOnStateChange);
        this.HandleOnStateChange(this.button, this.button.State);
      }
    }

    protected override void initWindow()
    {
      // An existing window means initialisation already ran, so repeated calls keep the first
      // button.
      if (this.window != null)
        return;
      // It is created with no parent; MeshWindowManager.addToParent assigns the parent later.
      this.Button = cuiMeshButton.makeMeshButton((cuiWindow) null, string.Empty, this.name, this);
      this.Button.State = this.InitialButtonState;
      // This explicit refresh keeps the renderers in step with InitialButtonState whether or not
      // the assignment raised OnStateChange.
      this.HandleOnStateChange(this.Button, this.Button.State);
    }

    protected void HandleOnStateChange(cuiButton sender, cuiButton.ButtonState state)
    {
      // Visibility comes from the button's current State, not from the state argument, and every
      // renderer is hidden while the window is not shown. Example: Hover with WindowShow true
      // enables HoverMesh and HoverMesh_Secondary and disables the other eight entries.
      this.toggleRenderer(this.WindowMesh, this.button.State == cuiButton.ButtonState.Normal && this.window.WindowShow);
      this.toggleRenderer(this.DepressedMesh, this.button.State == cuiButton.ButtonState.Depressed && this.window.WindowShow);
      this.toggleRenderer(this.HoverMesh, this.button.State == cuiButton.ButtonState.Hover && this.window.WindowShow);
      this.toggleRenderer(this.DisabledMesh, this.button.State == cuiButton.ButtonState.Disabled && this.window.WindowShow);
      this.toggleRenderer(this.FocusedMesh, this.button.State == cuiButton.ButtonState.Focused && this.window.WindowShow);
      this.toggleRenderer(this.WindowMesh_Secondary, this.button.State == cuiButton.ButtonState.Normal && this.window.WindowShow);
      this.toggleRenderer(this.DepressedMesh_Secondary, this.button.State == cuiButton.ButtonState.Depressed && this.window.WindowShow);
      this.toggleRenderer(this.HoverMesh_Secondary, this.button.State == cuiButton.ButtonState.Hover && this.window.WindowShow);
      this.toggleRenderer(this.DisabledMesh_Secondary, this.button.State == cuiButton.ButtonState.Disabled && this.window.WindowShow);
      this.toggleRenderer(this.FocusedMesh_Secondary, this.button.State == cuiButton.ButtonState.Focused && this.window.WindowShow);
    }

    public void ForceStateRendererUpdate()
    {
      this.HandleOnStateChange(this.button, this.button.State);
    }
  }
}
