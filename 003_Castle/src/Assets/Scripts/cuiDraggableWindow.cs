/*
 * A window that the user can drag with mouse button 0 unless it is locked. The static factories
 * pick the plain or the Unity3D variant from Defines.UseCastleImpl. receiveMouseInput starts a
 * drag on a press inside the window and fires OnWindowDrag. While the button stays down, the
 * window follows the cursor. A release or up event ends the drag and fires OnWindowDrop. The lock
 * flag is saved and restored through the window data attributes under the key "locked".
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Castle.Units;
using Castle.Generics;

#pragma warning disable 0618

namespace Castle {
    public class cuiDraggableWindow : cuiButton_Unity {
        #region fields

        private Vector2i start;
        /// <summary>
        /// Added to the mouse position while dragging; set to minus half the window size when a
        /// drag starts.
        /// </summary>
        private Vector2i offset;

        protected bool startDrag = false;

        public bool _locked = false;

        #endregion

        #region constructors

        protected cuiDraggableWindow(cuiWindow parent, string name) : base(parent, name) {

        }

        /// <summary>
        /// Returns null when UseCastleImpl matches neither implementation.
        /// </summary>
        public static cuiDraggableWindow makeDraggableWindow(cuiWindow parent) {
            cuiDraggableWindow ret = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE) {
                ret = new cuiDraggableWindow(parent, String.Empty);
            } else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
                ret = cuiDraggableWindow_Unity3D.makeDraggableWindow_Unity3D(parent, String.Empty);
            }

            return ret;
        }

        public static cuiDraggableWindow makeDraggableWindow(cuiWindow parent, string name) {
            cuiDraggableWindow ret = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE) {
                ret = new cuiDraggableWindow(parent, name);
            } else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
                ret = cuiDraggableWindow_Unity3D.makeDraggableWindow_Unity3D(parent, name);
            }

            return ret;
        }

        #endregion

        #region events

        public ObservableEvent<cuiDraggableWindow> OnWindowDrag = new ObservableEvent<cuiDraggableWindow>();
        public ObservableEvent<cuiDraggableWindow, cuiMouseEvent> OnWindowDrop = new ObservableEvent<cuiDraggableWindow, cuiMouseEvent>();

        #endregion

        #region properties

        public bool locked {
            get {
                return _locked;
            }
            // Locking cancels any drag in progress without firing OnWindowDrop. Unlocking leaves
            // the drag state as it is.
            set {
                _locked = value;
                if (_locked) {
                    startDrag = false;
                    start = ScreenPos;
                    offset = Size / -2;
                }
            }
        }

        #endregion

        #region member methods

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
            if (Application.isPlaying) {
                if (locked == false) {
                    if (mouseEvent.Used == false) {
                        // Once dragging, events keep moving the window even when the cursor has
                        // left its bounds.
                        if (containsScreenPos(mouseEvent.Pos) || startDrag == true) {
                            if (startDrag == true && mouseEvent.isButton(0, cuiMouseEvent.MouseState.DOWN)) {

                                // Example: with Size (200,100) the offset is (-100,-50), so a
                                // cursor at (400,300) puts ScreenPos at (300,250). The press event
                                // itself does not move the window, because startDrag is still
                                // false when this check runs.
                                ScreenPos = mouseEvent.Pos + offset;
                            }

                            if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS)) {
                                start = ScreenPos;
                                offset = Size / -2;

                                startDrag = true;
                                OnWindowDrag.fire(this);
                            }
                        }
                    }

                    // This check sits outside the Used and bounds checks, so a release anywhere
                    // ends the drag.
                    if (startDrag == true) {
                        if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) || mouseEvent.isButton(0, cuiMouseEvent.MouseState.UP)) {
                            startDrag = false;
                            OnWindowDrop.fire(this, mouseEvent);
                        }
                    }
                }
            }

            // The base handler runs on every path, even when the window is locked or the
            // application is not playing.
            base.receiveMouseInput(mouseEvent);
        }

        public override List<cuiAttributePair> getWindowDataAttributes() {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            ret.Add(cuiFactory.makeAttr("locked", locked));
            return ret;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair attr = null;
            for (int index = 0; index < attributes.Count; index++) {
                attr = attributes[index];
                switch (attr.Key) {
                    case ("locked"):
                        // Boolean.Parse accepts only "true" or "false", ignoring case, and throws
                        // on anything else. If the key appears more than once, the last value
                        // wins.
                        locked = Boolean.Parse(attr.value);
                        break;
                }
            }
        }
        #endregion
    }
}
