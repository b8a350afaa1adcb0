// A plain stand-in for Unity's Coroutine: an IEnumerator the host steps after Update, waiting on what it yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		object m_Wait;
		int m_YieldFrame;
		float m_YieldTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}

		internal bool WaitsForEndOfFrame
		{
			get { return m_Wait is WaitForEndOfFrame; }
		}

		// Whether the yielded value lets the routine go on (in the coroutine phase after Update).
		internal bool IsReady()
		{
			if (m_Wait is WaitForEndOfFrame)
				return false;
			if (Time.frameCount <= m_YieldFrame)
				return false;
			WaitForSeconds seconds = m_Wait as WaitForSeconds;
			if (seconds != null)
				return Time.time >= m_YieldTime + seconds.m_Seconds;
			Coroutine inner = m_Wait as Coroutine;
			if (inner != null)
				return inner.m_Done;
			if (m_Wait != null)
			{
				// Any yielded object with a public bool isDone is waited on here, which Unity does
				// not do.
				PropertyInfo isDone = m_Wait.GetType().GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
				if (isDone != null && isDone.PropertyType == typeof(bool))
					return (bool)isDone.GetValue(m_Wait, null);
			}
			return true;
		}

		// Runs the routine to its next yield (nested IEnumerators run inside it).
		internal void Advance()
		{
			while (m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, m_Owner);
					m_Stack.Clear();
					break;
				}
				if (!moved)
				{
					m_Stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = top.Current;
				m_YieldFrame = Time.frameCount;
				m_YieldTime = Time.time;
				return;
			}
			m_Done = true;
		}
	}
}
