// A plain stand-in for Unity's Debug: log lines to the console (stdout), safe from any thread; the host keeps them (Host.GetLogLines).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();
		static readonly List<string> s_Lines = new List<string>();

		/// <summary>
		/// Always false here; Unity gives true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			lock (s_Lock)
			{
				s_Lines.Add(line);
				Console.WriteLine(line);
			}
		}

		public static void Log(object message)
		{
			Write("", message);
		}

		/// <summary>
		/// context is ignored here, unlike in Unity's Editor console.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write("Exception: ", exception);
		}

		internal static string[] GetLines()
		{
			lock (s_Lock)
				return s_Lines.ToArray();
		}

		internal static void ClearLines()
		{
			lock (s_Lock)
				s_Lines.Clear();
		}
	}
}
