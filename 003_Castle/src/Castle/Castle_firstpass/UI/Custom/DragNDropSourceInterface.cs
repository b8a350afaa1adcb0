/*
 * A drag source raises a perform event. Its validator delegates can change the dragged paths,
 * because the paths are passed by ref, and they return a bool.
 */
using Castle.Units;

namespace Castle {
    public delegate bool DragEvent(object sender, ref string[] paths, Vector2i mousePos);

    public interface DragNDropSourceInterface {
        event DragEvent HandleDragPerform;

        DragEvent ValidateDragUpdated { get; set; }

        DragEvent ValidateDragPerform { get; set; }
    }
}
