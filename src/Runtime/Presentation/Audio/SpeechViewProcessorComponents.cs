using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Marks an entity that hears speech; whether it is busy reacting to one.
    /// </summary>
    public sealed class SpeechReceivingComponent : PooledComponentBase<Pres, SpeechReceivingComponent>
    {
        public bool IsBusy;
    }

    /// <summary>
    /// What a listener attends to: the simulation entity speaking to it, the token its stimulus-response requests are
    /// filed under, and the victim score past which the speech interrupts it.
    /// </summary>
    public sealed class SpeechAttentionComponent : PooledComponentBase<Pres, SpeechAttentionComponent>
    {
        public Entity<Sim> SpeakingEntity;
        public StimulusResponseRequestTokenAttachment StimulusResponseRequestToken;
        public float SpeechVictimThreshold;
    }

    /// <summary>
    /// Marks the player's character.
    /// </summary>
    public sealed class PlayerCharacterComponent : PooledComponentBase<Pres, PlayerCharacterComponent>
    {
    }

    /// <summary>
    /// Marks a companion of the player's character.
    /// </summary>
    public sealed class CompanionComponent : PooledComponentBase<Pres, CompanionComponent>
    {
    }

    /// <summary>
    /// Marks an entity that is engaging an enemy.
    /// </summary>
    public sealed class EngagingComponent : PooledComponentBase<Pres, EngagingComponent>
    {
    }

    /// <summary>
    /// Marks a victim faction.
    /// </summary>
    public sealed class VictimComponent : PooledComponentBase<Pres, VictimComponent>
    {
    }

    /// <summary>
    /// Marks the player's faction.
    /// </summary>
    public sealed class PlayerFactionComponent : PooledComponentBase<Pres, PlayerFactionComponent>
    {
    }
}
