// Stand-in for UnityEngine's Debug (Unity engine): log lines to standard error.
using System;

namespace UnityEngine {
    public static class Debug {
        public static bool isDebugBuild;
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }
}
