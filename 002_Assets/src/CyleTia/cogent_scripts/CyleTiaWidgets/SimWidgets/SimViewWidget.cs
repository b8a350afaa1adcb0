/*
 * Embeds a named simulation inside a page layout. On start it finds the Sim, registers with
 * SimManager, and hooks events that either play every scene or load a named state. It then loads
 * and opens a SimController for that sim, reusing one already tied to it, and attaches the shared
 * sim view's top window under this widget's window. end detaches those handlers, clears the event
 * map and deregisters, and only does so when a sim was found. Layout, text and window members pass
 * through to a LayoutModelBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cogent;
using CyleTia.Sim;
using Castle;
using Castle.Generics;
using Castle.Layouts;
using Castle.Utilities;
using XmlType = System.Xml.Serialization.XmlTypeAttribute;
using XmlArray = System.Xml.Serialization.XmlArrayAttribute;
using XmlArrayItem = System.Xml.Serialization.XmlArrayItemAttribute;
using XmlIgnore = System.Xml.Serialization.XmlIgnoreAttribute;
using DefaultValue = System.ComponentModel.DefaultValueAttribute;
using cuiWindowManagerMulti_Unity3DOrtho = Castle.cuiWindowManagerMulti_Unity3DOrtho;
using cuiFactory = Castle.cuiFactory;
//using cuiMessage = Castle.cuiMessage; // no such type; unused
using cuiCameraWindow = Castle.cuiCameraWindow;
using dtSourceManager = Castle.dtSourceManager;
//using ManagedObjectBase = Castle.ManagedObjectBase; // no such type; unused
//using dtSource_XML = Castle.dtSource_XML; // no such type; unused


namespace CyleTia.Widgets
{
    [XmlType("CyleTia.Widgets.SimViewWidget")]
    public class SimViewWidget
        : Widget
        , TemplatableLayout
        , iLayoutContainedObject
        , SimView
        , LayoutModel
        , IWidget
        , WidgetWithViews
    {
        /// <summary>
        /// Pairs an event path with a state name; start resolves each path and maps the resolved
        /// event to its state in StateObservableEvents.
        /// </summary>
        [XmlType("CyleTia.Widgets.SimViewWidget.StateEvent")]
        public class StateEvent
        {
            public String ObservedEventPath;
            public String StateName;
            public StateEvent()
            {

            }
            public StateEvent(String eventPath, String stateName)
            {
                this.ObservedEventPath = eventPath;
                this.StateName = stateName;
            }
        }

        [Obsolete("State is depreciated, use StateNames instead")]
        public SimState State;
        public String SimName=String.Empty;
        public bool HideOnExit=false;
        public bool ShowOnStart = true;
        public bool ShowBehindBasePage = true;
        public String StateName=String.Empty;
        [XmlArray("StateNames"), XmlArrayItem("StateName", typeof(String))]
        public List<String> StateNames = new List<String>();
        [XmlArray("StateEvents"), XmlArrayItem("StateEvent", typeof(StateEvent))]
        public List<StateEvent> StateEvents = new List<StateEvent>();
        [XmlIgnore]
        public Dictionary<ObservableEventBase, String> StateObservableEvents = new Dictionary<ObservableEventBase, String>();
        /// <summary>
        /// loadState(string) sets this for each scene, so it stays empty when the sim has no
        /// scenes.
        /// </summary>
        public String LastOpenedState = string.Empty;
        String observedEventPath = String.Empty; 
        public String ObservedEventPath
        {
            get { return observedEventPath; }
            set { observedEventPath = value; }
        }
        protected UnitModel findPage = null;
        [XmlIgnore]
        public UnitModel FoundPage
        {
            get { return findPage; }
        }

        protected cuiWindow findWindow = null;
        [XmlIgnore]
        public cuiWindow FoundWindow
        {
            get{ return findWindow; }
        }

        protected ObservableEventBase observedEvent = null;
        [XmlIgnore]
        public ObservableEventBase ObservedEvent
        {
            get { return observedEvent;}
        }

        private CyleTia.Sim.Sim sim = null;
        private cuiCameraWindow cameraWindow;

        /// <summary>
        /// Nothing past the lookup runs when no sim matches SimName, and end then skips its cleanup
        /// too.
        /// </summary>
        public override void start()
        {
            base.start();
            sim = SimManager.getSimByName(SimName, Unit.Module);
            if (sim != null)
            {
                SimManager.registerSimWidget(this);
                // playAnimation is bound only when this path resolves to an event.
                observedEvent = PathUtility.getEvent(ObservedEventPath, Unit);



                    for(int q=0;q<StateEvents.Count;q++)
                    {

                        Debug.Log(StateEvents[q].ObservedEventPath);
                        ObservableEventBase obsEvent = PathUtility.getEvent(StateEvents[q].ObservedEventPath, Unit);
                        obsEvent.onFire += loadState;
                        StateObservableEvents.Add(obsEvent,StateEvents[q].StateName);
                    }
                if (observedEvent != null)
                {
                    observedEvent.onFire += playAnimation;

                }

                SimController simcont;

                // A controller whose CurrentSim is this sim is reused; otherwise a new one is
                // built. The `as` cast passes null when the window manager is not a
                // cuiWindowManagerMulti_Unity3DOrtho.
                if (SimController.inst.Exists((controller) => controller.CurrentSim == sim))
                {
                    simcont = SimController.inst.Find((controller) => controller.CurrentSim == sim);
                }
                else
                {
                    simcont = new SimController(sim, cuiWindowManager_Unity.get() as cuiWindowManagerMulti_Unity3DOrtho);
                }
                // The controller is loaded before it is opened.
                simcont.load();
                simcont.open();

                
                // simView is reached through the type, so this attaches the one view shared by
                // SimController rather than a view owned by simcont.
                TopWindow.addSubWindow(SimController.simView.TopWindow);


                // Each top window moves to index 0 among its parent's sub-windows, ahead of its
                // siblings.
                if (ShowBehindBasePage)
                {
                    for (int q = 0; q < TopWindows.Count; q++)
                    {
                        TopWindows[q].Parent.insertSubWindowAt(TopWindows[q], 0);
                    }
                }
            }
            else
            {
                Debug.LogError("SimViewWidget cannot find Sim: " + SimName);
            }
        }
        /// <summary>
        /// Plays every scene of the sim with an empty argument; it is bound only after a sim was
        /// found, so sim is set when it runs.
        /// </summary>
        private void playAnimation(ObservableEventBase e)
        {
                for (int w = 0; w < sim.SimScenes.Count; w++)
                {
                    sim.SimScenes[w].play(string.Empty);
                }
        }
        /// <summary>
        /// Looks up the state name mapped to the fired event; an event missing from the map makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        void loadState(ObservableEventBase e)
        {
            loadState(StateObservableEvents[e]);
        }

        /// <summary>
        /// Loads the same state in every scene and records it as LastOpenedState.
        /// </summary>
        public void loadState(string stateName)
        {
            for (int q = 0; q < sim.SimScenes.Count; q++)
            {
                sim.SimScenes[q].Load(stateName);
                LastOpenedState = stateName;
            }
        }
        /// <summary>
        /// Sets cameraWindow's camera from the scene's camera GameObject; the state argument is not
        /// used.
        /// </summary>
        private void assignCameraGameObject(SimScene sender, SimState state)
        {
            cameraWindow.Camera = sender.CameraGameObject.GetComponent<Camera>();
        }

        public override void end()
        {
            base.end();
            if (sim != null)
            {
                if (HideOnExit)
                {
                    foreach (SimScene simScene in sim.SimScenes)
                    {
                        simScene.Show = false;
                    }
                }
                // Handlers are removed before the map is cleared, because the keys are the only
                // references to the subscribed events.
                foreach (ObservableEventBase obsEvent in StateObservableEvents.Keys)
                {
                    obsEvent.onFire -= loadState;
                }
                StateObservableEvents.Clear();
                if (observedEvent != null)
                {
                    observedEvent.onFire -= playAnimation;
                }
                SimManager.deregisterSimWidget(this);
            }
        }
        #region iWidget
        /// <summary>
        /// A new one-item list is built on each read, so changes to it do not reach the widget.
        /// </summary>
        [XmlIgnore]
        public IList<cuiWindow> TopWindows
        {
            get
            {
                return new List<cuiWindow> { TopWindow };
            }
        }
        #endregion
        #region WidgetWithViews
        /// <summary>
        /// The widget is its own and only view.
        /// </summary>
        [XmlIgnore]
        public IList<LayoutModel> Views
        {
            get
            {
                List<LayoutModel> list = new List<LayoutModel>() { this };
                return list;
            }
        }
        #endregion

        #region TemplatableLayout
        private String defaultLayout = "BookEditor/Resources/Layouts/Widgets/SimViewWidget/SimViewWidgetTemplate.xml";
        [XmlIgnore]
        public String DefaultLayout
        {
            get { return defaultLayout; }
            set { defaultLayout = value; }
        }
        private String defaultMainText = "$Project_DefaultPageMainText";
        [XmlIgnore]
        public String DefaultMainText
        {
            get { return defaultMainText; }
            set { defaultMainText = value; }
        }
        private String defaultEtcText = "$Project_DefaultPageEtcText";
        [XmlIgnore]
        public String DefaultEtcText
        {
            get { return defaultEtcText; }
            set { defaultEtcText = value; }
        }
        #endregion
        #region iLayout
        private LayoutModelBase layout = new LayoutModelBase();
        [XmlIgnore]
        public cuiWindow TopWindow
        {
            get { return layout.TopWindow; }
        }
        [XmlIgnore]
        public bool IsLoaded
        {
            get { return layout.IsLoaded; }
        }

        public String LayoutPath
        {
            get { return layout.LayoutPath; }
            set { layout.LayoutPath = value; }
        }

        public String MainTextPath
        {
            get { return layout.MainTextPath; }
            set { layout.MainTextPath = value; }
        }

        public String EtcTextPath
        {
            get { return layout.EtcTextPath; }
            set { layout.EtcTextPath = value; }
        }

        [XmlIgnore]
        public dtSourceManager MainTextManager
        {
            get { return layout.MainTextManager; }
        }

        [XmlIgnore]
        public dtSourceManager EtcTextManager
        {
            get { return layout.EtcTextManager; }
        }

        public override void  Dispose()
        {
            layout.Dispose();
        }


        public virtual void loadTextSource()
        {
            layout.loadTextSource();
        }
        public virtual void unloadTextSource()
        {
            layout.unloadTextSource();
        }
        protected virtual void loadUI()
        {
        }

        public void destroyTopWindow()
        {
            layout.destroyTopWindow();
        }

        public void destroyTopWindows()
        {
            destroyTopWindow();
        }

        #endregion
        #region SimView
        [XmlIgnore]
        public CyleTia.Sim.Sim Sim
        {
            get { return sim; }
            set { sim = value; }
        }
        private iLayoutContainer layoutContainer;
        [XmlIgnore]
        public iLayoutContainer LayoutContainer
        {
            get { return layoutContainer; }
            set { layoutContainer = value; }
        }

        /// <summary>
        /// Returns the Template member of ContainerModel.XMLParent as an int.
        /// </summary>
        [XmlIgnore]
        public int LayoutContainerXMLParent
        {
            get { return (int)ContainerModel.XMLParent.Template; }
        }
        [XmlIgnore]
        public Type LayoutContainerType
        {
            get { return typeof(ContainerModel); }
        }
        #endregion
    }
}
