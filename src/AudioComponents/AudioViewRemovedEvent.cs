/*
 * Announces that a presentation entity's audio view is being removed. AudioViewProcessor answers
 * by stopping loops on the entity and its weapons, destroying its audio object and dropping its
 * entry. SpeechViewProcessor answers by cancelling the entity's speech. GetEvent fills an instance
 * from the base class's Get, and OnEventReleased clears the entity.
 */
using Carbon.Audio;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Presentation.Unity.Data;
using Carbon.Core.Services;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using ReceiverComponent = Carbon.Audio.Unity.ReceiverComponent;

namespace Carbon.Presentation.Unity
{
    public class AudioViewRemovedEvent : SynchronousEvent<AudioViewRemovedEvent>
    {
        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioViewRemovedEvent GetEvent(Entity<Pres> entity)
        {
            var instance = Get<AudioViewRemovedEvent>();

            instance.Entity = entity;
            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Entity = null;
        }
    }
}
