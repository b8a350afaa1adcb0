/*
 * A window that shows a texture, with flip, fit and alpha settings, built by factory methods that
 * pick a Unity or Unity3D subclass from Defines.UseCastleImpl. Changes to flip notify
 * OnChangeTexture listeners, and changes to alpha notify OnAlphaBlend listeners. Toggling
 * EnableAlpha also reapplies a non-empty resource path. getWindowDataAttributes and
 * setWindowDataAttributes write and read these settings as key/value string pairs after the base
 * class's own attributes.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiTexturedWindow : cuiGraphicControl
    {
        protected Boolean flipHor = false;
        protected Boolean flipVert = false;
        /// <summary>
        /// Changing this through Fit raises no event, unlike the flip and alpha settings.
        /// </summary>
        FitStyle fit = FitStyle.STRETCH_1to1;
		static Dictionary<String, int> ed;
        /// <summary>
        /// Starts fully opaque at 1; the AlphaBlend setter turns enableAlpha on for any value below
        /// 1.
        /// </summary>
        private float alphaBlend = 1f;
        protected Boolean enableAlpha = true;
        //===================
        public enum FitStyle
        {
            STRETCH_1to1,
            CONSTRAIN_BY_WIDTH,
            CONSTRAIN_BY_HEIGHT,
            // names other versions of the code use
            NEVER = STRETCH_1to1,
            /// <summary>
            /// Both aliases have the same value as STRETCH_1to1, so parsing "NEVER" or "PRESERVE"
            /// in setWindowDataAttributes gives a stretch fit.
            /// </summary>
            PRESERVE = STRETCH_1to1,
        }
        public event Defines.OnWindowUpdate OnChangeTexture;
        public event Defines.BasicWindowDelegate OnAlphaBlend;
        //================================================
        protected cuiTexturedWindow(cuiWindow parent, String name, String path="")
            : base(parent, name)
        {
            this.ResourcePath = path;
        }
        //----
        public static cuiTexturedWindow makeTexturedWindow(cuiWindow parent)
        {
            // Stays null and is returned as null when the implementation setting is neither UNITY
            // nor UNITY3D.
            cuiTexturedWindow w = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
            {
                // Passes an empty texture path, so the window starts with no texture source.
                w = cuiTexturedWindow_Unity.makeTexturedWindow_Unity(parent, String.Empty);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                w = cuiTexturedWindow_Unity3D.makeTexturedWindow_Unity3D(parent, String.Empty, String.Empty);
            }
            return w;
        }
        //----
        public static cuiTexturedWindow makeTexturedWindow(cuiWindow parent, String texturePath, String name="")
        {
            cuiTexturedWindow w = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
            {
                w = cuiTexturedWindow_Unity.makeTexturedWindow_Unity(parent, texturePath, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                w = cuiTexturedWindow_Unity3D.makeTexturedWindow_Unity3D(parent, texturePath, name);
            }
            return w;
        }
        //----
        public static cuiTexturedWindow makeTexturedWindow(cuiWindow parent, Texture2D texture, String name = "")
        {
            cuiTexturedWindow w = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
            {
                // The cast to Texture selects the subclass overload that takes a texture object
                // instead of a path.
                w = cuiTexturedWindow_Unity.makeTexturedWindow_Unity(parent, (Texture)texture, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                w = cuiTexturedWindow_Unity3D.makeTexturedWindow_Unity3D(parent, (Texture)texture, name);
            }
            return w;
        }
        //-----
        public virtual void setTexturePath(String path)
        {
            // Goes through the base class's setResourcePath rather than assigning ResourcePath
            // directly as the TexturePath setter does.
            this.setResourcePath(path);
        }
        //-----
        public virtual void setTexture(Texture texture)
        {
            // Does nothing at this level, so the texture is ignored unless a subclass overrides
            // this method.
            return;
        }
        //-----
        //-------------------
        protected void distributeOnChangeTexture()
        {
            // The event is null when nobody has subscribed, so the check avoids a
            // NullReferenceException.
            if (this.OnChangeTexture != null) this.OnChangeTexture();
        }
        
        //---------------
        public virtual Vector2i getRenderSize()
        {
            // By default the render size is just the window size; subclasses may report another
            // size through the override.
            return this.Size;
        }
        public virtual Boolean FlipHor
        {
            get
            {
                return this.flipHor;
            }
            set
            {
                this.flipHor = value;
                // Listeners are notified on every assignment, even when the value is unchanged.
                this.distributeOnChangeTexture();
            }
        }
        //--
        public virtual Boolean FlipVert
        {
            get
            {
                return this.flipVert;
            }
            set
            {
                this.flipVert = value;
                this.distributeOnChangeTexture();
            }
        }
        //---
        public virtual FitStyle Fit
        {
            get
            {
                return this.fit;
            }
            set
            {
                this.fit = value;
            }
        }
        public float AlphaBlend
        {
            get
            {
                return this.alphaBlend;
            }
            set
            {
                // Only a real change is stored and announced, so setting the same value again
                // raises nothing.
                if (this.alphaBlend != value)
                {
                    this.alphaBlend = value;
                    // For example, setting 0.5 switches enableAlpha on, and setting 1 afterwards
                    // leaves it on; only the EnableAlpha setter turns it off.
                    if (this.alphaBlend < 1f)
                    {
                        this.enableAlpha = true;
                    }
                    if (this.OnAlphaBlend != null) this.OnAlphaBlend(this);
                }
            }
        }
        public Boolean EnableAlpha
        {
            get
            {
                return this.enableAlpha;
            }
            set
            {
                if (this.enableAlpha != value)
                {
                    this.enableAlpha = value;
                    // Listeners hear the new flag before the resource path is reapplied.
                    if (this.OnAlphaBlend != null) this.OnAlphaBlend(this);
                    // Reapplying the path lets the texture load again under the new alpha setting;
                    // a null or empty path is skipped.
                    if (ResourcePath != null && ResourcePath != String.Empty)
                    {
                        this.applyResourcePath(this.ResourcePath);
                    }
                }
            }
        }
        //---
        public String TexturePath
        {
            get
            {
                return this.ResourcePath;
            }
            set
            {
                // Assigns ResourcePath directly, without the setResourcePath call that
                // setTexturePath makes.
                this.ResourcePath = value;
            }
        }
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> atts = base.getWindowDataAttributes();
            // The fit attribute is built by the factory helper, while the other settings use
            // literal keys that match the cases in setWindowDataAttributes.
            atts.Add(cuiFactory.makeFitStyleAttr(this.Fit.ToString()));
            atts.Add(new cuiAttributePair("FlipHorizontal", this.FlipHor.ToString()));
            atts.Add(new cuiAttributePair("FlipVertical", this.FlipVert.ToString()));
            // float.ToString and the float.Parse used when reading both follow the current
            // culture, so the text round-trips on the same machine.
            atts.Add(new cuiAttributePair("AlphaBlend", this.AlphaBlend.ToString()));
            atts.Add(new cuiAttributePair("EnableAlpha", this.EnableAlpha.ToString()));
            return atts;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            // Base attributes are applied first, and the keys handled here are then set on top of
            // them.
            base.setWindowDataAttributes(attributes);
            cuiAttributePair att;
            
            // Attributes are applied in list order through the property setters, so a repeated key
            // ends with its last value and each setter still raises its events; unknown keys are
            // ignored.
            for (int i = 0; i < attributes.Count; i++)
            {
                att = attributes[i];
                switch (att.Key)
                {
                    case "TexturePath":
                        this.ResourcePath = att.Value;
                        break;
                    case "AlphaBlend":
                        // A malformed number throws a FormatException, which stops the remaining
                        // attributes from being applied.
                        this.AlphaBlend = float.Parse(att.Value);
                        break;
                    case "EnableAlpha":
                        this.EnableAlpha = Boolean.Parse(att.Value);
                        break;
                    case "FitStyle":
                        // Names are matched without regard to case, and an unknown name throws an
                        // ArgumentException.
                        this.Fit = (FitStyle)Enum.Parse(typeof(FitStyle), att.Value, true);
                        break;
                    case "FlipHorizontal":
                        this.FlipHor = cuiFactory.parseBool(att.Value);
                        break;
                    case "FlipVertical":
                        this.FlipVert = cuiFactory.parseBool(att.Value);
                        break;
                }
            }
        }
              
    }
}
