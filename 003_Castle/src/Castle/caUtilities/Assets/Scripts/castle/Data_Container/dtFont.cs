/*
 * Holds a font's settings as strings plus a float size, keeps the font registered with its
 * dtManager, and builds a matching Unity GUIStyle through dtFactory. Each property setter raises
 * OnAttributeChange only when the value actually changes, and the constructor subscribes
 * updateUnityStyle to it, so an existing style is rebuilt after each change. The style is first
 * built lazily by UnityStyle, and getFontData copies the settings into a dtFontData record.
 */
using Castle.Utilities;
using System;
using System.Xml.Serialization;
using UnityEngine;


namespace Castle
{
    public class dtFont
        : dtManagedObject, dtAliasable, dtFontInterface
    {
        /// <summary>
        /// Handlers run synchronously inside the setter, after the new value is stored.
        /// </summary>
        public event FontDelegate OnAttributeChange;

        #region vars
        protected float fontSize;

        protected string fontPath = string.Empty;
        protected string fontColor = string.Empty;
        protected string style = "normal";
        protected string vertAlign = "upper";
        protected string horAlign = "left";

        /// <summary>
        /// Null until first read through UnityStyle, and again whenever makeGUIStyle throws.
        /// </summary>
        private GUIStyle unityStyle;
        #endregion vars

        #region static_creation
        //default font with all the default text values
        public static dtFont makeFont(dtManager manager,
                                      string uid)
        {
            // Empty path and color, size 0, normal style and upper-left alignment.
            dtFont ret = new dtFont(
                manager,
                uid,
                string.Empty,
                string.Empty,
                (float)0.0,
                "normal",
                "upper",
                "left"
                );

            return ret;
        }

        /// <summary>
        /// Empty style or alignment arguments, which are the defaults here, leave the fields at
        /// normal, upper and left.
        /// </summary>
        public static dtFont makeFont(dtManager manager,
                                      string uid,
                                      string fontPath,
                                      string fontColor,
                                      float fontSize,
                                      string style = "",
                                      string vAlign = "",
                                      string hAlign = "")
        {
            dtFont ret = new dtFont(manager,
                                    uid,
                                    fontPath,
                                    fontColor,
                                    fontSize,
                                    style,
                                    vAlign,
                                    hAlign);

            return ret;
        }
        #endregion static_creation

        #region constructor
        protected dtFont(dtManager manager,
                         string uid,
                         string fontPath = "",
                         string fontColor = "",
                         float fontSize = 0,
                         string style = "normal",
                         string vAlign = "upper",
                         string hAlign = "left")
            : base(manager, uid)
        {
            // The base constructor has already assigned UID through the override below, so with a
            // manager and a non-empty uid, removeFont and addFont have run there before this
            // addFont.
            if (manager != null)
            {
                manager.addFont(this);
            }

            // These assignments raise OnAttributeChange before updateUnityStyle is subscribed, so
            // no style is built during construction.
            FontPath = fontPath;
            FontColor = fontColor;
            FontSize = fontSize;

            // An empty string keeps the field initializer's value instead of storing "".
            if (style != string.Empty)
            {
                FontStyle = style;
            }
            if (vAlign != string.Empty)
            {
                FontVertAlign = vAlign;
            }
            if (hAlign != string.Empty)
            {
                FontHorAlign = hAlign;
            }
            OnAttributeChange += new FontDelegate(updateUnityStyle);
        }

        #endregion constructor

        #region getters

        public string getFontPath()
        {
            return fontPath;
        }
        public float getSize()
        {
            return fontSize;
        }
        public string getFontColor()
        {
            return fontColor;
        }
        public string getStyle()
        {
            return style;
        }
        public string getVertAlign()
        {
            return vertAlign;
        }
        public string getHorAlign()
        {
            return horAlign;
        }

        #endregion getters

        #region setters

        public void setFontPath(string path)
        {
            FontPath = path;
        }

        public void setSize(float size)
        {
            FontSize = size;
        }

        public void setFontColor(string fcolor)
        {
            FontColor = fcolor;
        }

        public void setStyle(string fstyle)
        {
            FontStyle = fstyle;
        }

        public void setVertAlign(string valign)
        {
            FontVertAlign = valign;
        }

        public void setHorAlign(string halign)
        {
            FontHorAlign = halign;
        }

        #endregion setters

        #region properties

        /// <summary>
        /// The value is compared before it is stored, so setting the same value again raises no
        /// event and causes no style rebuild; the other property setters follow the same rule.
        /// </summary>
        public string FontPath
        {
            get
            {
                return fontPath;
            }
            set
            {
                if (fontPath != value)
                {
                    fontPath = value;
                    sendChangeEvent();
                }
            }
        }

        /// <summary>
        /// Uses exact float comparison, so any different value, however small the difference,
        /// raises the event.
        /// </summary>
        public float FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    sendChangeEvent();
                }
            }
        }

        public string FontColor
        {
            get
            {
                return fontColor;
            }
            set
            {
                if (fontColor != value)
                {
                    fontColor = value;
                    sendChangeEvent();
                }
            }
        }

        public string FontStyle
        {
            get
            {
                return style;
            }
            set
            {
                if (style != value)
                {
                    style = value;
                    sendChangeEvent();
                }
            }
        }

        public string FontVertAlign
        {
            get
            {
                return vertAlign;
            }
            set
            {
                if (vertAlign != value)
                {
                    vertAlign = value;
                    sendChangeEvent();
                }
            }
        }

        public string FontHorAlign
        {
            get
            {
                return horAlign;
            }
            set
            {
                if (horAlign != value)
                {
                    horAlign = value;
                    sendChangeEvent();
                }
            }
        }

        /// <summary>
        /// Removes the font from the manager while uid still holds the old value and adds it back
        /// after the new one is stored, so the manager's registration follows the rename.
        /// </summary>
        public override string UID
        {
            get
            {
                return uid;
            }
            set
            {
                if (value != uid)
                {
                    if (manager != null)
                    {
                        manager.removeFont(this);
                    }
                    uid = value;
                    if (manager != null)
                    {
                        manager.addFont(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the style on first read; if building throws, this returns null and tries again on
        /// the next read.
        /// </summary>
        public GUIStyle UnityStyle
        {
            get
            {
                if (unityStyle == null)
                {
                    updateUnityStyle();
                }
                return unityStyle;
            }
        }

        #endregion properties

        #region logic

        /// <summary>
        /// The argument exists only to match FontDelegate and is ignored; any exception from
        /// makeGUIStyle is swallowed and leaves unityStyle null.
        /// </summary>
        protected void updateUnityStyle(dtFontInterface a = null)
        {
            try
            {
                unityStyle = dtFactory.makeGUIStyle(this);
            }
            catch (Exception)
            {
                unityStyle = null;
            }
        }

        /// <summary>
        /// manager is cleared before removeFont runs on the old manager, so during that call the
        /// font already reports isLocal() true and Manager null; the new manager, if there is one,
        /// then gets addFont.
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

        public bool isValid()
        {
            return true;
        }

        #endregion logic

        #region conversions

        /// <summary>
        /// Reads through the properties, so the record holds the current values, including the uid.
        /// </summary>
        public virtual dtFontData getFontData()
        {
            return new dtFontData()
                 {
                     _uid    = UID
                   , _file   = FontPath
                   , _size   = FontSize
                   , _color  = FontColor
                   , _style  = FontStyle
                   , _vAlign = FontVertAlign
                   , _hAlign = FontHorAlign
                 };
        }

        public bool isLocal()
        {
            return Manager == null;
        }

        #endregion conversions
    
        #region actions
        /// <summary>
        /// The null check matters because invoking an event with no subscribers throws
        /// NullReferenceException.
        /// </summary>
        protected void sendChangeEvent()
        {
            if (OnAttributeChange != null)
            {
                OnAttributeChange(this);
            }
        }
        #endregion actions

        #region interface_requirements

        /// <summary>
        /// These explicit interface members forward to getUID and Manager inherited from
        /// dtManagedObject.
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
