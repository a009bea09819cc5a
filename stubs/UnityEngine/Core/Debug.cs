// Stand-in for UnityEngine.Debug: writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to point at that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
		public static void LogException(Exception exception, Object context) { Write(exception, LogType.Exception); }

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Exception e = message as Exception;
			string stack = e != null ? e.StackTrace ?? "" : "";
			if (e != null) text = e.GetType().Name + ": " + e.Message;
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type + ": ";
			(type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error).WriteLine(prefix + text + (stack.Length > 0 ? "\n" + stack : ""));
			Application.RaiseLog(text, stack, type);
		}
	}
}
