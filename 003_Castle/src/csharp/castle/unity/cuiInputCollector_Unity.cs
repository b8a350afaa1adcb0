/*
 * Polls Unity's Input and turns raw held or not-held readings into per-button edge states for keys
 * and mouse buttons, kept in lists that persist between calls. Each call to getKeyEvents or
 * getMouseEvents advances the state machine by one step, so PRESS and RELEASE line up with frames
 * only when each is called once per frame. Mouse positions pass through the viewport's transform.
 * Touches are snapshotted into a group event keyed by finger, and typed text comes straight from
 * Input.inputString.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

using UnityKeyCode = UnityEngine.KeyCode;

namespace Castle
{
    public class cuiInputCollector_Unity : cuiInputCollector
    {
        //list<mouseState> buttons format = [left mouse, right mouse, mid mouse, mouse 4, mouse 5, mouse 6]
        //left mouse = 0, right mouse = 1, mid mouse = 2,...
        List<cuiMouseEvent.MouseState> buttons = new List<cuiMouseEvent.MouseState>(6);
        /// <summary>
        /// Holds one entry per Keycode enum value, indexed by the value's integer, so the enum's
        /// values must stay within 0 to count-1.
        /// </summary>
        List<cuiKeyEvent.KeyState> keys = new List<cuiKeyEvent.KeyState>();

        public cuiInputCollector_Unity()
        {
            // The loop bound is Capacity, not Count, which creates six slots. Each slot starts UP,
            // so the first poll of a held button reads as PRESS.
            for (int i = 0; i < buttons.Capacity; i++)
            {
                buttons.Add(cuiMouseEvent.MouseState.UP);
            }
            for (int i = 0; i < keyCodeValues.Length; i++)
            {
                keys.Add(cuiKeyEvent.KeyState.UP);
            }
        }
        /// <summary>
        /// Lazily filled cache behind keyCodeValues.
        /// </summary>
        private static Defines.Keycode[] _keyCodeValues = null;

        public void collect()
        {
            //mouse positions receive no events and is collected at time of request
        }

        public List<cuiKeyEvent.KeyState> getKeyEvents()
        {
            foreach (var wrappedKey in keyCodeValues)
            {
                int keyIndex = (int)wrappedKey;
                KeyCode key = Defines.ToUnityKeyCode(wrappedKey);
                cuiKeyEvent.KeyState currentState = getKeyButtonState(key);
                // A key held across three polls and then let go reads PRESS, DOWN, DOWN, RELEASE,
                // then UP; PRESS and RELEASE each last exactly one poll, while UP and DOWN
                // persist.
                cuiKeyEvent.KeyState prevState = keys[keyIndex];

                //a-la state machine
                //needed to determine Down, Up, Release and Hold for each button
                //enables frame by frame analysis of a button pushed state
                if (currentState == cuiKeyEvent.KeyState.UP)
                {
                    if (prevState == cuiKeyEvent.KeyState.DOWN)
                        keys[keyIndex] = cuiKeyEvent.KeyState.RELEASE;
                    else if (prevState == cuiKeyEvent.KeyState.PRESS)
                        keys[keyIndex] = cuiKeyEvent.KeyState.RELEASE;
                    else if (prevState == cuiKeyEvent.KeyState.RELEASE)
                        keys[keyIndex] = cuiKeyEvent.KeyState.UP;

                    continue;
                }

                if (currentState == cuiKeyEvent.KeyState.DOWN)
                {
                    if (prevState == cuiKeyEvent.KeyState.PRESS)
                        keys[keyIndex] = cuiKeyEvent.KeyState.DOWN;
                    else if (prevState == cuiKeyEvent.KeyState.RELEASE)
                        keys[keyIndex] = cuiKeyEvent.KeyState.PRESS;
                    else if (prevState == cuiKeyEvent.KeyState.UP)
                        keys[keyIndex] = cuiKeyEvent.KeyState.PRESS;
                }
            }
            // Returns the internal list itself, so the caller sees it change on the next poll.
            return keys;
        }

        public string getRawKeyStroke()
        {
            return Input.inputString;
        }

        public List<cuiMouseEvent.MouseState> getMouseEvents()
        {
            // Uses the same transitions as the key loop, over the six slots indexed by Unity mouse
            // button number.
            for (int i = 0; i < buttons.Count; i++)
            {
                cuiMouseEvent.MouseState curBS = getMouseButtonState(i);
                cuiMouseEvent.MouseState prevBS = buttons[i];

                if (curBS == cuiMouseEvent.MouseState.UP)
                {
                    if (prevBS == cuiMouseEvent.MouseState.DOWN)
                        buttons[i] = cuiMouseEvent.MouseState.RELEASE;

                    else if (prevBS == cuiMouseEvent.MouseState.PRESS)
                        buttons[i] = cuiMouseEvent.MouseState.RELEASE;

                    else if (prevBS == cuiMouseEvent.MouseState.RELEASE)
                        buttons[i] = cuiMouseEvent.MouseState.UP;
                }
                else if (curBS == cuiMouseEvent.MouseState.DOWN)
                {
                    if (prevBS == cuiMouseEvent.MouseState.PRESS)
                        buttons[i] = cuiMouseEvent.MouseState.DOWN;
                    else if (prevBS == cuiMouseEvent.MouseState.RELEASE)
                        buttons[i] = cuiMouseEvent.MouseState.PRESS;
                    else if (prevBS == cuiMouseEvent.MouseState.UP)
                        buttons[i] = cuiMouseEvent.MouseState.PRESS;
                }
            }
            return buttons;
        }

        //input is assumed to go from top left -> bottom right with the origin belonging to the former with no offset
        //also note that the y-axis is inverted so calculations are negated
        public static Vector2i GetMousePos(cuiViewport viewport)
        {
            // Input.mousePosition is passed raw; the viewport is responsible for converting it
            // into Castle space.
            return viewport.transformUnityInputToCastleSpace(new Vector2i
                (Input.mousePosition.x, Input.mousePosition.y));
        }
        public Vector2i getMousePos(cuiViewport viewport)
        {
            return GetMousePos(viewport);
        }

        public cuiTouchGroupEvent getTouchEvents()
        {
            var dict = new Dictionary<int, cuiTouchEvent>();
            // A repeated fingerId overwrites the earlier entry, leaving one event per finger.
            foreach (var touch in Input.touches)
            {
                // Touch positions and deltas stay in raw Unity screen coordinates; unlike the
                // mouse, they are not passed through a viewport.
                dict[touch.fingerId] = new cuiTouchEvent(
                        touch.fingerId,
                        new Vector2f(touch.position.x, touch.position.y),
                        new Vector2f(touch.deltaPosition.x, touch.deltaPosition.y),
                        touch.deltaTime,
                        touch.tapCount,
                        ToCuiTouchState(touch.phase));
            }
            return new cuiTouchGroupEvent(dict);
        }

        private static cuiTouchEvent.TouchState ToCuiTouchState(TouchPhase phase)
        {
            if (phase == TouchPhase.Began)
            {
                return cuiTouchEvent.TouchState.BEGAN;
            }
            if (phase == TouchPhase.Stationary)
            {
                return cuiTouchEvent.TouchState.STATIONARY;
            }
            if (phase == TouchPhase.Moved)
            {
                return cuiTouchEvent.TouchState.MOVED;
            }
            if (phase == TouchPhase.Canceled)
            {
                return cuiTouchEvent.TouchState.CANCELED;
            }
            if (phase == TouchPhase.Ended)
            {
                return cuiTouchEvent.TouchState.ENDED;
            }

            // Any phase not matched above maps to ERROR.
            return cuiTouchEvent.TouchState.ERROR;
        }

        cuiKeyEvent.KeyState getKeyButtonState(UnityKeyCode code)
        {
            //needs to map to all alternate keys on multi map buttons
            if (Input.GetKey(code))
                return cuiKeyEvent.KeyState.DOWN;
            return cuiKeyEvent.KeyState.UP;
        }

        cuiMouseEvent.MouseState getMouseButtonState(int buttonNum)
        {
            //needs to map to all alternate keys on multi map buttons
            if (Input.GetMouseButton(buttonNum))
                return cuiMouseEvent.MouseState.DOWN;
            return cuiMouseEvent.MouseState.UP;
        }

        public static Castle.Defines.Keycode[] keyCodeValues
        {
            get
            {
                if (_keyCodeValues == null)
                {
                    // Enum.GetValues runs only on the first read; later reads return the same
                    // cached array.
                    Array kcs = Enum.GetValues(typeof(Defines.Keycode));
                    _keyCodeValues = new Defines.Keycode[kcs.Length];
                    Array.Copy(kcs, _keyCodeValues, kcs.Length);
                }
                return _keyCodeValues;
            }
        }
    }
}
