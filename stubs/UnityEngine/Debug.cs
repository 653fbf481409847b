// Stand-in for UnityEngine.Debug: logging to the console and to Application's log callback; line drawing is plain (no renderer).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // This stand-in runs as a release player, not a development build.
        public static bool isDebugBuild
        {
            get { return false; }
        }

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
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.Error.WriteLine("Exception: " + condition + Environment.NewLine + exception.StackTrace);
            Application.CallLogCallback(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        // Lines show only in the editor's scene view; a player draws nothing, and neither does this one.
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            DrawLine(start, end, color, 0f);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            Application.CallLogCallback(text, Environment.StackTrace, type);
        }
    }
}
