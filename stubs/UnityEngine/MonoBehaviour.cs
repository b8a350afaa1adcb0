// A plain stand-in for Unity's MonoBehaviour: messages found by name on the runtime type (public or not) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			Host.AddCoroutine(c);
			c.Advance();
			return c;
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most-derived parameterless method of that name, public or not, or null.
		internal static MethodInfo FindMessage(Type type, string message)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Messages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Messages[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(message, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					found = m;
					break;
				}
			}
			byName[message] = found;
			return found;
		}

		// Calls the message if the script has it; an exception is logged and swallowed, as Unity does.
		internal void SendMessageInternal(string message)
		{
			MethodInfo m = FindMessage(GetType(), message);
			if (m == null)
				return;
			try
			{
				object result = m.Invoke(this, null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null)
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, this);
			}
			catch (Exception e)
			{
				Debug.LogException(e, this);
			}
		}
	}
}
