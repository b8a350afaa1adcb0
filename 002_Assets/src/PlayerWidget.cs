using System.Diagnostics;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;
using Castle.Plugins.iCommands;
using Castle.Actions.Collection;
using Castle.Utilities;
using Castle.Actions;

namespace CyleTia.Widgets
{
    /// <summary>
    /// @brief <!-- Description: --> PlayerWidget is a widget that allows user to Play / Pause animation and Stop (stop also rewinds).
    /// @section PlayerWidget
    /// @subsection Detail Detailed Description:
    /// PlayerWidget uses an AnimationController to give user customization options.
    /// AnimationController may be tailored to handle traditional Unity Mecanim states, but may require extra effort.
    /// PlayerWidget makes no assertions about what kind of animation/motion AnimationController currently hosts.
    /// </summary>
    [XmlType("CyleTia.Widgets.PlayerWidget")]
    public class PlayerWidget : LayoutWidget, iPlayerWidget_v1
    {
        #region Events
        ObservableEvent<iPlayerWidget_v1> _OnPlay = new ObservableEvent<iPlayerWidget_v1>();
        ObservableEvent<iPlayerWidget_v1> _OnPause = new ObservableEvent<iPlayerWidget_v1>();
        ObservableEvent<iPlayerWidget_v1> _OnStop = new ObservableEvent<iPlayerWidget_v1>();
        #endregion
        #region Data
        string _AnimationName = string.Empty;
        #endregion

        #region Conditions
        ConditionalEvent _PlayCondition;
        ConditionalEvent _PauseCondition;
        ConditionalEvent _StopCondition;
        #endregion
        #region Privates
        /// <summary>
        /// The window in scene that contains an animation must be identified and
        /// added to this window's relative animatedWindowPath
        /// </summary>
        AnimationController animationController;
        protected PlayerController controller;
        #endregion

        #region Paths
        public ObjectPath AnimationControllerPath = "";
        #endregion

        #region Constructors
        public PlayerWidget()
            : base()
        {
            DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PlayerWidget/PlayerWidget.xml";
            PlayCondition = new ConditionalEvent(false);
            PauseCondition = new ConditionalEvent(false);
            StopCondition = new ConditionalEvent(false);
        }
        #endregion

        #region Properties

        public ConditionalEvent PlayCondition
        {
            get { return _PlayCondition; }
            set { _PlayCondition = value; }
        }
        public ConditionalEvent PauseCondition
        {
            get { return _PauseCondition; }
            set { _PauseCondition = value; }
        }
        public ConditionalEvent StopCondition
        {
            get { return _StopCondition; }
            set { _StopCondition = value; }
        }

        public ObservableEvent<iPlayerWidget_v1> OnPlay
        {
            get { return _OnPlay; }
            set { _OnPlay = value; }
        }
        public ObservableEvent<iPlayerWidget_v1> OnPause
        {
            get { return _OnPause; }
            set { _OnPause = value; }
        }
        public ObservableEvent<iPlayerWidget_v1> OnStop
        {
            get { return _OnStop; }
            set { _OnStop = value; }
        }

        public string AnimationName
        {
            get { return _AnimationName; }
            set { _AnimationName = value; }
        }

        /// <summary>
        /// The window in scene that contains an animation must be identified and
        /// added to this window's relative animatedWindowPath
        /// </summary>
        [XmlIgnore]
        public AnimationController AnimatedController
        {
            get
            {
                return animationController;
            }
            set
            {
                
                UnityEngine.Debug.Log("Trying to set AnimatedController");
                animationController = value;
                if (animationController != null)
                {
                    if (animationController is cuiWindow)
                    {
                        AnimationControllerPath = PathUtility.getPath(TopWindow, (cuiWindow)animationController);
                    }
                    else if (animationController is Widget)
                    {
                        AnimationControllerPath = PathUtility.getPath((Widget)animationController);
                    }
                    UnityEngine.Debug.Log("animControllerPath: " + AnimationControllerPath.str);
                }
                else
                {
                    UnityEngine.Debug.Log("animController is NULL");
                    AnimationControllerPath = "";
                }
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// If the client needs to locate non-class properties
        /// enact overrides here
        /// don't forget to call base.start();
        /// </summary>
        public override void start()
        {
            base.start();
            findAnimatedWindow();

            if (PlayCondition != null)
            {
                PlayCondition.resolve(ObservableEventPathResolverDel);
            }
            if (PauseCondition != null)
            {
                PauseCondition.resolve(ObservableEventPathResolverDel);
            }
            if (StopCondition != null)
            {
                StopCondition.resolve(ObservableEventPathResolverDel);
            }

            if (controller != null)
            {
                controller.Dispose();
                controller = null;
            }
            controller = new PlayerController(this);
        }
        #endregion
        #region Utilities

        /// <summary>
        /// Finds the Path to AnimationWindow.
        /// </summary>
        public void findAnimatedWindow()
        {
            if (AnimationControllerPath != "")
            {
                object tempObj = PathUtility.getObject(AnimationControllerPath, Unit);
                if ((tempObj != null) && (tempObj is AnimationController))
                {
                    animationController = (AnimationController)tempObj;
                }
                else UnityEngine.Debug.LogError("Cannot find animatedWindow at path: " + AnimationControllerPath);
            }
            else UnityEngine.Debug.Log("AnimationControllerPath is empty");
        }
        #endregion
    }
}
