// A plain stand-in for Unity's GameObject: components, active state, the scene list, Find by "/" path, deep clone.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_Scene = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			Host.UpdateActivationRecursive(this);
		}

		GameObject(string name, bool isAsset)
		{
			this.name = name;
			m_IsAsset = isAsset;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (!isAsset)
				s_Scene.Add(this);
		}

		// A prefab-like GameObject outside the scene (what Resources.Load<GameObject> gives).
		internal static GameObject CreateAsset(string name)
		{
			return new GameObject(name, true);
		}

		internal static List<GameObject> SceneObjects()
		{
			return new List<GameObject>(s_Scene);
		}

		internal static void RemoveFromScene(GameObject go)
		{
			s_Scene.Remove(go);
		}

		internal static void ClearScene()
		{
			s_Scene.Clear();
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_IsAsset || m_Destroyed)
					return false;
				Transform parent = m_Transform.m_Parent;
				return (object)parent == null || parent.m_GameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			Host.UpdateActivationRecursive(this);
		}

		public void SetActiveRecursively(bool state)
		{
			m_ActiveSelf = state;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.SetActiveRecursively(state);
			Host.UpdateActivationRecursive(this);
		}

		void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Host.Register(c);
			Host.UpdateActivation(c);
			return c;
		}

		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in s_Scene)
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.name != parts[i])
						break;
				}
				if (i < 0 && (!fromRoot || (object)t.m_Parent == null))
					return go;
			}
			return null;
		}

		static bool NameMatches(Type type, string typeName)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t.Name == typeName)
					return true;
			}
			return false;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (NameMatches(c.GetType(), type) && !c.m_Destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					result.Add(c);
			}
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(type, includeInactive, result);
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, false, found);
			return found.Count > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, false, found);
			return found.ToArray();
		}

		// Instantiate: a deep copy of the hierarchy; fields copied by reflection, references inside the hierarchy remapped.
		internal static GameObject CloneHierarchy(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
			List<GameObject> clones = new List<GameObject>();
			GameObject root = CloneShallow(original, null, map, clones);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			}
			foreach (GameObject go in clones)
			{
				s_Scene.Add(go);
				foreach (Component c in go.m_Components)
					Host.Register(c);
			}
			Host.UpdateActivationRecursive(root);
			return root;
		}

		static GameObject CloneShallow(GameObject original, Transform parent, Dictionary<Object, Object> map, List<GameObject> clones)
		{
			GameObject go = new GameObject(original.name, true);
			go.m_IsAsset = false;
			go.layer = original.layer;
			go.hideFlags = original.hideFlags;
			go.m_ActiveSelf = original.m_ActiveSelf;
			clones.Add(go);
			map[original] = go;
			Transform t = go.m_Transform;
			Transform ot = original.m_Transform;
			map[ot] = t;
			t.m_LocalPosition = ot.m_LocalPosition;
			t.m_LocalRotation = ot.m_LocalRotation;
			t.m_LocalScale = ot.m_LocalScale;
			if ((object)parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in original.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in ot.m_Children)
				CloneShallow(child.m_GameObject, t, map, clones);
			return go;
		}

		// Engine components copy every field (an Animation then gets states of its own); scripts copy what Unity serializes
		// (public or [SerializeField]), lists, arrays and [Serializable] classes as copies; other fields keep what the
		// constructor gave them.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			Behaviour b = from as Behaviour;
			if (b != null)
				((Behaviour)to).m_Enabled = b.m_Enabled;
			bool engine = from.GetType().Assembly == typeof(GameObject).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (engine)
						f.SetValue(to, Remap(f.GetValue(from), map));
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
			}
			Animation animation = to as Animation;
			if (animation != null)
				animation.CopyStates();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if ((object)o != null && map.TryGetValue(o, out mapped))
				return mapped;
			return value;
		}

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			// A null field stays null in the copy; Unity gives a [Serializable] class field a new
			// instance instead.
			if (value == null || value is Object || value is string || value.GetType().IsValueType)
				return Remap(value, map);
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CloneValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in (System.Collections.IList)value)
					list.Add(CloneValue(item, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			// A public or [SerializeField] field of any other reference type, such as a
			// Dictionary, ends up holding the original's same object. Unity does not serialize
			// such types, so its copy keeps the constructor's value.
			return value;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object x, Object y)
			{
				return (object)x == (object)y;
			}

			public int GetHashCode(Object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}
	}
}
