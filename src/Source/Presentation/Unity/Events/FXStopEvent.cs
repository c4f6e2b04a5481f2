using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Stop a bound FX on an entity (no bound FX: all of them).
    /// </summary>
    public sealed class FXStopEvent : SynchronousEvent<FXStopEvent>
    {
        public BoundFXAttribute BoundFX { get; private set; }
        public Entity<Pres> Entity { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXStopEvent GetEvent(BoundFXAttribute boundFX, Entity<Pres> entity)
        {
            var ev = GetEvent();
            ev.BoundFX = boundFX;
            ev.Entity = entity;
            return ev;
        }
    }
}
