/*
 * Holds a vertical stack of comment windows anchored at one screen position, with each window
 * after the first placed just below the one before it by a relative styler. When an added window
 * raises its show event, every styler is removed and that window is dropped. Once the new first
 * window next updates, it animates over half a second to the anchor and the chain of placements is
 * rebuilt.
 */
using Castle.Generics;
using Castle.Units;
using System;
using System.Collections.Generic;

namespace Castle.Utilities
{
    public class cauCommentStack
    {
        /// <summary>
        /// Anchor that the first window is animated to after a removal.
        /// </summary>
        Vector2i screenPos;
        /// <summary>
        /// Kept so that all placements can be removed together when the order changes.
        /// </summary>
        List<cuiStylerRelativeTo> stylerList = new List<cuiStylerRelativeTo>();
        List<cuiWindow> list = new List<cuiWindow>();
        /// <summary>
        /// At most one animation runs at a time, and it is stopped before a new one replaces it.
        /// </summary>
        cuiWindowAnimation topAnimation;

        public cauCommentStack(Vector2i screenPos)
        {
            this.screenPos = screenPos;
        }

        public void addWindow(cuiWindow window)
        {
            list.Add(window);
            window.OnShowEvent += onWindowFade;
            // The first window keeps its own position, and later windows attach to their
            // predecessor; adding a third window links index 2 under index 1.
            if (list.Count > 1)
            {
                setRelativeTo(list.Count - 1, list.Count - 2);
            }
        }
        public bool hasWindow(cuiWindow window)
        {
            return list.Contains(window);
        }
        public bool doesWindowOverlap(cuiWindow window)
        {
            foreach (cuiWindow i in list)
            {
                if (i.isWindowOverlap(window))
                {
                    return true;
                }
            }
            return false;
        }
        public bool isEmpty()
        {
            return list.Count == 0;
        }
        //private events
        protected void onWindowFade(cuiWindow window, bool show)
        {
            // All stylers are dropped because indexes shift once a window leaves the list.
            foreach (cuiStylerRelativeTo i in stylerList)
            {
                i.remove();
            }
            stylerList.Clear();
            if (topAnimation != null)
            {
                topAnimation.stop(string.Empty);
                topAnimation = null;
            }
            list.Remove(window);
            if (list.Count > 0)
            {
                // Repositioning waits until the new first window updates.
                list[0].OnWindowUpdateEvent += applyUpdates;
            }
        }
        protected void applyUpdates(cuiWindow sender)
        {
            // Unsubscribing here makes this run once per removal.
            sender.OnWindowUpdateEvent -= applyUpdates;
            if (list.Count > 0)
            {
                topAnimation = new cuiWindowAnimation(list[0]);
                topAnimation.addKey(new cuiWindowAnimation.AnimationKey(0, true, list[0].Pos, list[0].Size));
                // Subtracting the parent's screen position gives the anchor in the same
                // coordinates as the window's position.
                topAnimation.addKey(new cuiWindowAnimation.AnimationKey(0.5f, true, screenPos - list[0].Parent.ScreenPos, list[0].Size));            
                topAnimation.play(string.Empty);

                // With three windows this links 1 under 0 and 2 under 1.
                for (int i = 0; i + 1 < list.Count; i++)
                {
                    setRelativeTo(i + 1, i);
                }
            }
        }
        protected void setRelativeTo(int target, int source)
        {
            cuiStylerRelativeTo rto = new cuiStylerRelativeTo();
            rto.setPos(cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT, new Vector2f(0, 1.01f));
            rto.Target = list[target];
            rto.Source = list[source];
            stylerList.Add(rto);
        }
        protected void onAnimationDone(cuiWindow sender)
        {
            if (topAnimation != null)
            {
                topAnimation.stop(string.Empty);
                topAnimation = null;
            }
        }
    }
}
