/*
 * Carries touch input: cuiTouchEvent records one finger's position, movement, time step, tap count
 * and phase, and cuiTouchGroupEvent keys several of them by finger id. The group's query methods
 * return new groups that hold the same event objects, filtered by region, by state, or by both.
 * touchDown and isTouch look up a single finger and return false when that finger is absent.
 */
using System;
using System.Collections.Generic;
using Castle.Serialization;
using Castle.Units;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiTouchEvent : cuiInputEvent, iSerializable
    {
        /// <summary>
        /// Serves as the key when the event is stored in a cuiTouchGroupEvent.
        /// </summary>
        public Int32    FingerID;
        private Vector2f pos;
        private Vector2f deltaPos;
        public float    DeltaTime;
        public Int32    TapCount;
        public TouchState   State;
        public enum TouchState
        {
            BEGAN,
            MOVED,
            STATIONARY,
            ENDED,
            CANCELED,
            ERROR,
            // names other versions of the code use
            START = BEGAN,
            /// <summary>
            /// Both aliases equal BEGAN, so any check against BEGAN also matches them.
            /// </summary>
            STARTED = BEGAN
        }
        //------------
        public cuiTouchEvent()
        {
        }
        //--
        public cuiTouchEvent(Int32 fingerID, Vector2f pos, Vector2f deltaPos, float deltaTime, int tapCount, TouchState state)
        {
            this.FingerID = fingerID;
            this.DeltaTime = deltaTime;
            this.TapCount = tapCount;
            this.State = state;
            this.pos = pos;
            this.deltaPos = deltaPos;
        }
        //--
        public override InputEventType getInputEventType()
        {
            return InputEventType.Touch;
        }
        //--
        public Vector2f Pos
        {
            get { return this.pos; }
            set
            {
            }
        }
        public Vector2f DeltaPos
        {
            get { return this.deltaPos; }
            set
            {
            }
        }
        public Boolean touchDown()
        {
            // True for BEGAN, MOVED and STATIONARY; false for ENDED, CANCELED and ERROR.
            return this.State == TouchState.BEGAN || this.State == TouchState.MOVED || this.State == TouchState.STATIONARY;
        }
    }
    //-----
    public class cuiTouchGroupEvent : cuiInputEvent, iSerializable
    {
        /// <summary>
        /// The dictionary is left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Int32, cuiTouchEvent> touches = new Dictionary<Int32, cuiTouchEvent>();
        //---
        public cuiTouchGroupEvent(Dictionary<Int32, cuiTouchEvent> touches)
        {
            // A null argument keeps the empty dictionary; otherwise the caller's dictionary is
            // stored by reference, so later changes to it show in this group.
            if (touches != null) this.touches = touches;
        }
        //---
        public cuiTouchGroupEvent()
        {
        }
        //--
        public override InputEventType getInputEventType()
        {
            return InputEventType.TouchGroup;
        }
        //---
        public Int32 touchCount()
        {
            return this.touches.Count;
        }
        //--
        public cuiTouchGroupEvent getTouchesIn(Regioni region)
        {
            // The new dictionary is filled with the same event objects, so changing an event in
            // the result also changes it here.
            Dictionary<int, cuiTouchEvent> touches = new Dictionary<int, cuiTouchEvent>();
            foreach (KeyValuePair<int, cuiTouchEvent> keyValue in this.touches)
            {
                // Only the touch's current position is tested, not where it started.
                if (region.contains(keyValue.Value.Pos))
                {
                    touches.Add(keyValue.Key, keyValue.Value);
                }
            }
            return new cuiTouchGroupEvent(touches);
        }
        //---
        public cuiTouchGroupEvent getTouchesByStateIn(Regionf region, cuiTouchEvent.TouchState state)
        {
            Dictionary<int, cuiTouchEvent> touches = new Dictionary<int, cuiTouchEvent>();
            foreach (KeyValuePair<int, cuiTouchEvent> keyValue in this.touches)
            {
                // Both conditions must hold; the state test runs first, so the region is checked
                // only for touches already in that state.
                if (keyValue.Value.State == state && region.contains(keyValue.Value.Pos))
                {
                    touches.Add(keyValue.Key, keyValue.Value);
                }
            }
            return new cuiTouchGroupEvent(touches);
        }
        //---
        public cuiTouchGroupEvent getTouchesByState(cuiTouchEvent.TouchState state)
        {
            Dictionary<int, cuiTouchEvent> touches = new Dictionary<int, cuiTouchEvent>();
            foreach (KeyValuePair<int, cuiTouchEvent> keyValue in this.touches)
            {
                if (keyValue.Value.State == state)
                {
                    touches.Add(keyValue.Key, keyValue.Value);
                }
            }
            return new cuiTouchGroupEvent(touches);
        }
        //----
        public Boolean touchDown(Int32 fingerID)
        {
            cuiTouchEvent ev = null;
            // TryGetValue avoids a KeyNotFoundException when the finger is absent, and an absent
            // finger counts as not down.
            if (touches.TryGetValue(fingerID, out ev))
            {
                return ev.touchDown();
            }
            return false;
        }
        public Boolean isTouch(Int32 fingerID, cuiTouchEvent.TouchState state)
        {
            cuiTouchEvent ev = null;
            if (touches.TryGetValue(fingerID, out ev))
            {
                // An absent finger gives false for every state, so false cannot tell an absent
                // finger from one in a different state.
                return ev.State == state;
            }
            return false;
        }
    }
}
