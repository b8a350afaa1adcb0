/*
 * Mesh button component whose initWindow creates a cuiMeshRadioButton, leaving renderer wiring and
 * the first refresh to the inherited Button setter.
 */
using UnityEngine;

namespace Castle
{
  public class cuiMeshRadioButton_UnityMono : cuiMeshButton_UnityMono
  {
    private cuiRadioButton button;

    public cuiMeshRadioButton_UnityMono()
    {
    }

    protected override void initWindow()
    {
      if (this.window != null)
        return;
      this.Button = (cuiButton) cuiMeshRadioButton.makeMeshRadioButton((cuiWindow) null, string.Empty, this.name, this);
    }
  }
}
