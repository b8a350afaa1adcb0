/*
 * Keeps one shared list of cuiWindowDataDOM entries, created on first use, and lets callers add,
 * remove or look up the entry attached to a given window. Every static member goes through get(),
 * so all callers work on the same list.
 */
namespace Castle {
    using Castle.Units;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class cuiWindowDataDOMManager {

        protected List<cuiWindowDataDOM> list = new List<cuiWindowDataDOM>();

        protected cuiWindowDataDOMManager() {
        }

        /// <summary>
        /// Stays null until the first get() call creates the single instance.
        /// </summary>
        protected static cuiWindowDataDOMManager inst = null;
        public static cuiWindowDataDOMManager get() {
            if (inst == null)
                inst = new cuiWindowDataDOMManager();
            return inst;
        }

        public static void addDOM(cuiWindowDataDOM dom) {
            get().list.Add(dom);
        }

        public static void removeDOM(cuiWindowDataDOM dom) {
            get().list.Remove(dom);
        }

        public static void clear(cuiWindowDataDOM dom) {
            get().list.Clear();
        }

        /// <summary>
        /// Hands back the internal list itself, not a copy, so changes made through it change the
        /// shared state.
        /// </summary>
        public static List<cuiWindowDataDOM> List {
            get {
                return get().list;
            }
        }

        public static bool hasWindowDOM(cuiWindow window) {
            cuiWindowDataDOM dom;
            return tryGetWindowDOM(window,out dom);
        }

        /// <summary>
        /// Scans the list in insertion order and returns the first entry whose Target equals
        /// window, so with duplicates the earliest added wins. windowDOM is null when the method
        /// returns false.
        /// </summary>
        public static bool tryGetWindowDOM(cuiWindow window, out cuiWindowDataDOM windowDOM) {
            windowDOM = null;
            foreach (cuiWindowDataDOM dom in get().list) {
                if (dom.Target == window) {
                    windowDOM = dom;
                    return true;
                }
            }
            return false;
        }


    }


}
