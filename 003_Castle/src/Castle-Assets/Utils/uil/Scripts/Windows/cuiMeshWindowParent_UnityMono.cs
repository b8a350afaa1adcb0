/*
 * Inspector-set list of mesh windows that getMeshWindows_UnityMono expands. It returns the listed
 * windows and, when SearchAllChildren is set, also every active mesh window beneath each listed
 * one, appended without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
  public class cuiMeshWindowParent_UnityMono : MonoBehaviour
  {
    public cuiMeshWindow_UnityMono[] MeshWindows = (cuiMeshWindow_UnityMono[]) null;
    public bool SearchAllChildren = true;

    public cuiMeshWindowParent_UnityMono()
    {
    }

    public List<cuiMeshWindow_UnityMono> getMeshWindows_UnityMono()
    {
      List<cuiMeshWindow_UnityMono> windowUnityMonoList = new List<cuiMeshWindow_UnityMono>((IEnumerable<cuiMeshWindow_UnityMono>) this.MeshWindows);
      if (this.SearchAllChildren)
      {
        for (int index1 = 0; index1 < this.MeshWindows.Length; ++index1)
        {
          // GetComponentsInChildren includes the listed object itself, so the Contains check skips
          // it. Example: listed A with children B and C gives [A, B, C].
          cuiMeshWindow_UnityMono[] componentsInChildren = ((Component) this.MeshWindows[index1]).gameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>();
          for (int index2 = 0; index2 < componentsInChildren.Length; ++index2)
          {
            if (!windowUnityMonoList.Contains(componentsInChildren[index2]))
              windowUnityMonoList.Add(componentsInChildren[index2]);
          }
        }
      }
      return windowUnityMonoList;
    }
  }
}
