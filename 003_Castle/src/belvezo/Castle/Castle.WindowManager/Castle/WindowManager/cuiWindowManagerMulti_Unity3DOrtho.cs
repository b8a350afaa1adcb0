/*
 * Unity component that builds a full-screen root window on start and tracks the root's direct
 * children as top windows in a linked list. Windows join the list through addTopWindow or
 * setTopWindow, which reparent them under the root, or when the root reports a new child. Each
 * listed window carries an OnParentEvent subscription. It leaves the list, and loses that
 * subscription, when its parent changes away from the root, on removeTopWindow, or on
 * destroyAllWindows.
 */
namespace Castle {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Castle.Units;

    public class cuiWindowManagerMulti_Unity3DOrtho : cuiWindowManager_Unity3DOrtho,cuiWindowManagerMulti {

        protected LinkedList<cuiWindow> topWindows = new LinkedList<cuiWindow>();

        public static void make() {
            GameObject tmpGameObject = new GameObject("Castle.Instance");
            tmpGameObject.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
        }

        public override string Name {
            // Before _Start has run, topWindow is null and only the base name changes.
            set {
                base.Name = value;
                if (topWindow != null)
                    topWindow.Name = value;
            }
            get {
                return base.Name;
            }
        }

        protected override void _Start() {
            base._Start();

            topWindow = cuiWindow.makeWindow((cuiWindow)null, Name); // Warning, this is specific to the Orthographic mode of setup
            topWindow.RelativePos = new Vector2f(0,0);
            topWindow.RelativeSize = new Vector2f(1f, 1f);
            topWindow.OnChildEvent += onCastleTopWindowAddChild;

            // Calls the base version directly, because this class's overrides would instead try to
            // add the root under itself.
            base.setTopWindow((cuiAnchoredWindow)topWindow);
        }

        #region cuiWindowManager
        /// <summary>
        /// Here setting the top window adds another child under the root and does not replace the
        /// root.
        /// </summary>
        public sealed override void setTopWindow(cuiWindow window) {
            addTopWindow(window);
        }

        public sealed override void setTopWindow(cuiAnchoredWindow window) {
            if (window != null)
                addTopWindow(window.getWindow());
        }

        public override bool isTopWindow(cuiWindow window) {
            // Counts both the root itself and any listed child as top-level.
            return (window == topWindow || topWindows.Contains(window));
        }
        public void addTopWindow(cuiWindow window) {

            if (window != null) {
                // Whichever path enlists first wins. The Contains check in enlistTopWindow stops a
                // second entry or a double subscription if the root's child event already enlisted
                // the window.
                window.Parent = topWindow;
                enlistTopWindow(window);
            }
        }

        public void removeTopWindow(cuiWindow window) {
            // Delisting first removes the parent handler, so clearing Parent does not run it
            // again.
            delistTopWindow(window);
            window.Parent = null;
        }

        protected void enlistTopWindow(cuiWindow window) {
            if (!topWindows.Contains(window)) {
                topWindows.AddLast(window);
                window.OnParentEvent += onTopWindowParentChange;
            }
        }

        protected void delistTopWindow(cuiWindow window) {
            topWindows.Remove(window);
            window.OnParentEvent -= onTopWindowParentChange;
        }

        protected void onTopWindowParentChange(cuiWindow sender) {
            if (sender.Parent != topWindow) {
                delistTopWindow(sender);
            }
        }



        protected override void onViewportEvent(Vector2i size) {
            if (topWindow != null) {
                topWindow.Size = Viewport.ScreenSize;
                topWindow.updateWindowPose(true);
            }
            UpdateRequest();
        }


        protected void onCastleTopWindowAddChild(cuiWindow castleTopWindow, cuiWindow child) {
            if (child.Parent == topWindow) {
                enlistTopWindow(child);
            }
        }

        /// <summary>
        /// Only the listed children are destroyed; the root window stays. Each handler is removed
        /// before destroy so that a parent change during destruction cannot delist the window and
        /// change topWindows in the middle of the foreach.
        /// </summary>
        public override void destroyAllWindows() {
            foreach (cuiWindow tmp in topWindows) {
                tmp.OnParentEvent -= onTopWindowParentChange;
                tmp.destroy();
            }
            topWindows.Clear();
        }



        #endregion
    }
}
