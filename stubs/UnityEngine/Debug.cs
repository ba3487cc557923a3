// Stand-in for the Unity engine (headless): Debug (messages printed to standard output, one a line).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static bool developerConsoleVisible { get; set; }
		/// <summary>
		/// Unity keeps the log type and the context object of each message; this stub prints logs,
		/// warnings and errors alike and ignores the context.
		/// </summary>
		static void Print(object message) => Console.WriteLine(message?.ToString() ?? "Null");
		public static void Log(object message) => Print(message);
		public static void Log(object message, Object context) => Print(message);
		public static void LogWarning(object message) => Print(message);
		public static void LogWarning(object message, Object context) => Print(message);
		public static void LogError(object message) => Print(message);
		public static void LogError(object message, Object context) => Print(message);
		public static void LogFormat(string format, params object[] args) => Print(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Print(string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Print(string.Format(format, args));
		public static void LogException(Exception exception) => Print(exception);
		public static void LogException(Exception exception, Object context) => Print(exception);
		public static void Assert(bool condition) { if (!condition) Print("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Print(message); }
		public static void Assert(bool condition, string message) { if (!condition) Print(message); }
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}
}
