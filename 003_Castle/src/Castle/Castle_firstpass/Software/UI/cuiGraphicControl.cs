/*
 * Camera clear-flag choices, and a graphic control that reports its native size and can block
 * input events.
 */
using UnityEngine;
using Castle.Units;
using Castle;
using static Castle.Defines;

namespace Castle {
    public enum cuiCameraClearFlags { Skybox, SolidColor, Depth, Nothing}

    public interface cuiGraphicControlInterface {
        Vector2i getNativeSize();

        bool ObstructInputEvents { get; set; }
    }
}
