/*
 * Gives a window that holds a GameObject a Unity IMGUI form, built either from an existing object
 * or from a prefab path. Drawing shows only a labelled box saying this window type is unsupported
 * here. getRect places that box by shifting the screen position by half the size, according to the
 * alignment settings.
 */
using System;
using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class cuiGameObjectWindow_Unity : cuiGameObjectWindow
    {
        protected cuiGameObjectWindow_Unity(cuiWindow parent, GameObject gameObject, string name) : base(parent, gameObject, name)
        {

        }

        public static cuiGameObjectWindow_Unity makeGameObjectWindow_Unity(cuiWindow parent, string prefabResource, string name = "")
        {
            // No object is created here; only the prefab path is stored on the new window after
            // construction.
            GameObject go = null;
            var newCui = makeGameObjectWindow_Unity(parent, go, name);
            newCui.PrefabPath = prefabResource;
            return newCui;
        }
        public static cuiGameObjectWindow_Unity makeGameObjectWindow_Unity(cuiWindow parent, GameObject gameObject, string name = "")
        {
            var newCui = new cuiGameObjectWindow_Unity(parent, gameObject, name);
            return newCui;
        }

        protected override void drawThis()
        {
            // The box fills the alignment-adjusted rectangle from getRect.
            GUI.Box(getRect(), "CastleImplementation.UNITY_GUI \n Unsupported \n cuiGameObjectWindow");
        }

        public override Type getUnityType()
        {
            return typeof(cuiGameObjectWindow);
        }

        protected Rect getRect()
        {
            Vector2i screenPos = getScreenPos();

            // BOTTOM and TOP shift y by half the height, LEFT and RIGHT shift x by half the width,
            // and MIDDLE and CENTER leave the position unchanged. For example, a size of (100,40)
            // aligned BOTTOM and RIGHT moves the position by (+50,+20).
            if (AlignVert == Defines.AlignmentVertical.BOTTOM)
            {
                screenPos.y += Size.y / 2;
            }
            if (AlignVert == Defines.AlignmentVertical.MIDDLE)
            {
                screenPos.y = screenPos.y;
            }
            if (AlignVert == Defines.AlignmentVertical.TOP)
            {
                screenPos.y += -1 * (Size.y / 2);
            }
            if (AlignHorz == Defines.AlignmentHorizontal.LEFT)
            {
                screenPos.x += -1 * (Size.x / 2);
            }
            if (AlignHorz == Defines.AlignmentHorizontal.CENTER)
            {
                screenPos.x = screenPos.x;
            }
            if (AlignHorz == Defines.AlignmentHorizontal.RIGHT)
            {
                screenPos.x += (Size.x / 2);
            }
            var valueRect = new Rect(screenPos.x, screenPos.y, Size.x, (float)Size.y);
            return valueRect;
        }
    }
}
