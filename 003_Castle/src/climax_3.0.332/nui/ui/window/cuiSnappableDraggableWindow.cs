/*
 * A draggable window that, when dropped, snaps its center onto the first shown window in
 * snapWindows that overlaps it or one of its sub-windows; if none does, it goes back to the region
 * held in origWindowRegion. Each drop runs findSnapPoint through OnWindowDrop. place and reset
 * keep snappedTo and the placed flag in step, and report the outcome through OnWindowSnap, with
 * null meaning no target. reset restores whatever origWindowRegion holds, so setStartPose should
 * record the resting region before the first drop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    public class cuiSnappableDraggableWindow : cuiDraggableWindow
    {
        protected cuiSnappableDraggableWindow(cuiWindow parent, string name)
            : base(parent, name)
        {
            // Every drop raised through OnWindowDrop runs the snap search.
            OnWindowDrop += findSnapPoint;
        }

        public static cuiSnappableDraggableWindow makeSnappableDraggableWindow(cuiWindow parent)
        {
            cuiSnappableDraggableWindow window = null;
            // Picks the implementation from Defines.UseCastleImpl; any other value leaves the
            // result null.
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE3D)
            {
                window = new cuiSnappableDraggableWindow(parent, String.Empty);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                window = cuiSnappableDraggableWindow_Unity3D.makeSnappableDraggableWindow_Unity3D(parent, String.Empty);
            }
            return window;
        }

        public static cuiSnappableDraggableWindow makeSnappableDraggableWindow(cuiWindow parent, string name)
        {
            cuiSnappableDraggableWindow window = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE3D)
            {
                window = new cuiSnappableDraggableWindow(parent, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                window = cuiSnappableDraggableWindow_Unity3D.makeSnappableDraggableWindow_Unity3D(parent, name);
            }
            return window;
        }

        /// <summary>
        /// Fired with the target on a snap and with null on reset; setSnapPos does not fire it.
        /// </summary>
        [XmlIgnore]
        public ObservableEvent<cuiSnappableDraggableWindow, cuiWindow> OnWindowSnap = new ObservableEvent<cuiSnappableDraggableWindow, cuiWindow>();
        public List<cuiWindow> snapWindows = new List<cuiWindow>();

        public List<string> SnapWindows
        {
            // Builds a new list of the targets' Name values on each read; getWindowDataAttributes
            // saves this list under SnapPos.
            get { return snapWindows.Select(x => x.Name).ToList(); }
            set { }
        }

        private cuiWindow snappedTo;

        public cuiWindow SnappedTo
        {
            get { return snappedTo; }
            set { snappedTo = value; }
        }

        /// <summary>
        /// Region that reset restores; setStartPose records it, and setWindowDataAttributes calls
        /// setStartPose after loading attributes.
        /// </summary>
        public Castle.Units.WindowRegion origWindowRegion;

        /// <summary>
        /// True from a snap in place until reset runs or button 0 is next pressed on the window.
        /// </summary>
        private bool placed;

        /// <summary>
        /// Snaps onto win without firing OnWindowSnap, though an unlocked cuiDropWindow still gets
        /// its OnSnap.
        /// </summary>
        public void setSnapPos(cuiWindow win)
        {
            place(win, false);
        }

        public void setStartPose()
        {
            origWindowRegion = WindowRegion;
        }
        
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // Only while playing, unlocked and with the event unused does a button-0 press inside
            // the window or during a drag clear placed. The event then always goes on to the base
            // handler.
            if (Application.isPlaying && !locked && mouseEvent.Used == false)
            {
                if (containsScreenPos(mouseEvent.Pos) || startDrag)
                {
                    if (placed && mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS))
                    {
                        placed = false;
                    }
                }
            }
            base.receiveMouseInput(mouseEvent);
        }

        protected void findSnapPoint(cuiDraggableWindow sender, cuiMouseEvent mouseEvent)
        {
            findSnapPoint(mouseEvent.Pos);
        }
        
        protected void findSnapPoint(Vector2i inputPos)
        {
            // Earlier entries in snapWindows take priority. For each target the window itself is
            // tested before its SubWindows, so an overlap by any child also counts.
            for (int i = 0; i < snapWindows.Count; ++i)
            {
                if (snapWindows[i].WindowShow && snapWindows[i].isWindowOverlap(this))
                {
                    place(snapWindows[i]);
                    return;
                }
                for (int j = 0; j < SubWindows.Count; ++j)
                {
                    if (snapWindows[i].WindowShow && snapWindows[i].isWindowOverlap(SubWindows[j]))
                    {
                        place(snapWindows[i]);
                        return;
                    }
                }
            }
            // No target matched, so the window returns to its saved region and listeners get a
            // null snap.
            reset();
        }
        
        private void place(cuiWindow snap, bool sendEvent = true)
        {
            // Aligns the centers. With snap at (100,100), snap size (40,40) and this window's size
            // (20,20), ScreenPos becomes (100,100) - ((10,10) - (20,20)) = (110,110), which puts
            // both centers at (120,120).
            ScreenPos = snap.ScreenPos - (Size / 2 - snap.Size / 2);
            placed = true;
            snappedTo = snap;
            // Only the exact cuiDropWindow type matches, not a subclass; a locked one is still
            // snapped onto but is not told.
            if (snappedTo.GetType() == typeof(cuiDropWindow))
            {
                cuiDropWindow dropWindow = (cuiDropWindow)snappedTo;
                if (dropWindow.locked == false)
                {
                    dropWindow.OnSnap.fire(dropWindow, this);
                }
            }
            if (sendEvent) OnWindowSnap.fire(this, snap);
        }
        
        public void reset()
        {
            // Restores position and size from origWindowRegion and always fires OnWindowSnap with
            // null, even when the window was not snapped.
            setWindowRegion(origWindowRegion);
            snappedTo = null;
            placed = false;
            OnWindowSnap.fire(this, null);
        }

        public delegate void SnapWindowDelegate(cuiSnappableDraggableWindow sender, cuiWindow snapTo);

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();
            attributes.Add(cuiFactory.makeListAttr("SnapPos", SnapWindows));
            return attributes;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair pair = null;
            for (int i = 0; i < attributes.Count; i++)
            {
                pair = attributes[i];
                switch (pair.Key)
                {
                    case "SnapPos":
                        SnapWindows = cuiFactory.parseStringList(pair.value);
                        break;
                }
            }
            // Records the loaded region as the resting region that reset returns to.
            setStartPose();
        }
    }
}
