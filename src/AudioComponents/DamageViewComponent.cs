/*
 * Pooled presentation component that holds an entity's DamageViewAttributes plus per-entity damage
 * state: an active effect entity and two threshold flags, all written elsewhere. Reserve(attrs)
 * takes an instance from the pool and attaches the attributes. OnPoolObjectReleased returns every
 * member to its default, so a reused instance starts with no attributes, no effect entity and both
 * flags false.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Audio;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class DamageViewComponent : PooledComponentBase<Pres, DamageViewComponent>
    {
        public Entity<Pres> ActiveDamageFX;
        public bool SmokeThresholdReached;
        public bool FireThresholdReached;

        public DamageViewAttributes Attrs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DamageViewComponent Reserve(DamageViewAttributes attrs)
        {
            var instance = Reserve();
            instance.Attrs = attrs;

            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            Attrs = null;
            ActiveDamageFX = null;
            SmokeThresholdReached = false;
            FireThresholdReached = false;
        }
    }
}
