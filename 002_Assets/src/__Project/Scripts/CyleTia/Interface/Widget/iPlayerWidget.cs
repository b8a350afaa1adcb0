/*
 * Player widget contract. It pairs conditional events for play, pause and stop with the animation
 * controller and animation name it uses. Settable observable events announce play, pause and stop
 * to listeners.
 */
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
    public interface iPlayerWidget_v1
    {
        ConditionalEvent PlayCondition
        {
            get;
        }

        ConditionalEvent PauseCondition
        {
            get;
        }

        ConditionalEvent StopCondition
        {
            get;
        }

        AnimationController AnimatedController
        {
            get;
        }

        Castle.Generics.ObservableEvent<iPlayerWidget_v1> OnPlay
        {
            get;
            set;
        }
        Castle.Generics.ObservableEvent<iPlayerWidget_v1> OnPause
        {
            get;
            set;
        }
        Castle.Generics.ObservableEvent<iPlayerWidget_v1> OnStop
        {
            get;
            set;
        }

        string AnimationName
        {
            get;
        }
    }
}
