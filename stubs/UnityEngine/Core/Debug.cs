// Stand-in for UnityEngine.Debug: log to stdout and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This stub always returns true. In Unity it is false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        internal static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
            {
                // As Unity's console, the place the exception came from.
                Console.Out.WriteLine("  " + stackTrace.TrimStart().Split('\n')[0].Trim());
            }
            Application.RaiseLog(text, stackTrace ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    }
}
