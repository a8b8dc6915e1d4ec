// Stand-in for UnityEngine.Debug and UnityEngine.LogType (Unity engine): writes "[Log] msg" etc. to the console and raises the log callbacks.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored, unlike Unity, which ties the message to that object.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stackTrace = exception.StackTrace ?? "";
            Console.Out.WriteLine("[Exception] " + condition + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            Application.RaiseLog(condition, stackTrace, LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(Prefix(type) + text);
            // Log callbacks get an empty stack trace, where Unity supplies the caller's stack.
            Application.RaiseLog(text, "", type);
        }

        static string Prefix(LogType type)
        {
            switch (type)
            {
                case LogType.Warning: return "[Warning] ";
                case LogType.Error: return "[Error] ";
                case LogType.Assert: return "[Assert] ";
                case LogType.Exception: return "[Exception] ";
                default: return "[Log] ";
            }
        }
    }
}
