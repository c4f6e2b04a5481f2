// Stand-in for the Carbon engine's logging (Carbon.Core.Logging): messages go to the console, a debug message only
// when its tag is switched on (the message is then built).
using System;
using System.Collections.Generic;

namespace Carbon.Core.Logging
{
    public enum LogTag
    {
        TriggerBoundFX
    }

    public interface ILogger
    {
        void Log(string message);
    }

    public static class Logger
    {
        public static void Error(string message)
        {
            Console.Error.WriteLine("error: " + message);
        }

        public static void Warning(string message)
        {
            Console.Error.WriteLine("warning: " + message);
        }
    }

    public static class Log
    {
        public static void Error(string message)
        {
            Logger.Error(message);
        }
    }

    public static class CarbonLogger
    {
        public static readonly HashSet<LogTag> sEnabledDebugTags = new HashSet<LogTag>();

        public static void LogDebug(LogTag tag, Func<string> message)
        {
            if (sEnabledDebugTags.Contains(tag))
                Console.WriteLine($"[{tag}] {message()}");
        }

        public static void LogError(LogTag tag, string message)
        {
            Console.Error.WriteLine($"error: [{tag}] {message}");
        }
    }
}
