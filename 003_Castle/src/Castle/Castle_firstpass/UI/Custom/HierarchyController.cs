/*
 * Declares a window hierarchy view that can be refreshed and that tracks and announces the
 * selected window.
 */
using Castle;
using static Castle.Defines;

public interface HierarchyController {
    event BasicWindowDelegate WindowSelected;
    void refresh();
    void setSelectedWindow(cuiWindow win);
    cuiWindow getSelectedWindow();
}

public delegate void OnWindowSelected();
