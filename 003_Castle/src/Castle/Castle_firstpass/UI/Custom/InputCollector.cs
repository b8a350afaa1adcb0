/*
 * Declares how input is gathered. collect runs first; the getters then return key, mouse and touch
 * events, the raw keystroke text, and the mouse position within a viewport.
 */
using Castle;
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
    public interface cuiInputCollector
    {
        void collect();
        List<cuiKeyEvent.KeyState> getKeyEvents();
        List<cuiMouseEvent.MouseState> getMouseEvents();
        cuiTouchGroupEvent getTouchEvents();
        string getRawKeyStroke();
		Vector2i getMousePos(cuiViewport viewport);
    }
}
