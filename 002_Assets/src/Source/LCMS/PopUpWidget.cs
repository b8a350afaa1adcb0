/*
 * Implements a popup widget that wraps a LayoutModelBase holding its top window, text paths and
 * text managers, and forwards the layout interface members to it. On its first call, start records
 * the original geometry of the window and of every text label and builds the animation objects;
 * each call also sets the window's visibility from isShowing and replaces the PopUpController.
 * Show and Hide run animations that grow the window into place from a small box to its right, or
 * shrink it back out. With showOnce set, a popup that has been shown and then hidden ignores later
 * Show calls. Dispose releases the controller, then the layout, then the base widget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using Castle;
using Castle.Layouts;
using Castle.Generics;
using Castle.Units;
using Castle.CyleTia.Data.Comparison;

namespace CyleTia.Widgets
{
    [XmlTypeAttribute("CyleTia.Widgets.PopUpWidget")]
    public class PopUpWidget : Widget, iPopupWidget, LayoutModel, iLayoutContainedObject, WidgetWithViews
    {
        /// <summary>
        /// Rebuilt on every start and disposed in Dispose; it is kept out of the XML.
        /// </summary>
        [XmlIgnoreAttribute]
        public PopUpController Controller;
        /// <summary>
        /// Works with shown: after a showOnce popup has been shown and hidden, Show returns at
        /// once.
        /// </summary>
        public bool showOnce = true;
        public bool shown = false;
        public bool DismissOnlyIfVisible;

        public bool isShowing;
        /// <summary>
        /// Limits the geometry capture and animation setup in start to its first call.
        /// </summary>
        bool first = true;

        /// <summary>
        /// True only for a showOnce popup that is not showing and has been hidden at least once
        /// after showing.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool isDone { get { return isShowing == false && showOnce == true && shown == true; } }

        /// <summary>
        /// Window geometry from the first start, used as the fully open end of every animation.
        /// </summary>
        private Vector2f origSize;
        private Vector2f origPos;

        /// <summary>
        /// Index-aligned with labels and animTexts.
        /// </summary>
        List<Vector2i> origSizeLabels = new List<Vector2i>();
        List<Vector2i> origPosLabels = new List<Vector2i>();

        public enum EventFireType { AND, OR }

        public EventFireType ShowEventFireType = EventFireType.AND;
        public EventFireType HideEventFireType = EventFireType.AND;

        protected List<ObservableEventPathObject> showEventPaths = new List<ObservableEventPathObject>();
        protected List<ObservableEventPathObject> hideEventPaths = new List<ObservableEventPathObject>();

        protected string observedEventPath = string.Empty;
        protected ObservableEventPathObject dismissEventPath = new ObservableEventPathObject();

        public float Timer_BlockForSec;
        public float Hide_BlockForSec;

        #region Animation
        /// <summary>
        /// animBox moves the top window; animTexts holds one animation per label, matched by index.
        /// </summary>
        cuiStylerAnimation animBox;
        List<cuiStylerAnimation> animTexts = new List<cuiStylerAnimation>();
        List<cuiTextControl> labels = new List<cuiTextControl>();

        protected virtual void loadUI(Castle.Layouts.LayoutModel sender)
        {
        }

        /// <summary>
        /// Later calls skip the capture, so the recorded geometry stays the one from the first
        /// call.
        /// </summary>
        public override void start()
        {
            base.start();

            TopWindow.Show = isShowing;

            if (first)
            {
                first = false;

                // Labels are collected only once, so labels added to the window afterwards are not
                // animated.
                labels = TopWindow.getAllSubWindowsByType<cuiTextControl>();

                animBox = new cuiStylerAnimation();
                animBox.Speed = 5.0f;

                animTexts.Clear();
                for (int a = 0; a < labels.Count; a++)
                {
                    animTexts.Add(new cuiStylerAnimation());
                    animTexts[a].Target = labels[a];
                    animTexts[a].Speed = 5.0f;

                    origPosLabels.Add(labels[a].Pos);
                    origSizeLabels.Add(labels[a].Size);
                }

                origPos = TopWindow.RelativePos;
                origSize = TopWindow.RelativeSize;
            }

            // Disposing the previous controller first means repeated start calls leave only one
            // controller alive.
            if (Controller != null) { Controller.Dispose(); Controller = null; }
            Controller = new PopUpController(this);
        }

        void OnTopWindowShow(cuiWindow sender, bool show)
        {
            if (show) Show();
            else Hide();

        }
        /// <summary>
        /// If the window is already visible, this only sets isShowing and does not replay the
        /// animation.
        /// </summary>
        public void Show()
        {
            if (showOnce == true && shown == true) { return; }

            isShowing = true;
            if (TopWindow.Show == false) AnimateShow();
        }

        public void Hide()
        {
            // AnimateHide reads isShowing to set shown, so the flag must be cleared after the
            // call; clearing it first would leave shown false and let a showOnce popup open again.
            AnimateHide(); // show is hanaged inside animation class after animation finishes
            isShowing = false;
        }

        [XmlArrayItemAttribute("ObservableEventPathObject")]
        [XmlArrayAttribute("ShowEventPaths")]
        public List<ObservableEventPathObject> ShowEventPaths { get { return showEventPaths; } set { showEventPaths = value; } }
        [XmlArrayAttribute("HideEventPaths")]
        [XmlArrayItemAttribute("ObservableEventPathObject")]
        public List<ObservableEventPathObject> HideEventPaths { get { return hideEventPaths; } set { hideEventPaths = value; } }
        public string ObservedEventPath { get { return observedEventPath; } set { observedEventPath = value; } }
        public ObservableEventPathObject DismissEventPath { get { return dismissEventPath; } set { dismissEventPath = value; } }

        /// <summary>
        /// The box starts 0.188 to the right of its original position at size 0.01 by 0.01 and
        /// eases to its original position and size. Each label gets two keys with the same geometry
        /// that differ only in the flag, false at time 0 and true at time 1.
        /// </summary>
        void AnimateShow()
        {
            animBox.clearAllKeys();
            animBox.Target = TopWindow;
            animBox.Speed = 5.0f;

            animBox.addRelativeKey(0.0f, true, origPos + new Vector2f(0.188, 0.0), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.CUBIC);
            animBox.addRelativeKey(1.0f, true, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.CUBIC);
            animBox.apply();

            for (int a = 0; a < animTexts.Count; a++)
            {
                animTexts[a].clearAllKeys();
                animTexts[a].Target = labels[a];
                animTexts[a].Speed = 5.0f;
                animTexts[a].addKey(0.0f, false, origPosLabels[a], origSizeLabels[a], cuiWindowAnimation.AnimationKey.MODE.CUBIC);
                animTexts[a].addKey(1.0f, true, origPosLabels[a], origSizeLabels[a], cuiWindowAnimation.AnimationKey.MODE.CUBIC);
                animTexts[a].apply();
            }
        }
        /// <summary>
        /// Marks the popup as shown before Hide clears isShowing, which is what makes showOnce and
        /// isDone work.
        /// </summary>
        void AnimateHide()
        {
            if (isShowing == true)
                shown = true;

            // start builds animBox when it is missing. It also sets the window's visibility,
            // records geometry on its first run and replaces the controller.
            if (animBox == null)
            {
                start();
            }
            animBox.clearAllKeys();
            animBox.Target = TopWindow;
            animBox.Speed = 5.0f;
            // The reverse of AnimateShow: it starts from the window's current visibility at its
            // original geometry and ends small and offset with the flag false.
            animBox.addRelativeKey(0.0f, TopWindow.Show, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.CUBIC);
            animBox.addRelativeKey(1.0f, false, origPos + new Vector2f(0.188, 0.0), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.CUBIC);
            animBox.apply();

            // Labels are hidden at once, not animated.
            for (int a = 0; a < animTexts.Count; a++)
            {
                if (animTexts[a] != null && animTexts[a].Target != null)
                    animTexts[a].Target.Show = false;
            }
        }
        #endregion

        public PopUpWidget()
        {
            // Field initializers run before the constructor body, so layout already exists when
            // loadUI is subscribed.
            layout.OnLoadUI += loadUI;
        }

        #region LayoutModel
        /// <summary>
        /// Each get returns a new one-element list; Views holds the widget itself.
        /// </summary>
        [XmlIgnoreAttribute]
        public IList<cuiWindow> TopWindows { get { return new List<cuiWindow>() { TopWindow }; } }
        [XmlIgnoreAttribute]
        public IList<LayoutModel> Views { get { List<LayoutModel> list = new List<LayoutModel>() { this }; return list; } }

        [XmlIgnoreAttribute]
        public string DefaultLayout { get { return defaultLayout; } set { defaultLayout = value; } }
        [XmlIgnoreAttribute]
        public string DefaultMainText { get { return defaultMainText; } set { defaultMainText = value; } }
        [XmlIgnoreAttribute]
        public string DefaultEtcText { get { return defaultEtcText; } set { defaultEtcText = value; } }

        [XmlIgnoreAttribute]
        public cuiWindow TopWindow { get { return layout.TopWindow; } }
        [XmlIgnoreAttribute]
        public bool IsLoaded { get { return layout.IsLoaded; } }
        private string defaultLayout = "BookEditor/Resources/Layouts/Widgets/PopupWidget/PopupWidget.xml";

        public string LayoutPath { get { return layout.LayoutPath; } set { layout.LayoutPath = value; } }
        public string MainTextPath { get { return layout.MainTextPath; } set { layout.MainTextPath = value; } }
        public string EtcTextPath { get { return layout.EtcTextPath; } set { layout.EtcTextPath = value; } }

        private string defaultMainText = "$Project_DefaultPageMainText";
        private string defaultEtcText = "$Project_DefaultPageEtcText";

        [XmlIgnoreAttribute]
        public dtSourceManager MainTextManager { get { return layout.MainTextManager; } }
        [XmlIgnoreAttribute]
        public dtSourceManager EtcTextManager { get { return layout.EtcTextManager; } }

        /// <summary>
        /// Every layout property and method of the widget forwards to this object, and Dispose
        /// releases it.
        /// </summary>
        private LayoutModelBase layout = new LayoutModelBase();

        /// <summary>
        /// The controller is released first, then the layout, and then the base widget.
        /// </summary>
        public override void Dispose()
        {
            if (Controller != null) { Controller.Dispose(); Controller = null; }
            layout.Dispose();
            base.Dispose();
        }
        public void destroyTopWindow()
        {
            layout.destroyTopWindow();
        }
        /// <summary>
        /// With only one top window, the plural form calls the same layout method as
        /// destroyTopWindow.
        /// </summary>
        public void destroyTopWindows()
        {
            layout.destroyTopWindow();
        }

        public virtual void loadTextSource()
        {
            layout.loadTextSource();
        }
        public virtual void unloadTextSource()
        {
            layout.unloadTextSource();
        }
        #endregion

        #region LayoutContainedObject
        private iLayoutContainer layoutContainer;
        [System.Xml.Serialization.XmlIgnore]
        public iLayoutContainer LayoutContainer
        {
            get { return layoutContainer; }
            set { layoutContainer = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int LayoutContainerXMLParent
        {
            get { return 4; }
        }
        /// <summary>
        /// Reports ContainerModel as the type of container that holds this widget.
        /// </summary>
        [XmlIgnoreAttribute]
        public Type LayoutContainerType
        {
            get { return typeof(ContainerModel); }
        }
        #endregion
    }
}
