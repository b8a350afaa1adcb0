// A plain stand-in for Unity's JsonUtility.ToJson: public fields (and [SerializeField] ones) in declaration order,
// nested [Serializable] classes and structs, arrays and lists; compact, null strings as "", null arrays as [], as Unity writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null)
				return "";
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, obj.GetType());
			return sb.ToString();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Namespace == "UnityEngine" && t.IsValueType)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System";
		}

		static void WriteObject(StringBuilder sb, object obj, Type type)
		{
			sb.Append('{');
			bool first = true;
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType))
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, f.Name);
					sb.Append(':');
					WriteValue(sb, f.GetValue(obj), f.FieldType);
				}
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object value, Type type)
		{
			if (type == typeof(string))
				WriteString(sb, (string)value ?? "");
			else if (type == typeof(bool))
				sb.Append((bool)value ? "true" : "false");
			else if (type == typeof(float))
				sb.Append(FormatReal(((float)value).ToString("R", CultureInfo.InvariantCulture)));
			else if (type == typeof(double))
				sb.Append(FormatReal(((double)value).ToString("R", CultureInfo.InvariantCulture)));
			else if (type == typeof(char))
				sb.Append((int)(char)value);
			else if (type.IsEnum)
				sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (type.IsPrimitive)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (type.IsArray || type.IsGenericType)
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (value != null)
				{
					foreach (object item in (IEnumerable)value)
					{
						if (!first)
							sb.Append(',');
						first = false;
						WriteValue(sb, item, element);
					}
				}
				sb.Append(']');
			}
			else
			{
				// Nesting has no depth limit here, unlike Unity's serializer, which stops after
				// ten levels of nested classes.
				if (value == null)
					value = Activator.CreateInstance(type, true);
				WriteObject(sb, value, type);
			}
		}

		static string FormatReal(string s)
		{
			if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0 && s.IndexOf('N') < 0 && s.IndexOf('I') < 0)
				return s + ".0";
			return s;
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("X4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
