using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Castle.Serialization
{
	/// <summary>
	/// Reflection helpers for Castle's serialization.
	/// </summary>
	public static class SerializationInfo
	{
		/// <summary>
		/// The concrete classes that derive from (or implement) the given type, in all loaded assemblies.
		/// </summary>
		public static List<Type> InheritableClassesFrom(Type type)
		{
			return CogentTestSuite.Utility.InheritableClassesFrom(type, false);
		}

		/// <summary>
		/// The type with this full name, searched in all loaded assemblies.
		/// </summary>
		public static Type GetType(string typeName)
		{
			Type type = Type.GetType(typeName);
			if (type != null)
				return type;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null)
					return type;
			}
			return null;
		}

		/// <summary>
		/// Every object of type T held by the fields of obj (also inside lists and arrays held by them), with the field that holds it.
		/// depth is the number of levels of objects whose fields are searched (1: only obj's own fields).
		/// </summary>
		public static Dictionary<T, FieldInfo> reflectAllMembers_Info<T>(object obj, int depth) where T : class
		{
			Dictionary<T, FieldInfo> found = new Dictionary<T, FieldInfo>(ReferenceEqualityComparer.Instance);
			reflectMembers(obj, depth, found);
			return found;
		}

		private static void reflectMembers<T>(object obj, int depth, Dictionary<T, FieldInfo> found) where T : class
		{
			if (obj == null || depth <= 0)
				return;

			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(obj);
					if (value is string || value == null)
						continue;

					IEnumerable items = value as IEnumerable;
					if (items != null && !(value is T))
					{
						foreach (object item in items)
							reflectValue(item, field, depth, found);
					}
					else
					{
						reflectValue(value, field, depth, found);
					}
				}
			}
		}

		private static void reflectValue<T>(object value, FieldInfo field, int depth, Dictionary<T, FieldInfo> found) where T : class
		{
			T match = value as T;
			if (match != null)
				found[match] = field;
			else if (value != null && !(value is string) && !value.GetType().IsPrimitive)
				reflectMembers(value, depth - 1, found);
		}
	}
}
