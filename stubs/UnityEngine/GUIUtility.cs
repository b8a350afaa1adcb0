// A plain stand-in for Unity's GUIUtility: per-control state objects and the control that has the keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIUtility
	{
		static readonly Dictionary<KeyValuePair<Type, int>, object> s_StateObjects = new Dictionary<KeyValuePair<Type, int>, object>();

		public static int keyboardControl { get; set; }

		public static object GetStateObject(Type t, int controlID)
		{
			KeyValuePair<Type, int> key = new KeyValuePair<Type, int>(t, controlID);
			object state;
			if (!s_StateObjects.TryGetValue(key, out state))
			{
				state = Activator.CreateInstance(t);
				s_StateObjects[key] = state;
			}
			return state;
		}

		internal static void Reset()
		{
			s_StateObjects.Clear();
			keyboardControl = 0;
		}
	}
}
