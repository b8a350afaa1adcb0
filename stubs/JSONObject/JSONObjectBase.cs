// A stand-in for the vendored Unity asset "JSONObject": the small JSON parser and printer that its two copies (JSONObject_v1, JSONObject_v2) share.
// As in the asset, str holds a string as it stands between its quotes: AddField callers escape it first, the printer writes it as is, the parser keeps escapes as written.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JSONObjectCommon
{
	// What the two copies share; T is the copy's own JSONObject.
	public class JSONObjectBase<T> where T : JSONObjectBase<T>, new()
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		public Type type = Type.NULL;
		public List<T> list;
		public List<string> keys;
		public string str;
		public float n;
		public bool b;

		protected void Init(Type t)
		{
			type = t;
			if (t == Type.OBJECT || t == Type.ARRAY)
				list = new List<T>();
			if (t == Type.OBJECT)
				keys = new List<string>();
		}

		// Parses json; text that is not JSON gives a NULL object, as the asset did.
		protected void Parse(string json)
		{
			int i = 0;
			if (json == null || !ParseValue(json, ref i, this) || !AtEnd(json, ref i))
			{
				type = Type.NULL;
				list = null;
				keys = null;
				str = null;
			}
		}

		public void AddField(string name, string val)
		{
			T s = new T();
			s.Init(Type.STRING);
			s.str = val;
			AddField(name, s);
		}

		/// <summary>
		/// The asset turns a NULL or ARRAY object into an OBJECT here. This stub throws unless the
		/// object was made as an OBJECT.
		/// </summary>
		public void AddField(string name, T obj)
		{
			keys.Add(name);
			list.Add(obj);
		}

		/// <summary>
		/// The asset turns any non-array into an ARRAY here. This stub throws on a NULL, and on an
		/// OBJECT it adds without a key.
		/// </summary>
		public void Add(T obj)
		{
			list.Add(obj);
		}

		protected string Text()
		{
			StringBuilder sb = new StringBuilder();
			Print(sb);
			return sb.ToString();
		}

		public override string ToString()
		{
			return Text();
		}

		void Print(StringBuilder sb)
		{
			switch (type)
			{
			case Type.STRING:
				sb.Append('"').Append(str).Append('"');
				break;
			case Type.NUMBER:
				sb.Append(n.ToString(CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					sb.Append('"').Append(keys[i]).Append("\":");
					list[i].Print(sb);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					list[i].Print(sb);
				}
				sb.Append(']');
				break;
			default:
				sb.Append("null");
				break;
			}
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		static bool AtEnd(string s, ref int i)
		{
			SkipSpace(s, ref i);
			return i == s.Length;
		}

		// Reads the text between two quotes (escapes kept as written); i ends after the closing quote.
		static bool ParseString(string s, ref int i, out string result)
		{
			result = null;
			int start = ++i;
			while (i < s.Length && s[i] != '"')
			{
				if (s[i] == '\\')
					i++;
				i++;
			}
			if (i >= s.Length)
				return false;
			result = s.Substring(start, i - start);
			i++;
			return true;
		}

		static bool ParseWord(string s, ref int i, string word)
		{
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0)
				return false;
			i += word.Length;
			return true;
		}

		static bool ParseValue(string s, ref int i, JSONObjectBase<T> into)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
				return false;
			char c = s[i];
			if (c == '{')
			{
				into.type = Type.OBJECT;
				into.list = new List<T>();
				into.keys = new List<string>();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}')
				{
					i++;
					return true;
				}
				while (true)
				{
					SkipSpace(s, ref i);
					string key;
					if (i >= s.Length || s[i] != '"' || !ParseString(s, ref i, out key))
						return false;
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':')
						return false;
					i++;
					T value = new T();
					if (!ParseValue(s, ref i, value))
						return false;
					into.keys.Add(key);
					into.list.Add(value);
					SkipSpace(s, ref i);
					if (i >= s.Length)
						return false;
					if (s[i] == '}')
					{
						i++;
						return true;
					}
					if (s[i] != ',')
						return false;
					i++;
				}
			}
			if (c == '[')
			{
				into.type = Type.ARRAY;
				into.list = new List<T>();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']')
				{
					i++;
					return true;
				}
				while (true)
				{
					T value = new T();
					if (!ParseValue(s, ref i, value))
						return false;
					into.list.Add(value);
					SkipSpace(s, ref i);
					if (i >= s.Length)
						return false;
					if (s[i] == ']')
					{
						i++;
						return true;
					}
					if (s[i] != ',')
						return false;
					i++;
				}
			}
			if (c == '"')
			{
				into.type = Type.STRING;
				return ParseString(s, ref i, out into.str);
			}
			if (c == 't' || c == 'f')
			{
				into.type = Type.BOOL;
				into.b = c == 't';
				return ParseWord(s, ref i, into.b ? "true" : "false");
			}
			if (c == 'n')
			{
				into.type = Type.NULL;
				return ParseWord(s, ref i, "null");
			}
			int start = i;
			while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.' || s[i] == 'e' || s[i] == 'E'))
				i++;
			into.type = Type.NUMBER;
			return i > start && float.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out into.n);
		}
	}
}
