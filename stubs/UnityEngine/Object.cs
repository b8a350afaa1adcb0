// A plain stand-in for Unity's Object: name, instance id, "fake null" after Destroy, Destroy/Instantiate/FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceID = 0;

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = NewInstanceID();
		}

		static int NewInstanceID()
		{
			return System.Threading.Interlocked.Add(ref s_nextInstanceID, 2);
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && (object)c.m_GameObject != null)
					return c.m_GameObject.name;
				return m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.m_GameObject != null)
					c.m_GameObject.name = value;
				else
					m_Name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
				return false;
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return (object)x == (object)y;
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		// Unity destroys at the end of the frame; the host runs the queue (Host.Step).
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
				return;
			Host.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			Host.DestroyNow(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] found = FindObjectsOfType(typeof(T));
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					result.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
						result.Add(c);
				}
			}
			// as Unity: the array is of the asked type, so "(T[])FindObjectsOfType(typeof(T))" works
			Object[] typed = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), result.Count);
			result.CopyTo(typed);
			return typed;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			if (go != null)
				return GameObject.CloneHierarchy(go);
			Component comp = original as Component;
			if (comp != null)
			{
				GameObject clone = GameObject.CloneHierarchy(comp.gameObject);
				int index = comp.gameObject.m_Components.IndexOf(comp);
				return clone.m_Components[index];
			}
			Object copy;
			ConstructorInfo copyCtor = original.GetType().GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { original.GetType() }, null);
			if (copyCtor != null)
				copy = (Object)copyCtor.Invoke(new object[] { original });
			else
			{
				// MemberwiseClone copies fields shallowly, so an array field of the original is
				// shared with the copy here, whereas Unity's Instantiate gives the copy its own
				// array.
				copy = (Object)original.MemberwiseClone();
				copy.m_InstanceID = NewInstanceID();
			}
			copy.m_Name = original.m_Name + "(Clone)";
			copy.m_Destroyed = false;
			return copy;
		}
	}
}
