/*
 * Adapts a layout model to the widget system: the widget owns one LayoutModelBase and forwards
 * layout and text paths, text managers, top window, loaded state, text loading and disposal to it.
 * Its constructor hooks the model's UI-load event, so when the model raises it, control passes
 * through _loadUI into the virtual loadUI that subclasses override. The widget reports itself as
 * its only view and the model's top window as its only top window. It also keeps default layout
 * and text paths, plus a container reference for layout containment, in its own fields.
 */
using System;
using System.Collections.Generic;
using CyleTia.Widgets;
using Castle;
using Castle.Units;
using System.Xml.Serialization;
using CyleTia.ParameterValues;
using Castle.Layouts;
using Castle.Generics;

using CyleTia.Events;
using CyleTia.Guide;

namespace CyleTia.Widgets
{
	/// <summary>
	/// A non-specific layout widget that uses layout XML path and text XML path that can be easily assigned
	/// </summary>
	[XmlTypeAttribute("CyleTia.Widgets.LayoutWidget")]
	public class LayoutWidget : Widget, TemplatableLayout, WidgetWithViews
	{
		/// <summary>
		/// Stays null until a container assigns itself through LayoutContainer.
		/// </summary>
		iLayoutContainer layoutContainer = null;
		string defaultLayout = "BookEditor/Resources/Layouts/Widgets/LayoutWidget/LayoutWidget.xml";
		string defaultMainText = "$Project_DefaultPageMainText";
		string defaultEtcText = "$Project_DefaultPageEtcText";
        /// <summary>
        /// Created once per widget and never replaced, so every forwarding member below reads and
        /// writes this same instance.
        /// </summary>
        LayoutModelBase layout = new LayoutModelBase();
        
		#region widgets.layout functions
		/// <summary>
		/// Default Constructor
		/// </summary>
		public LayoutWidget()
		{
            // Subscribed in the constructor so the hook exists before any load the model performs;
            // the handler lives as long as the owned model.
            layout.OnLoadUI += new LayoutModelBase.LayoutModelBaseDel(_loadUI);
		}
        #endregion widgets.layout functions
		
		/// <summary>
		/// Empty by default; override it to build UI once the model signals that its UI has loaded.
		/// </summary>
		protected virtual void loadUI() {

        }

        // start
        public override void start()
        {
            base.start();
        }

        // layout stuff

        [XmlIgnore()]
        public IList<cuiWindow> TopWindows { get {
                // A new single-item list is built on each read, so changing the returned list does
                // not change the widget.
                return new List<cuiWindow>() { TopWindow };
            } }

        [XmlIgnore()]
        public IList<LayoutModel> Views { get {
                // The widget itself is listed as the sole view, so callers walking Views get this
                // object back.
                List<LayoutModel> result = new List<LayoutModel>() { this };
                return result;
            } }

		[XmlIgnore()]
		public string DefaultLayout { get {
				return defaultLayout;
			} set {
				defaultLayout = value;
			} }

		[XmlIgnore()]
		public string DefaultMainText { get {
				return defaultMainText;
			} set {
				defaultMainText = value;
			} }

		[XmlIgnore()]
		public string DefaultEtcText { get {
				return defaultEtcText;
			} set {
				defaultEtcText = value;
			} }
			
        [XmlIgnore()]
        public cuiWindow TopWindow
        {
            get
            {
                return layout.TopWindow;
            }
        }

        [XmlIgnore()]
        public bool IsLoaded
        {
            get{return layout.IsLoaded;}
        }

		[Castle.Serialization.Attribute("EditorHide", "", (Type)null)]
        public string LayoutPath
        {
            // The path is stored in the owned model rather than in a field here, so serializing
            // this property reads and writes the model's value.
            get { return layout.LayoutPath; }
            set { layout.LayoutPath = value; }
        }

		[Castle.Serialization.Attribute("EditorHide", "", (Type)null)]
        public string MainTextPath
        {
            get { return layout.MainTextPath; }
            set { layout.MainTextPath = value; }
        }

		[Castle.Serialization.Attribute("EditorHide", "", (Type)null)]
        public string EtcTextPath
        {
            get { return layout.EtcTextPath; }
            set { layout.EtcTextPath = value; }
        }

        [XmlIgnore()]
        public dtSourceManager MainTextManager { get { return layout.MainTextManager; } }

        [XmlIgnore()]
        public dtSourceManager EtcTextManager { get { return layout.EtcTextManager; } }

        /// <summary>
        /// Call this when you no longer need it
        /// </summary>
        public override void Dispose()
        {
            layout.Dispose();
        }

        /// <summary>
        /// Destoys the top window associated with this Page
        /// </summary>
        public void destroyTopWindow()
        {
            layout.destroyTopWindow();
        }

        /// <summary>
        /// Destoys the top window associated with this Page
        /// </summary>
        public void destroyTopWindows()
        {
            // Routes to the same single-window destroy as destroyTopWindow, since TopWindows only
            // ever holds TopWindow.
            layout.destroyTopWindow();
        }

        /// <summary>
        /// Loads all text source for this page as defined by the template
        /// </summary>
        public virtual void loadTextSource()
        {
            layout.loadTextSource();
        }

        /// <summary>
        /// UnLoads all text source for this page as defined by the template
        /// </summary>
        public virtual void unloadTextSource()
        {
            layout.unloadTextSource();
        }

        /// <summary>
        /// Adapter matching the model's delegate signature; the sender argument is ignored and the
        /// call goes to the overridable loadUI.
        /// </summary>
        private void _loadUI(LayoutModel sender)
        {
            loadUI();
        }

        #region iLayoutContainedObject helper properties

        [XmlIgnore()]
        public iLayoutContainer LayoutContainer
        {
            get
            {
            	return layoutContainer;
            }
            set
            {
            	layoutContainer = value;
            }
        }
        
        [XmlIgnore()]
        public Int32 LayoutContainerXMLParent
        {
            get { return 4; }
        }
        
        [XmlIgnore()]
        public System.Type LayoutContainerType
        {
            get { return typeof(ContainerModel); }
        }

        #endregion
    }
}
