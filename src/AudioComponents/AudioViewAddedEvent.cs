/*
 * Carries a newly added presentation entity, the Transform its audio object should register under,
 * and a flag that picks the music sound bank to handlers on the presentation event system.
 * GetEvent fills an instance obtained from the base class's Get. OnEventReleased clears every
 * property, so a released event keeps no entity or Transform reference.
 */
using Carbon.Audio;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class AudioViewAddedEvent : SynchronousEvent<AudioViewAddedEvent>
    {
        /// <summary>
        /// Entity that was added.
        /// </summary>
        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Where to attach the AudioObject implementation e.g. TestHostAudioObject to.
        /// </summary>
        public Transform Parent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// AudioViewProcessor.OnAudioViewAddedEvent reads this flag. When it is true, the entity's
        /// events subscribe to the controller's music sound bank; when false, they subscribe to the
        /// bank chosen from the owning faction.
        /// </summary>
        public bool UseMusicAudioObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioViewAddedEvent GetEvent(Entity<Pres> entity, Transform parent, bool useMusicAudioObject)
        {
            var instance = Get<AudioViewAddedEvent>();

            instance.Entity = entity;
            instance.Parent = parent;
            instance.UseMusicAudioObject = useMusicAudioObject;

            return instance;
        }

        /// <summary>
        /// Resets all three properties to null or false before the instance goes back to the base
        /// class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Entity = null;
            Parent = null;
            UseMusicAudioObject = false;
        }
    }
}
