/*
 * Holds one serializable layout page: XML-bound paths for a layout file and two text sources, plus
 * runtime objects built from them on first use. Reading TopWindow, MainTextManager or
 * EtcTextManager triggers loading when the backing field is null. loadTopWindow loads both text
 * managers, reads the layout into a top window, runs the loadUI hook and then raises OnLoadUI. The
 * window and managers live in private fields shared by the load and destroy methods, which
 * destroy, Dispose and the finalizer release. Changing LayoutPath drops the current window so the
 * next access rebuilds it from the new path.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Castle.Layouts
{
    /// <summary>
    /// 
    /// ▼ なるべくこのクラスや、派生クラスにゲームロジックに関わる処理を書くことが望ましい
    ///     (クエストシナリオ、ショップのメニュー、etcのメニュー等）
    /// 
    /// </summary>
    public class LayoutModelBase : iGloballyUniqueID, LayoutModelReadonly, LayoutModel, IDisposable
    {
        /// <summary>
        /// Signature of OnLoadUI; the sender is the model whose window has just finished loading.
        /// </summary>
        public delegate void LayoutModelBaseDel(LayoutModel sender);

        // Artificial Components
        private cuiWindow topWindow;
        private dtSourceManager mainTextManager;
        private dtSourceManager etcTextManager;
        
        // XML components
        protected string uid = string.Empty;
        private string layoutPath = string.Empty;
        private string mainTextPath = string.Empty;
        private string etcTextPath = string.Empty;

        public event LayoutModelBaseDel OnLoadUI;

        public LayoutModelBase()
        {
        }

        /// <summary>
        /// The finalizer reuses Dispose, so a model that was never disposed still runs destroy when
        /// it is collected.
        /// </summary>
        ~LayoutModelBase()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            this.destroy();
        }

        /// <summary>
        /// Tears down the window first, then the text managers; both steps skip parts that are
        /// already null, so repeated calls are harmless.
        /// </summary>
        public void destroy()
        {
            this.destroyTopWindow();
            this.unloadTextSource();
        }

        public bool IsLoaded
        {
            get { return (topWindow != null); }
        }

        [XmlIgnore]
        public cuiWindow TopWindow
        {
            get
            {
                if (topWindow == null)
                {
                    loadTopWindow();
                }

                return topWindow;
            }
        }

        /// <summary>
        /// Does nothing when a window already exists. Text is loaded before the layout so loadUI
        /// overrides and OnLoadUI handlers can use both managers. An exception from any step is
        /// logged and swallowed; if loadUI throws, topWindow is already set and OnLoadUI is not
        /// raised.
        /// </summary>
        public void loadTopWindow()
        {
            if (topWindow == null)
            {
                try
                {
                    loadTextSource();

                    cuiLayoutReader_XML creader = new cuiLayoutReader_XML();
                    creader.loadFromResource(this.LayoutPath, null);

                    topWindow = creader.getTopWindow();

                    loadUI();

                    if (OnLoadUI != null)
                    {
                        OnLoadUI(this);
                    }
                }
                catch (Exception e)
                {
					UnityEngine.Debug.LogError("CyleTia.Page Exception: " + e.Message + " \n" + e.StackTrace);
				}
            }
        }

        /// <summary>
        /// every Page has a globally unique identifier
        /// </summary>
        [XmlAttribute]
        public string UID
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// Replaces UID with a fresh random GUID in its hyphenated 36-character text form.
        /// </summary>
        public void generateGUID()
        {
            UID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Hook for derived classes, called after topWindow is assigned and before OnLoadUI fires;
        /// the base version does nothing.
        /// </summary>
        protected virtual void loadUI()
        {
        }

        public void destroyTopWindow()
        {
            if (topWindow != null)
            {
                topWindow.destroy();
                topWindow = null;
            }
        }

        public string LayoutPath
        {
            // Normalizes backslashes to forward slashes and writes the result back, so
            // "ui\\shop.xml" is stored and returned as "ui/shop.xml".
            get { return layoutPath = layoutPath.Replace("\\", "/"); }
            // Only a changed path destroys the loaded window, after which the next TopWindow read
            // rebuilds it; assigning the same value keeps the current window.
            set
            {
                if (layoutPath != value)
                {
                    layoutPath = value;

                    if (topWindow != null)
                    {
                        topWindow.destroy();
                    }
                    topWindow = null;
                }
            }
        }

        [XmlElement("MainTextPath")]
        public string MainTextPath
        {
            // Same slash normalization as LayoutPath. Setting a new path does not reload an
            // existing main manager; call unloadTextSource first for the change to take effect.
            get { return mainTextPath = mainTextPath.Replace("\\", "/"); }
            set
            {
                mainTextPath = value;
            }
        }

        [XmlElement("EtcTextPath")]
        public string EtcTextPath
        {
            get { return etcTextPath = etcTextPath.Replace("\\", "/"); }
            set { etcTextPath = value; }
        }

        /// <summary>
        /// text belonging to the actual game, files that could/should be user interchangeable
        /// </summary>
        [XmlIgnore]
        public dtSourceManager MainTextManager
        {
            get
            {
                if (mainTextManager == null)
                {
                    loadTextSource();
                }

                return mainTextManager;
            }
        }

        /// <summary>
        /// text that doesn't correspond strongly to the main game, i.e. menu text, miscellaneous suplemental
        /// </summary>
        [XmlIgnore]
        public dtSourceManager EtcTextManager
        {
            get
            {
                if (etcTextManager == null)
                {
                    loadTextSource();
                }

                return etcTextManager;
            }
        }

        /// <summary>
        /// Creates whichever of the two managers is still null, so calling it from either getter
        /// fills both. Each manager is linked to the shared dtManager before it reads its source
        /// file.
        /// </summary>
        public void loadTextSource()
        {
            if (etcTextManager == null)
            {
                dtReader_CSharpXML reader = new dtReader_CSharpXML();
                reader.loadFromResource(EtcTextPath);

                etcTextManager = new dtSourceManager();
                etcTextManager.linkManager(dtManager.getDTManager());
                etcTextManager.readSourceFile(reader);
            }

            if (mainTextManager == null)
            {
                dtReader_CSharpXML reader = new dtReader_CSharpXML();
                reader.loadFromResource(MainTextPath);

                mainTextManager = new dtSourceManager();
                mainTextManager.linkManager(dtManager.getDTManager());
                mainTextManager.readSourceFile(reader);
            }
        }

        /// <summary>
        /// Destroys both managers and clears the fields, so the next getter access or loadTopWindow
        /// call reloads them from the current paths.
        /// </summary>
        public void unloadTextSource()
        {
            if (etcTextManager != null)
            {
                etcTextManager.destroy();
            }

            if (mainTextManager != null)
            {
                mainTextManager.destroy();
            }

            etcTextManager = null;
            mainTextManager = null;
        }
    }
}
