/*
 * Pooled component holding an entity's receivers and a value per parameter. ProvideValue returns 0
 * for any parameter without an entry.
 */
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using System.Collections.Generic;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity;
using System.Runtime.CompilerServices;
using Carbon.Audio;

namespace Carbon.Presentation.Unity
{
    public sealed class AudioParameterControlSourceReceiverComponent : PooledComponentBase<Pres, AudioParameterControlSourceReceiverComponent>
    {
        const int kMaxReceiverCapacity = 16;

        public readonly Collection<AudioParameterControlSourceReceiver> Receivers;
        public Dictionary<WwiseShortID, float> ReceiverParameterValues;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Emptying both on release means a reused component starts with no receivers and reads
            // 0 for every parameter.
            this.Receivers.Clear();
            this.ReceiverParameterValues.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float ProvideValue(WwiseShortID parameter)
        {
            return this.ReceiverParameterValues.TryGetValue(parameter, out var val) ? val : 0;
        }
    }
}
