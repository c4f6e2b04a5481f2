using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A bound FX an entity asked for is loaded: its prefab's path and particle binding.
    /// </summary>
    public sealed class FXLoadCompleteEvent : SynchronousEvent<FXLoadCompleteEvent>
    {
        public Entity<Pres> Entity { get; private set; }
        public string PrefabPath { get; private set; }
        public int ParticleBinding { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXLoadCompleteEvent GetEvent(Entity<Pres> entity, string prefabPath, int particleBinding)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.PrefabPath = prefabPath;
            ev.ParticleBinding = particleBinding;
            return ev;
        }
    }
}
