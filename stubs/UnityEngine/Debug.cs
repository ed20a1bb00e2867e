// Stand-in for UnityEngine.Debug: writes to the console's error stream and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[{0}] {1}", type, text);
            // Only an exception passes a stack trace here; other log types get an empty one, while
            // Unity passes one for them too.
            Application.Raise(text, message is Exception e ? e.StackTrace : String.Empty, type);
        }
    }
}
