/*
 * Declares a window action with a target window, and a viewport event callback.
 */
using Castle.Generics;
using Castle.Units;

namespace Castle {
    public interface WindowAction : iAction {
        cuiWindow Target { get; }
    }

    public delegate void ViewportEvent(cuiViewport sender);
}
