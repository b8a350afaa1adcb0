/*
 * Input event that stamps the local time when it is created and carries a used flag. Subclasses
 * report their kind through getInputEventType. A handler calls use() to consume the event, and
 * receivers that check Used can then skip it.
 */
using UnityEngine;

using System;

using Castle.Calcifer;
using Castle.Attributes;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;
using Castle.Utilities.Expressions;
using Castle.Utilities.Mathematics;
using Castle.Units;

namespace Castle {
    public class cuiInputEvent : cuiObject {

        public enum InputEventType {
            Input, Mouse, Touch, TouchGroup, Key,
        }

        public cuiInputEvent() {
            time = DateTime.Now;
        }

        #region Time Stamp
		private DateTime time;
		public DateTime TimeStamp {
			get {
				return time;
			}
			set {
				time = value;
			}
		}
		#endregion
		#region Used Flag
		protected bool used = false;

		public virtual cuiInputEvent.InputEventType getInputEventType() {
			return InputEventType.Input;
		}

		public bool Used {
			get {
				return used;
			}
		}
		public void use() {
			used = true;
		}
		#endregion
	}
}
