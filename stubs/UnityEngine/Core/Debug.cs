// Part of the Unity engine stand-in: Debug, one line on the console per call, prefixed by its level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object consoleLock = new object();

        public static void Log(object message)
        {
            Write("Log", message);
        }

        /// <summary>
        /// Every overload here ignores the context object, while Unity uses it to select the object
        /// in the editor console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null)
            {
                Write("Exception", "null");
                return;
            }
            string text = exception.GetType().FullName + ": " + exception.Message;
            string trace = exception.StackTrace;
            if (!string.IsNullOrEmpty(trace))
            {
                // The first frame of the game's code (or the first frame when none is outside System).
                string[] frames = trace.Split('\n');
                string first = frames[0].Trim();
                foreach (string frame in frames)
                {
                    if (!frame.Trim().StartsWith("at System.", StringComparison.Ordinal))
                    {
                        first = frame.Trim();
                        break;
                    }
                }
                // Only this one frame is printed, while Unity logs the whole stack trace.
                text += " (" + first + ")";
            }
            Write("Exception", text);
        }

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            text = text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", " | ");
            lock (consoleLock)
            {
                Console.Out.WriteLine(level + ": " + text);
                Console.Out.Flush();
            }
        }
    }
}
