/*
 * Replays a recorded cuiInputStream as if it were live input, serving as an input collector that
 * is driven through the animation-controller interface. play takes the first pending key and mouse
 * events as time origins and starts a stopwatch. Each collect call then dequeues at most one key
 * and one mouse event whose timestamp offset from its origin has passed on the stopwatch. The
 * getters report only the most recently dequeued events. collect stops playback once both queues
 * are empty, and every state change fires OnAnimationStateChange, with OnStop also fired on
 * entering STOPPED.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Castle;
using Castle.Units;

public class cuiInputCollector_InputStream : AnimationController, cuiInputCollector {
    public cuiInputStream stream;
    private cuiMouseEvent currentMouseInput = cuiMouseEvent.makeEvent();
    private cuiKeyEvent currentKeyInput = cuiKeyEvent.makeEvent();
    private cuiMouseEvent startMouseInput = cuiMouseEvent.makeEvent();
    private cuiKeyEvent startKeyInput = cuiKeyEvent.makeEvent();

    public cuiInputCollector_InputStream() {
        onAnimationLoopDelegate = new Castle.Generics.ObservableEvent();
        OnAnimationStateChange = new Castle.Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        OnStop = new Castle.Generics.ObservableEvent<AnimationController, string>();
    }

    #region Collections
    public void collect() {
        if(stream != null) {
            // An event recorded two seconds after the origin event is released only once the
            // stopwatch passes two seconds. Because each call dequeues at most one event per
            // queue, events that fall behind schedule drain one per call rather than all at once.
            if(stream.PeekKeyEvent() != null && (stream.PeekKeyEvent().TimeStamp - startKeyInput.TimeStamp) < s.Elapsed) {
                currentKeyInput = stream.DequeueKeyEvent();
            }
            if(stream.PeekMouseEvent() != null && (stream.PeekMouseEvent().TimeStamp - startMouseInput.TimeStamp) < s.Elapsed) {
                currentMouseInput = stream.DequeueMouseEvent();
            }
        }
        // This runs on every collect while the stream is exhausted, so the stopwatch is reset each
        // time. State events fire only on the first transition, because the setter ignores equal
        // values.
        if(stream != null && stream.PeekKeyEvent() == null && stream.PeekMouseEvent() == null) {
            stop();
        }
    }
    public List<cuiKeyEvent.KeyState> getKeyEvents() {
        return currentKeyInput.getKeyStates();
    }
    public List<cuiMouseEvent.MouseState> getMouseEvents() {
        return currentMouseInput.getButtonState();
    }
    public cuiTouchGroupEvent getTouchEvents() {
        return null;
    }
    public string getRawKeyStroke() {
        return currentKeyInput.rawValue;
    }
    public Vector2i getMousePos(cuiViewport viewport) {
        float sScale = 1.0f;
        float yScale = 1.0f;
        if(viewport != null) {
            // Maps recorded positions from the recording viewport to the target one. For example,
            // a width of 800 replayed at 1600 doubles x. A non-null viewport therefore also needs
            // stream and its SourceViewport to be set.
            sScale = (float)viewport.ScreenSize.x / (float)stream.SourceViewport.ScreenSize.x;
            yScale = (float)viewport.ScreenSize.y / (float)stream.SourceViewport.ScreenSize.y;
        }
        return new Vector2i(currentMouseInput.Pos.x * sScale, currentMouseInput.Pos.y * yScale);
    }
    #endregion

    #region Animation Control
    public bool AutoPlay { get; set; }
    public bool PlayAll { get; set; }
    public bool Loop { get; set; }
    public float Progress {
        get {
            return 0.0f;
        }
    }

    private cuiAnimatedTexturedWindow.AnimationState _State = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
    public cuiAnimatedTexturedWindow.AnimationState State {
        get {
            return _State;
        }
        set {
            if(_State != value) {
                _State = value;
                OnAnimationStateChange.fire(this, string.Empty, _State);
                if(_State == cuiAnimatedTexturedWindow.AnimationState.STOPPED) {
                    OnStop.fire(this, string.Empty);
                }
            }
        }
    }
    public Castle.Generics.ObservableEvent onAnimationLoopDelegate {
        get;
        set;
    }
    public Castle.Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange {
        get;
        set;
    }
    public Castle.Generics.ObservableEvent<AnimationController, string> OnStop {
        get;
        set;
    }

	System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
    public void play(string animation = "") {
        // Resuming keeps the origin events and the accumulated elapsed time, so replay continues
        // where it paused.
        if(State == cuiAnimatedTexturedWindow.AnimationState.PAUSED) {
            s.Start();
            State = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
            return;
        }
        // Peeking leaves the origin events queued, so the first collect after the stopwatch
        // advances releases them at offset zero. The stream is not rewound here, so replaying from
        // the start needs its reload methods called first.
        startKeyInput = stream.PeekKeyEvent();
        startMouseInput = stream.PeekMouseEvent();
        if(startKeyInput == null) {
            startKeyInput = cuiKeyEvent.makeEvent();
        }
        if(startMouseInput == null) {
            startMouseInput = cuiMouseEvent.makeEvent();
        }
        currentKeyInput = startKeyInput;
        currentMouseInput = startMouseInput;
		s.Start();
        State = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
    }
    public void pause(string animation = "") {
        State = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
		s.Stop();
    }
    public void stop(string animation = "") {
        State = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
		s.Reset();
		s.Start();
    }
    public void reset() {
    }
    #endregion
}
