using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Visitors of the bound FX the FX spawner service has spawned.
    /// </summary>
    public static class FXSpawnVisitors
    {
        /// <summary>
        /// Picks the bound FX to despawn by its key: a bound FX attribute (every instance of it), or a stop event (the
        /// event's bound FX on its entity; no bound FX: all of the entity's).
        /// </summary>
        public sealed class DespawnHandle<TComponent, TKey>
        {
            private readonly TKey mKey;

            public DespawnHandle(TKey key)
            {
                mKey = key;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool Visit(Entity<Pres> host, FXBaseComponent component)
            {
                switch (mKey)
                {
                    case BoundFXAttribute boundFX:
                        return boundFX.Equals(component.Binding);
                    case FXStopEvent stopEvent:
                        return host == stopEvent.Entity && (stopEvent.BoundFX == null || stopEvent.BoundFX.Equals(component.Binding));
                    default:
                        return false;
                }
            }
        }
    }
}
