using System;
using System.Collections.Generic;
using System.Linq;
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
    /// @brief <!-- Description: --> PlayerWidget_v2 inherits from PopUpWidget_v2 and implements a widget that can play animation, has one set of Frames for animation as its CurrentAnimation and can play.
    /// @section PlayerWidget_v2
    /// @subsection Detail Detailed Description:
    /// <br/> The PlayerWidget_v2 uses an AnimationController_v2 to give user customization options.
    /// <br/> The PlayerWidget_v2 must have an  [AnimatedController](@ref AnimatedController) which is used to add the animation clips from a scene Object which is designed to be animated.
    /// <br/> The PlayerWidget_v2 has another variable which set by user is [AnimationClips](@ref AnimationNames) which should be set by user and are the names of the animation clips which will be played in this animation component.
    /// <br/> The PlayerWidget_v2 has one variable which user can modify at run time [CurrentAnimation](@ref CurrentAnimation) property to set.
    /// The PlayerWidget_v2 has Play, Pause, Stop, Next, Prev and Reset conditions that can be resolved against observable events.
    /// <br/> [AnimatedController](@ref AnimatedController) should be an AnimationController_v2 object and added to the Widget by using the editor.
    /// PlayerWidget_v2 makes no assertions about what kind of animation/motion AnimationController hosts.
    /// </summary>
    [XmlType("CyleTia.Widgets.PlayerWidget_v2")]
    public class PlayerWidget_v2 : PopUpWidget_v2
    {
        #region Events
        public ConditionalEvent PlayCondition = new ConditionalEvent(false);
        public ConditionalEvent PauseCondition = new ConditionalEvent(false);
        public ConditionalEvent StopCondition = new ConditionalEvent(false);
        public ConditionalEvent NextCondition = new ConditionalEvent(false);
        public ConditionalEvent PrevCondition = new ConditionalEvent(false);
        public ConditionalEvent ResetCondition = new ConditionalEvent(false);
        #endregion

        #region Privates
        /// <summary>
        /// The window in scene that contains an animation must be identified and
        /// added to this window's relative animatedWindowPath
        /// </summary>
        AnimationController_v2 animationController;
        protected PlayerController_v2 controller;
        #endregion

        #region AnimationClips
            /// <summary>
            /// Array of all animation clip names in animated window
            /// </summary>
        [XmlArray("AnimationClips")]
        [XmlArrayItem("AnimationClip")]
        public List<string> AnimationNames = new List<string>();
            /// <summary>
            /// The current animation clip being viewed
            /// </summary>
        public int CurrentAnimation
        {
            get
            {
                return AnimatedController == null ? 0 : AnimatedController.CurrentAnimation;
            }
            set
            {
                if (AnimatedController != null)
                {
                    AnimatedController.CurrentAnimation = value;
                    if ((AnimatedController.CurrentAnimation >= 0) && (AnimatedController.CurrentAnimation < AnimationNames.Count))
                    {
                        CurrentAnimationName = AnimationNames[AnimatedController.CurrentAnimation];
                    }
                }
            }

        }

        public string CurrentAnimationName { get; set; }
            /// <summary>
            /// Path to animated window
            /// </summary>
        public ObjectPath AnimationControllerPath = "";
        #endregion

        #region Properties
            /// <summary>
            /// The window in scene that contains an animation must be identified and
            /// added to this window's relative animatedWindowPath
            /// </summary>
            [XmlIgnore]
        public AnimationController_v2 AnimatedController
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
        #region Constructors
        public PlayerWidget_v2()
            : base()
        {
            DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PlayerWidget/PlayerWidget.xml";
        }
        #endregion

        #region Overrides
        /// <summary>
        /// If the client needs to locate non-class properties
        /// enact over rides here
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
            if (NextCondition != null)
            {
                NextCondition.resolve(ObservableEventPathResolverDel);
            }
            if (PrevCondition != null)
            {
                PrevCondition.resolve(ObservableEventPathResolverDel);
            }
            if (ResetCondition != null)
            {
                ResetCondition.resolve(ObservableEventPathResolverDel);
            }
            controller = new PlayerController_v2(this); // mend: nothing listened to the resolved conditions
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
                if ((tempObj != null) && (tempObj is AnimationController_v2))
                {
                    animationController = (AnimationController_v2)tempObj;
                }
                else UnityEngine.Debug.LogError("Cannot find animatedWindow at path: " + AnimationControllerPath);
            }
            else UnityEngine.Debug.Log("AnimationControllerPath is empty");
        }
        #endregion
    }
}
