/*
 * Moves a movie window between a small and a large screen rectangle. At load the window is placed
 * in the small rectangle and hidden, and three observed events are hooked up. The large and small
 * triggers animate the window from wherever it is now to the target rectangle, and the hide
 * trigger only hides it. The animation targets the window from start onward, so the triggers
 * depend on start having run.
 */
using Castle;
using Castle.Units;
using Castle.Generics;
using CyleTia;
using CyleTia.Widgets;

[System.Xml.Serialization.XmlType("AnimateSalineDrip_WIDGET")]
public class AnimateSalineDrip_WIDGET : UtilityWidget
{
    public WindowPath MoviePath = new WindowPath();
    /// <summary>
    /// Positions and sizes are fractions of the screen; for example, a size x of .45 is 45% of the
    /// screen width.
    /// </summary>
    public Vector2f Large_ScreenRelative_Pos = new Vector2f(.13f, .277f);
    public Vector2f Large_ScreenRelative_Size = new Vector2f(.45f, .38f);

    public Vector2f Small_ScreenRelative_Pos = new Vector2f(.7f, .32f);
    public Vector2f Small_ScreenRelative_Size = new Vector2f(.17f, .16f);

    public ObservableEventPathObject Trigger_Large = new ObservableEventPathObject();
    public ObservableEventPathObject Trigger_Small = new ObservableEventPathObject();
    public ObservableEventPathObject Trigger_Hide = new ObservableEventPathObject();

    protected cuiStylerAnimation stylerAnimation = new cuiStylerAnimation();

    public AnimateSalineDrip_WIDGET()
    {

    }

    public override void doneLoading()
    {
        base.doneLoading();

        MoviePath.Window.ScreenRelativePos  = Small_ScreenRelative_Pos;
        MoviePath.Window.ScreenRelativeSize = Small_ScreenRelative_Size;
        MoviePath.Window.Show = false;

        
        // The trigger paths are used without a null check, so all three must resolve to events.
        Trigger_Large.ObservedEvent.onFire += Trigger_Large_ObservedEvent_onFire;
        Trigger_Small.ObservedEvent.onFire += Trigger_Small_ObservedEvent_onFire;
        Trigger_Hide .ObservedEvent.onFire += Trigger_Hide_ObservedEvent_onFire;

    }

    void Trigger_Large_ObservedEvent_onFire(ObservableEventBase sender)
    {
        UnityEngine.Debug.Log("Trigger_Large_ObservedEvent_onFire ");
        // Any running animation is stopped and its keys are cleared, and the current rectangle
        // becomes key 0. A trigger fired mid-animation therefore continues smoothly from where the
        // window is instead of jumping.
        stylerAnimation.animation.stop("");
        stylerAnimation.clearAllKeys();
        stylerAnimation.addScreenRelativeKey(0, true, MoviePath.Window.ScreenRelativePos, MoviePath.Window.ScreenRelativeSize);
        stylerAnimation.addScreenRelativeKey(1, true, Large_ScreenRelative_Pos, Large_ScreenRelative_Size);
        stylerAnimation.apply();

    }

    void Trigger_Small_ObservedEvent_onFire(ObservableEventBase sender)
    {
        UnityEngine.Debug.Log("Trigger_Small_ObservedEvent_onFire ");
        stylerAnimation.animation.stop("");
        stylerAnimation.clearAllKeys();
        stylerAnimation.addScreenRelativeKey(0, true, MoviePath.Window.ScreenRelativePos, MoviePath.Window.ScreenRelativeSize);
        stylerAnimation.addScreenRelativeKey(1, true, Small_ScreenRelative_Pos, Small_ScreenRelative_Size);
        stylerAnimation.apply();


    }

    void Trigger_Hide_ObservedEvent_onFire(ObservableEventBase sender)
    {
        // Only visibility changes; the window keeps its current rectangle for the next trigger.
        MoviePath.Window.Show = false;
    }

    public override void start()
    {
        base.start();

        // The animation target is set here and not in doneLoading, so the triggers only move the
        // window once start has run.
        stylerAnimation.Target = MoviePath.Window;

        MoviePath.Window.Show = false;
    }

    public override void end()
    {
        base.end();
    }
}
