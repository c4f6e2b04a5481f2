// Stand-in for the simulation's timer queue (Carbon.Simulation.Util): actions to run once game time has passed a delay;
// the host runs the due ones each frame with RunDue.
using System;
using System.Collections.Generic;

namespace Carbon.Simulation.Util
{
    public static class GameTimerQueue
    {
        private static readonly List<KeyValuePair<float, Action>> sEvents = new List<KeyValuePair<float, Action>>();
        private static float sTime;

        public static void TimedEvent(float delay, Action action)
        {
            sEvents.Add(new KeyValuePair<float, Action>(sTime + delay, action));
        }

        public static void RunDue(float deltaTime)
        {
            sTime += deltaTime;
            foreach (var timedEvent in sEvents.ToArray())
            {
                if (timedEvent.Key <= sTime)
                {
                    sEvents.Remove(timedEvent);
                    timedEvent.Value();
                }
            }
        }
    }
}
