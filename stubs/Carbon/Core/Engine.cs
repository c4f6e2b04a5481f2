// Stand-in for the Carbon engine's log (Carbon.Core).
using System;

namespace Carbon.Core
{
    public static class Engine
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }

        public static void Warn(string message)
        {
            Console.Error.WriteLine("warning: " + message);
        }
    }
}
