/*
 * Declares an inspector that targets a window, can have a parent inspector, and syncs and draws
 * it.
 */
using Castle;
using UnityEngine;

public interface PropertyInspector {
    PropertyInspector Parent { get; set; }
    void setTarget(cuiWindow target);
    void updateInspector();
    void updateTarget();
    void repaint();
    void draw();
    void draw(int id);
}
