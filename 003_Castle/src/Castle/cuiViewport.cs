/*
 * Converts positions between Unity window or input coordinates and Castle space. The conversion
 * uses the viewport region inside the window, a zoom factor, the screen size and the Castle-space
 * point that sits at the screen centre. Ratio is the screen size divided by the viewport size and
 * is recalculated when ViewportRegion or ScreenSize changes. The setters raise their events only
 * when the value really changes. Input conversions flip y against Resolution.y around the window
 * conversions.
 */
using System;
using Castle.Serialization;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiViewport : cuiManagedObject, iSerializable
    {
        /// <summary>
        /// Field initializers read Unity's Screen size once, when the viewport is created.
        /// </summary>
        protected Regioni viewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
        protected float viewportZoomFactor = 1;
        protected Vector2i castleSpaceCenter = new Vector2i((int)(Screen.width / 2f), (int)(Screen.height / 2f));
        /// <summary>
        /// Stays at 1,1 until ViewportRegion or ScreenSize is assigned a new value, which triggers
        /// calculateRatio.
        /// </summary>
        protected Vector2f ratio = new Vector2f(1, 1);
        /// <summary>
        /// Used unless UseUnityDPI is on and Unity reports a non-zero Screen.dpi.
        /// </summary>
        protected float dpi = 96f;
        protected Vector2i resolution = new Vector2i(1, 1);
        protected Vector2i screenSize = new Vector2i(Screen.width, Screen.height);
        private bool useUnityDPI = false;


        public cuiViewport()
            : base()
        {
        }
        //=---
        #region events
        public event ViewportEvent onViewportZoomFactorEvent;

        public event Defines.OnPositionDelegate OnResolutionChange;
        public event Defines.OnRegionDelegate OnViewportRegionChange;
        public event ViewportEvent onCastleSpaceCenterEvent;


        public event Defines.OnPositionDelegate onScreenSizeChange;
        #endregion
        //=---
        public virtual void update()
        {
        }
        //=
        public virtual void preDraw()
        {
            
        }
        //=
        public Vector2i transformUnityInputToCastleSpace(Vector2i inputPosition)
        {
            // Input y runs the other way, so it is flipped first; with Resolution.y 600, an input
            // y of 100 becomes 500.
            return this.transformUnityWindowToCastleSpace(new Vector2i(inputPosition.x, this.Resolution.y - inputPosition.y));
        }
        //==
        public Vector2i transformUnityWindowToCastleSpace(Vector2i positionUnity)
        {
            // Example: region at 0,0, zoom 2, ratio 1,1, screen 800x600 and centre 400,300; the
            // window point 200,150 stays 200,150 after this step.
            Vector2i pos = positionUnity - this.ViewportRegion.Position;
            // Dividing by the zoom gives 100,75 in the example.
            pos = pos / this.ViewportZoomFactor;
            pos = new Vector2i(pos * this.Ratio);
            // Despite the name, this holds the whole screen size divided by zoom (400,300 in the
            // example), and it is halved on the next line.
            Vector2i screenHalf = new Vector2i(this.ScreenSize) / this.ViewportZoomFactor;
            // In the example: 100,75 minus 200,150 plus 400,300 gives 300,225, so the window
            // centre maps to the Castle centre.
            pos = pos - screenHalf / 2f + this.CastleSpaceCenter;
            return pos;
        }
        //=
        public Vector2i transformCastleSpaceToUnityWindow(Vector2i windowPosition)
        {
            Vector2i screenHalf = new Vector2i(this.ScreenSize) / this.ViewportZoomFactor;
            // Reverses the last step of transformUnityWindowToCastleSpace: 300,225 plus 200,150
            // minus 400,300 gives 100,75.
            windowPosition = windowPosition + screenHalf / 2f - CastleSpaceCenter;
            windowPosition = new Vector2i(windowPosition / this.Ratio);
            // Multiplying by the zoom and adding the region position gives 200,150 in the example,
            // the starting window point.
            Vector2i vActionWindowSpace = windowPosition * this.ViewportZoomFactor + this.ViewportRegion.Position;
            return vActionWindowSpace;
        }
        //==
        public Vector2i transformCastleSpaceToUnityInput(Vector2i windowPosition)
        {
            Vector2i v = this.transformCastleSpaceToUnityWindow(windowPosition);
            // Flips y back into Unity input orientation, the inverse of the flip in
            // transformUnityInputToCastleSpace.
            v.y = Resolution.y - v.y;
            return v;
        }
        public float ViewportZoomFactor
        {
            get
            {
                return this.viewportZoomFactor;
            }
            set
            {
                // Zero is ignored because the transforms divide by this factor.
                if (this.viewportZoomFactor != value && value != 0)
                {
                    this.viewportZoomFactor = value;
                    if (this.onViewportZoomFactorEvent != null) this.onViewportZoomFactorEvent(this);
                }
            }
        }
        public Vector2i Resolution
        {
            get
            {
                return this.resolution;
            }
            set
            {
                // The change test is done before the assignment, and listeners receive the new
                // resolution.
                Boolean chng = this.resolution != value;
                this.resolution = value;
                if (chng && this.OnResolutionChange != null) this.OnResolutionChange(this.resolution);
            }
        }
        public float DPI
        {
            get
            {
                // Falls back to the stored dpi when Unity reports 0.
                if (this.useUnityDPI && Screen.dpi != 0) return Screen.dpi;
                return this.dpi;
            }
            set
            {
                this.dpi = value;
            }
        }
        public Boolean UseUnityDPI
        {
            get
            {
                return this.useUnityDPI;
            }
            set
            {
                this.useUnityDPI = value;
            }
        }
        public Regioni ViewportRegion
        {
            get
            {
                return this.viewportRegion;
            }
            set
            {
                // The region is compared field by field, so assigning an equal region causes no
                // recalculation and no event.
                if (this.viewportRegion.x != value.x || this.viewportRegion.y != value.y || this.viewportRegion.width != value.width || this.viewportRegion.height != value.height)
                {
                    this.viewportRegion = value;
                    // The ratio is updated before the event, so handlers already see the new
                    // value.
                    this.calculateRatio();
                    if (this.OnViewportRegionChange != null) this.OnViewportRegionChange(this.viewportRegion);
                }
            }
        }
        public Vector2i CastleSpaceCenter
        {
            get
            {
                return this.castleSpaceCenter;
            }
            set
            {
                if (this.castleSpaceCenter != value)
                {
                    this.castleSpaceCenter = value;
                    if (this.onCastleSpaceCenterEvent != null) this.onCastleSpaceCenterEvent(this);
                }
            }
        }
        public Vector2f Ratio
        {
            get
            {
                return this.ratio;
            }
        }
        //---
        public Vector2i ScreenSize
        {
            get
            {
                return this.screenSize;
            }
            set
            {
                if (this.screenSize != value)
                {
                    this.screenSize = value;
                    this.calculateRatio();
                    if (this.onScreenSizeChange != null) this.onScreenSizeChange(this.screenSize);
                }
            }
        }
        //----
        private void calculateRatio()
        {
            // Example: an 800-pixel-wide screen shown in a 400-pixel-wide viewport gives ratio.x
            // 2; the float division gives infinity rather than an exception for a zero width.
            this.ratio.x = (float)(this.screenSize.x / (float)this.ViewportRegion.width);
            this.ratio.y = (float)(this.screenSize.y / (float)this.ViewportRegion.height);
        }
    }
    //--
}
