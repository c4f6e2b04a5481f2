using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// What the audio reads of a presentation entity: its audio object, the transform that presents it, the faction that
    /// owns it and the character that speaks for it (which the simulation gives it as attributes; none: the null entity).
    /// </summary>
    public static class EntityAudioExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IAudioObject AudioObject(this Entity<Pres> entity)
        {
            // Null when the entity has no audio view component.
            return entity.GetComponent<AudioViewComponent>()?.AudioObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Presenter(this Entity<Pres> entity)
        {
            return entity.CarbonTransform.UnityTransform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Entity<Pres> GetOwningFaction(this Entity<Pres> entity)
        {
            return entity.GetReadableAttribute(PresAttributes.OwningFaction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Entity<Pres> GetPlayerCharacter(this Entity<Pres> entity)
        {
            return entity.GetReadableAttribute(PresAttributes.PlayerCharacter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Entity<Pres> GetFocusedCharacterEntity(this Entity<Pres> entity)
        {
            // Reads the same PlayerCharacter attribute as GetPlayerCharacter.
            return entity.GetReadableAttribute(PresAttributes.PlayerCharacter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Entity<Pres>? GetOwningEntity(this Entity<Pres> entity)
        {
            Entity<Pres> owner = entity.GetOwningFaction();
            // Maps the null entity to a null nullable, so callers test HasValue instead of IsNull.
            return owner.IsNull ? (Entity<Pres>?)null : owner;
        }

        // The mixing profile of the faction's audio: the faction's name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFactionAudioProfile(this Entity<Pres> entity)
        {
            Entity<Pres> faction = entity.GetOwningFaction();
            // Null, not an empty string, when the entity has no owning faction.
            return faction.IsNull ? null : faction.Name;
        }
    }
}
