/*
 * An editor window with a position rectangle and an OnGUI event.
 */
using UnityEngine;

public interface GUIEditorWindow {
    event OnGUIDelegate OnGUIEvent;
    Rect position { get; set; }
} 

public delegate void OnGUIDelegate(GUIEditorWindow sender);
