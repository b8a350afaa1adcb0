/*
 * Declares how callers drive named animations. They set the AutoPlay, PlayAll and Loop flags, call
 * play, pause, stop or reset, and read Progress and State. Observable events report each loop,
 * each state change and each stop, and pass the controller and the animation name. The second
 * interface adds an observed list of animation names with a current index, plus lists of play,
 * pause and stop events.
 */
using System;
using Castle.Generics;
using UnityEngine;
using Castle.Units;

namespace Castle {

    public interface AnimationController {
        
        bool AutoPlay { get; set; }
   
        bool PlayAll { get; set; }

        bool Loop { get; set; }

        float Progress { get; }
        
        cuiAnimatedTexturedWindow.AnimationState State { get; }
        
        ObservableEvent onAnimationLoopDelegate {
            get;
            set;
        }
        
        ObservableEvent <AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { 
            get;
            set;
        }

        ObservableEvent <AnimationController, string> OnStop {
            get;
            set;
        }

        void play(string animation);

        void pause(string animation);

        void stop(string animation);

        void reset();
    }
    
    /// <summary>
    /// Keeps every member of AnimationController, so an implementation must supply both the
    /// original events and the _v2 events.
    /// </summary>
    public interface AnimationController_v2 : AnimationController {

        ObservedList<string> Animations{ get; set; }

        int CurrentAnimation { get; set; }

        ObservableEvent <AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange_v2 { get; set; }

        System.Collections.Generic.List<ObservableEvent<AnimationController_v2>> OnStop_v2 { get; set; }

        System.Collections.Generic.List<ObservableEvent<AnimationController_v2>> OnPlay { get; set; }

        System.Collections.Generic.List<ObservableEvent<AnimationController_v2>> OnPause { get; set; }
    }
}
