/*
 * A window type that can be built from a text description and carries a locked flag, which is
 * saved into and restored from its attribute list. makeDropWindow creates the window with an empty
 * color and applies the given attributes. It then builds the textured anchor, applies the window's
 * color resource path, and passes the resulting texture to the anchor. The two attribute overrides
 * are the save and load pair for locked.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Units;
using System;
using Castle.Generics;

#pragma warning disable 0618

namespace Castle {
    public class cuiDropWindow : cuiColorWindow_Unity3D {
        #region member fields

        public bool locked;

        #endregion

        #region constructors

        protected cuiDropWindow(cuiWindow parent, string name, string color = "") : base(parent, name, color) { }

        /// <summary>
        /// each type of cuiWindow has a function in cuiFactory
        /// which can be used to create them from a text string
        /// </summary>
        new public static void registerFactoryMethod() {
            // Text that names the type "cuiDropWindow" is built through makeDropWindow.
            cuiFactory.addMakeTypeFunction("cuiDropWindow", makeDropWindow);
        }

        public static cuiDropWindow makeDropWindow(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
            cuiDropWindow window = new cuiDropWindow(parent, name, string.Empty);
            // A null attribute list becomes empty, so setWindowDataAttributes can read Count
            // without a null check.
            window.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
            // The anchor is created only after the attributes are applied.
            window.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(window, false);
            window.applyResourcePath(window.ColorResource);
            window.anchor.setTexture(window.getTexture());
            return window;
        }
        #endregion

        #region member properties

        public override Type getUnityType() {
            return typeof(cuiDropWindow);
        }

        #endregion

        #region events

        public ObservableEvent<cuiDropWindow, cuiSnappableDraggableWindow> OnSnap = new ObservableEvent<cuiDropWindow, cuiSnappableDraggableWindow>();

        #endregion

        #region member methods

        public override List<cuiAttributePair> getWindowDataAttributes() {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            // ToString gives "True" or "False", which Convert.ToBoolean reads back when loading.
            ret.Add(cuiFactory.makeAttr("locked", locked.ToString()));
            return ret;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair attr = null;
            for (int index = 0; index < attributes.Count; index++) {
                attr = attributes[index];
                if (attr.Key == "locked") {
                    // If the list holds several "locked" pairs, the last one wins;
                    // Convert.ToBoolean throws a FormatException for any text other than true or
                    // false.
                    locked = Convert.ToBoolean(attr.value);
                }
            }
        }
        #endregion
    }
}
