using Carbon.Audio;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// An RTPC the audio view sets: its id.
    /// </summary>
    public sealed class AudioRtpcDefinition
    {
        public AudioRtpcDefinition(string name)
        {
            RtpcId = WwiseShortID.HashString(name);
        }

        public WwiseShortID RtpcId { get; }
    }

    /// <summary>
    /// The value an entity gives an RTPC.
    /// </summary>
    public sealed class AudioRtpcValue
    {
        public float Value;
    }

    /// <summary>
    /// A switch group or value of a faction's audio.
    /// </summary>
    public sealed class AudioSwitchID
    {
        public WwiseShortID ShortId;
    }

    /// <summary>
    /// A faction's audio: the switch its members' audio objects are set to.
    /// </summary>
    public sealed class FactionViewComponent : PooledComponentBase<Pres, FactionViewComponent>
    {
        public AudioSwitchID WwiseSwitchGroup;
        public AudioSwitchID WwiseSwitchValue;
    }

    /// <summary>
    /// What an entity perceives of the player: the RTPC values of distance and of bullets' impacts and penetrations.
    /// </summary>
    public sealed class AdvancedPerceptionReceiverComponent : PooledComponentBase<Pres, AdvancedPerceptionReceiverComponent>
    {
        public sealed class Perception
        {
            public AudioRtpcValue DistanceRtpc;
        }

        public Perception PerceptionOfPlayer;
        public AudioRtpcValue BulletImpactRtpc;
        public AudioRtpcValue BulletPenetrationRtpc;
    }

    /// <summary>
    /// An entity's level: the RTPC values of its weight and size.
    /// </summary>
    public sealed class LevelComponent : PooledComponentBase<Pres, LevelComponent>
    {
        public AudioRtpcValue WeightRtpc;
        public AudioRtpcValue SizeRtpc;
    }

    /// <summary>
    /// A faction's team: the RTPC value of its dialogue.
    /// </summary>
    public sealed class FactionTeamContainerComponent : PooledComponentBase<Pres, FactionTeamContainerComponent>
    {
        public AudioRtpcValue FactionDialogueRtpc;
    }

    /// <summary>
    /// A faction's dialogue mapping: the RTPC value of its damage.
    /// </summary>
    public sealed class FactionDialogueMappingContainerComponent : PooledComponentBase<Pres, FactionDialogueMappingContainerComponent>
    {
        public AudioRtpcValue DamageRtpc;
    }

    /// <summary>
    /// An entity's faction: the RTPC value of its friendliness.
    /// </summary>
    public sealed class FactionContainerComponent : PooledComponentBase<Pres, FactionContainerComponent>
    {
        public AudioRtpcValue FriendlyRtpc;
    }

    /// <summary>
    /// Marks an entity that attacks with weapons (its child entities).
    /// </summary>
    public sealed class AttacksComponent : PooledComponentBase<Pres, AttacksComponent>
    {
    }

    /// <summary>
    /// Marks a weapon's entity.
    /// </summary>
    public sealed class WeaponViewComponent : PooledComponentBase<Pres, WeaponViewComponent>
    {
    }

    /// <summary>
    /// Marks an entity that is on screen.
    /// </summary>
    public sealed class IsOnScreenComponent : PooledComponentBase<Pres, IsOnScreenComponent>
    {
    }

    /// <summary>
    /// Marks an entity whose audio is obstructed when it is off screen; whether the camera's proxy sees it.
    /// </summary>
    public sealed class AudioObstructionComponent : PooledComponentBase<Pres, AudioObstructionComponent>
    {
        public bool HasCameraProxyVisibility;
    }
}
