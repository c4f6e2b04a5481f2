// Stand-in for UnityEngine.Debug: the console log.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void Assert(bool condition)
        {
            // A failed assertion is written as an error line; Unity logs it as an assertion-type
            // entry instead.
            if (!condition)
                LogError("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                LogError("Assertion failed: " + message);
        }
    }
}
