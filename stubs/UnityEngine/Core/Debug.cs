// Stand-in for Unity's engine (UnityEngine): Debug, the log written to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        internal static void LogException(Exception e) { LogError(e); }
        // Nothing is drawn headless.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
