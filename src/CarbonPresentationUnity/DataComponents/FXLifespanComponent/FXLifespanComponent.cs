/*
 * Records how long an FX entity's presentation should last, using a pooled component that is added
 * only when needed. SetFXPresentationLifespan reuses the entity's existing component or reserves
 * one from the pool, and releasing the component resets it.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// How long an FX entity's presentation lasts.
    /// </summary>
    public enum FXLifespan
    {
        Default,
        Corpse
    }

    public sealed class FXLifespanComponent : PooledComponentBase<Pres, FXLifespanComponent>
    {
        public FXLifespan Lifespan { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFXPresentationLifespan(Entity<Pres> fxEntity, FXLifespan lifespan)
        {
            // A second call overwrites the lifespan rather than adding another component.
            if (!fxEntity.TryGetComponent(out FXLifespanComponent component))
            {
                component = Reserve();
                fxEntity.AddComponent(component);
            }

            component.Lifespan = lifespan;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Returns to Default, the enum's zero value, so the next holder of this component does
            // not see the previous lifespan.
            Lifespan = default;
        }
    }
}
