// Stand-in for UnityEngine.Debug: writes to standard error (the host's standard output stays clean);
// errors and exceptions are also kept in Engine.LogErrors for the tests.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Error(message == null ? "Null" : message.ToString()); }
		public static void LogException(Exception exception) { Error(exception == null ? "Null" : exception.ToString()); }

		static void Error(string text)
		{
			lock (Engine.LogErrors) Engine.LogErrors.Add(text);
			Write("Error: ", text);
		}
		static void Write(string prefix, object message) { Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
	}
}
