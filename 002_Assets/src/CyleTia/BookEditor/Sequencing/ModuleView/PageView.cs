using Castle;
using static Castle.Defines;
using Castle.Layouts;
using Castle.Units;
using CyleTia.EditorLayouts;
using CyleTia.Logging;
using CyleTia.Sim;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace CyleTia {
    public abstract class PageView_Base {
        private iPage currentPage;
        private bool destroyPageWindowOnEnd = true;

        private Stack<iPage> previousPages = new Stack<iPage>();
        private Dictionary<iPage,cuiWindow> pageWindowCache = new Dictionary<iPage,cuiWindow>();

        public SwapModeType SwapMode = SwapModeType.LoadNextThenRemove;
        public enum SwapModeType {
            LoadNextThenRemove,
            RemovePrevThenLoad,
        }

        public bool DestroyPageWindowOnEnd {
            get { return this.destroyPageWindowOnEnd; }
            set { this.destroyPageWindowOnEnd = value; }
        }

        public iPage CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                try
                {
                    if (value != this.currentPage)
                    {
                        if (SwapMode == SwapModeType.LoadNextThenRemove)
                        {
                            loadNextThenRemovePrev(value);
                        }
                        else
                        {
                            removePrevThenLoadNext(value);
                        }
                    }
                }  catch (Exception ex) {
                    Debug.LogError("<color=red>PageView_Base.CurrentPage: " + ex.Message + "</color> \n" + ex.StackTrace.ToString());
                }
            }
        }

        private void loadNextThenRemovePrev(iPage nextPage)
        {
            if (this.currentPage == null)
            {
                updateBackground(nextPage);
            }

            cuiWindow pageWindow = null;

            try {
                if(nextPage != null) {
                    pageWindow = cuiWindow.makeWindow(ContentArea, "PageGroup." + nextPage.Name);
                    ContentArea.insertSubWindowAt(pageWindow, 0);
                    pageWindow.RelativeSize = new Vector2f(1f, 1f);

                    pageWindowCache[nextPage] = pageWindow;

                    nextPage.start(pageWindow);
                }

            } catch (Exception ex) {

                if(pageWindow != null) {
                    pageWindow.Parent = null;
                }

                Debug.LogError("<color=red>PageView_Base.loadNextThenRemovePrev: " + ex.Message + "</color> \n" + ex.StackTrace.ToString());
                return;
            }

            if (this.currentPage != null) {
                previousPages.Push(this.currentPage);
            }

            this.currentPage = nextPage;

            if (previousPages.Count > 0) {
                endPreviousPage();
            }

            handlePageChange(currentPage);

        }

        private void removePrevThenLoadNext(iPage value)
        {
            if (this.currentPage != null && this.currentPage != value)
            {
                previousPages.Push(this.currentPage);
                endPreviousPage();
            }

            this.currentPage = value;

            updateBackground(currentPage);

            if (this.currentPage != null)
            {

                cuiWindow pageWindow = null;
                if (!pageWindowCache.TryGetValue(currentPage, out pageWindow))
                {
                    pageWindow = cuiWindow.makeWindow(ContentArea, "PageGroup." + currentPage.Name);
                    pageWindow.RelativeSize = new Vector2f(1f, 1f);

                    pageWindowCache[currentPage] = pageWindow;

                }

                //the window is created but not in the workflo heirarchy
                //move it into our heirarchy to make it show up.
                pageWindow.Parent = ContentArea;

                currentPage.start(pageWindow);

                handlePageChange(currentPage);
            }




            SimManager.hideUnneededSim();


        }

        protected abstract void handlePageChange(iPage currentPage);

        #region Previous Pag End

        private void endPreviousPage_TwoCount()
        {
            //this is a FIX for a bug in the cuiTree when it gets stuck in a state where it tries to run
            //another instance of processInputStack. See: aoeu;owkj34. The current hypothesis is that on 
            //frame 1 the button is clicked and the click fires its contents, but then removes the old
            //data async on frame 2 by trigger another click in the tree leading to an infinite loop. 
            //The crash comes on frame 3 when it tries to detect more than 1000 loop removals.
            TopWindow.WindowManager.OnNextFrameUpdate += endPreviousPage;
        }


        
        /************
         * When a transition occurs a page is stored as the previous page, and the current page "appears" selected.
         * If the position of the mouse is such that the previously selected button is again selected on mouse-over, and the player 
         * hasn't moved the mouse:
         *   (A) The pointer doesn't activate on the new button because it wants the _player_ to move he mouse and make an action 
         *       which we don't want to happen.
         *   (B) If we attempt to grab the current position and emulate that the mouse had moved:
         *        (1) It actually looks broken, its obvious that it is trying to repaint the buttons since the repainting
         *            uses the same mechanism. The flick is pretty serious.
         *        (2) The repaint is enough to cause a click event to be generated wrongly.
         *        
         * After seeing this in action it seems like people will think the app is broken if they hit "continue"
         * and the previous page is still being shown. 
         **/
        private void endPreviousPage(){
            while( previousPages.Count > 0 ) {
                iPage p = previousPages.Pop();

                p.end();
                pageWindowCache[p].Parent = null;

                bool destroyed = false;               
                if (DestroyPageWindowOnEnd && p.DestroyPreference != Page.PageLayoutDestroy.Never_Destroy || p.DestroyPreference == Page.PageLayoutDestroy.Always_Destroy)
                {
                    destroyed = true;
                    p.destroyTopWindow();
                    pageWindowCache[p].destroy();
                    pageWindowCache.Remove(p);
                }


                if (p.DestroyPreference != Page.PageLayoutDestroy.Default)
                {
                    Debug.LogWarning("PageBase_View.endPreviousPage this page was flagged as : " + p.DestroyPreference + " it was destroyed:" + destroyed);
                }
                p = null;
            }

            updateBackground(currentPage);
            SimManager.hideUnneededSim();
        }
        #endregion

        #region Background
        private void updateBackground(iPage nextPage){
            if (BackgroundColor != null)
            {
                BackgroundColor.Show = true;
                if (nextPage != null && nextPage.showBackground)
                {
                    BackgroundColor.ColorResource = nextPage.BackgroundColor;
                }
                else
                {
                    BackgroundColor.ColorResource = "black";
                }
            }
        }

        protected abstract cuiColorWindow BackgroundColor { get; }


        #region Window
        public abstract cuiWindow TopWindow { get; }
        public abstract cuiWindow ContentArea { get; }
        #endregion


        #endregion
    }
}
