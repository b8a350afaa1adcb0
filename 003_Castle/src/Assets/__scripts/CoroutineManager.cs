using UnityEngine;
using System.Collections;

namespace Castle.Utilities
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour: get() makes (once) a hidden GameObject
    /// "Castle.CoroutineManager" holding this component, and startCoroutine runs the process's IEnumerator
    /// through the component's StartCoroutine (yield return null / WaitForSeconds as Unity does).
    /// </summary>
    public class CoroutineManager : MonoBehaviour, CoroutineAgentInterface
    {
        private static CoroutineManager inst = null;

        public static CoroutineManager get()
        {
            if (inst == null)
            {
                GameObject go = new GameObject("Castle.CoroutineManager");
                go.hideFlags = HideFlags.HideAndDontSave;
                inst = go.AddComponent<CoroutineManager>();
            }
            return inst;
        }

        public void startCoroutine(CoroutineYieldingProcess process, object param = null)
        {
            StartCoroutine(process(this, param));
        }
    }
}
