/*
 * Keeps one hidden scene object whose component raises a shared static event when the application
 * quits, so any caller can register teardown work without holding a reference to it. Registering a
 * handler is also what creates or finds that object, so it exists only once something has asked
 * for cleanup.
 */
using UnityEngine;

namespace Castle.Utilities
{
    public class cauCastleCleanup : MonoBehaviour
    {
        const string NAME = "CastleCleanup_Object";

        protected static cauCastleCleanup inst = null;
        protected static event CleanUpEvent cleanup;

        public delegate void CleanUpEvent();
        public static void addCleanupHandler(CleanUpEvent handler)
        {
            // The handler is added before the lookup, so it is kept even when the instance already
            // exists.
            cleanup += handler;
            if (inst == null)
            {
                // An object left with the same name is reused rather than duplicated.
                GameObject man = GameObject.Find(NAME);
                if (man == null)
                {
                    man = new GameObject(NAME);
                }
                man.SetActive(true);
                // DontSave keeps the object out of saved scenes.
                man.hideFlags = HideFlags.DontSave;
                
                inst = man.GetComponent<cauCastleCleanup>();
                if (inst == null)
                {
                    inst = man.AddComponent<cauCastleCleanup>();
                }
            }
        }

        void OnApplicationQuit()
        {
            // Every registered handler runs before the object itself is passed to the pool's
            // destroy call.
            cleanup();
            cauGameObjectPool.DestroyThis(this.gameObject);
        }
    }
}
