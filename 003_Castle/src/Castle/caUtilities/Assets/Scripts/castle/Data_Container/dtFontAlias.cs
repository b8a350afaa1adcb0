/*
 * Holds a font that keeps only another font's uid and serves every font attribute by looking that
 * uid up in its manager on each access. Getters first call isValid, which walks the alias chain,
 * then forward to the resolved font; if resolution fails they return fixed defaults. Property
 * setters write through to the resolved font, so an alias never stores attribute values of its
 * own. Changing the target moves the subscription to its OnAttributeChange, and those changes are
 * re-raised from the alias.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Castle
{
    public class dtFontAlias
        : dtManagedObject, dtAliasable, dtFontInterface
    {
        public event FontDelegate OnAttributeChange;

        /// <summary>
        /// Registers with the manager only when one is given. The constructor is protected, so
        /// instances come from makeFontAlias.
        /// </summary>
        protected dtFontAlias(dtManager manager, string uid)
            : base(manager, uid)
        {
            if (manager != null)
            {
                manager.addFont(this);
            }
        }

        /// <summary>
        /// Only the target's uid is stored, never a reference, so each read resolves through
        /// Manager and sees whatever font is currently registered under that uid.
        /// </summary>
        protected string aliasedFont = string.Empty;

        /// <summary>
        /// The target's uid is taken here. Because the constructor has already registered the
        /// alias, setFontAlias runs on a registered object.
        /// </summary>
        public static dtFontAlias makeFontAlias(dtManager manager,
                                                string uid,
                                                dtFontInterface aliasedFont)
        {
            dtFontAlias ret = new dtFontAlias(manager, uid);
            ret.setFontAlias(aliasedFont.getUID());
            return ret;
        }

        public static dtFontAlias makeFontAlias(dtManager manager,
                                                string uid,
                                                string aliasedFont)
        {
            dtFontAlias ret = new dtFontAlias(manager, uid);
            ret.setFontAlias(aliasedFont);
            return ret;
        }

        public string getFontPath()
        {
            // isValid checks the whole chain, so a missing link or a cycle yields an empty path
            // rather than a partial lookup.
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getFontPath();
            }
            return string.Empty;
        }
        public float getSize()
        {
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getSize();
            }
            // Size falls back to 0 when the alias cannot be resolved.
            return 0;
        }
        public string getFontColor()
        {
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getFontColor();
            }
            return string.Empty;
        }
        public string getStyle()
        {
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getStyle();
            }
            // Unlike path and color, style, vertical and horizontal alignment fall back to fixed
            // values ("normal", "upper", "left") rather than empty strings.
            return "normal";
        }
        public string getVertAlign()
        {
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getVertAlign();
            }
            return "upper";
        }
        public string getHorAlign()
        {
            if (isValid())
            {
                var aliased = AliasedFont;
                if (aliased != null)
                    return aliased.getHorAlign();
            }
            return "left";
        }

        /// <summary>
        /// Set only while isValid runs. If the chain loops back, for example A aliases B and B
        /// aliases A, the inner call on A sees the flag and returns false, so the cycle reports
        /// invalid instead of recursing without end.
        /// </summary>
        private bool recursedAlias;
        public bool isValid()
        {
            if (recursedAlias)
            {
                return false;
            }
            recursedAlias = true;
            bool ret = false;
            if (Manager != null)
            {
                // Example: this alias targets "B"; the manager returns B and B.isValid() is true,
                // so the result is true.
                dtFontInterface dft = Manager.getFont(aliasedFont);
                if (dft != null && dft.isValid())
                {
                    ret = true;
                }
            }
            // Cleared before returning so that the next call starts a fresh walk.
            recursedAlias = false;
            return ret;
        }
        /// <summary>
        /// Unsubscribes from the old target before the uid changes, then subscribes to the new one.
        /// If the new uid is not yet registered, no subscription is made, and this method does not
        /// add one later.
        /// </summary>
        public void setFontAlias(string alias)
        {
            dtFontInterface odt = AliasedFont;
            if (odt != null)
            {
                odt.OnAttributeChange -= onAliasChange;
            }
            aliasedFont = alias;
            odt = AliasedFont;
            if (odt != null)
            {
                odt.OnAttributeChange += onAliasChange;
            }
        }

        //got to be a way faster way to do this
        public string FontPath
        {
            get
            {
                return getFontPath();
            }
            set
            {
                AliasedFont.FontPath = value;
            }
        }
        public float FontSize
        {
            get
            {
                return getSize();
            }
            set
            {
                AliasedFont.FontSize = value;
            }
        }
        public string FontColor
        {
            get
            {
                return getFontColor();
            }
            set
            {
                AliasedFont.FontColor = value;
            }
        }
        public string FontStyle
        {
            get
            {
                return getStyle();
            }
            set
            {
                AliasedFont.FontStyle = value;
            }
        }
        public string FontVertAlign
        {
            get
            {
                return getVertAlign();
            }
            set
            {
                AliasedFont.FontVertAlign = value;
            }
        }
        public string FontHorAlign
        {
            get
            {
                return getHorAlign();
            }
            set
            {
                AliasedFont.FontHorAlign = value;
            }
        }

        /// <summary>
        /// Resolved on every access. Returns null when there is no manager or the uid is unknown to
        /// it.
        /// </summary>
        public dtFontInterface AliasedFont
        {
            get
            {
                if (Manager != null)
                {
                    return Manager.getFont(aliasedFont);
                }
                return null;
            }
            set
            {
                dtFontInterface odt = Manager.getFont(aliasedFont);

                if (odt != null)
                {
                    odt.OnAttributeChange -= onAliasChange;
                }

                // Only the uid of the assigned font is kept, as in setFontAlias.
                aliasedFont = value.getUID();

                odt = Manager.getFont(aliasedFont);

                if (odt != null)
                {
                    odt.OnAttributeChange += onAliasChange;
                }
            }
        }
        
        public GUIStyle UnityStyle
        {
            get
            {
                return AliasedFont.UnityStyle;
            }
        }

        #region logic

        /// <summary>
        /// The field is cleared before removeFont is called and the new manager is set afterwards.
        /// Passing null leaves the alias unregistered, and isLocal then returns true.
        /// </summary>
        public void setManager(dtManager mgr)
        {
            dtManager tempManager = manager;
            manager = null;
            if (tempManager != null)
            {
                tempManager.removeFont(this);
            }
            manager = mgr;
            if (manager != null)
            {
                manager.addFont(this);
            }
        }

        #endregion logic

        #region conversions

        /// <summary>
        /// The snapshot records the two uids only, not the resolved attributes.
        /// </summary>
        public virtual dtFontAliasData getFontAliasData()
        {
            return new dtFontAliasData()
                 {
                     _uid          = UID
                   , _aliasedFont  = aliasedFont
                 };
        }

        public bool isLocal()
        {
            return Manager == null;
        }

        #endregion conversions

        #region actions
        
        /// <summary>
        /// Ignores its argument and raises with this as the sender, so listeners on the alias
        /// receive the alias rather than the target.
        /// </summary>
        protected void onAliasChange(dtFontInterface font)
        {
            if (OnAttributeChange != null)
            {
                OnAttributeChange(this);
            }
        }

        #endregion actions

        #region interface_requirements

        /// <summary>
        /// Explicit interface member that forwards to the inherited getUID.
        /// </summary>
        string dtFontInterface.getUID()
        {
            return getUID();
        }

        dtManager dtFontInterface.Manager
        {
            get { return Manager; }
        }

        #endregion interface_requirements
    }
}
