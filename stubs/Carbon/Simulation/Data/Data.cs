// Stand-in for the simulation's attribute data (Carbon.Simulation.Data): blueprint data the simulation loads and the
// presentation reads, as plain data.
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation;

namespace Carbon.Simulation.Data
{
    public sealed class Tag
    {
        public static Tag None { get; } = new Tag();
        public static Tag InvalidTag { get { return None; } }

        public string Name { get; set; }
    }

    // The shapes of areas: a circle (or ring) by its radii, a cone by its radii and angle, a rectangle by its size.
    public abstract class AreaBase
    {
    }

    public class AreaCircleAttributes : AreaBase
    {
        public float OuterRadius { get; set; }
        public float InnerRadius { get; set; }
    }

    public sealed class AreaConeAttributes : AreaBase
    {
        public float OuterRadius { get; set; }
        public float InnerRadius { get; set; }
        public float ConeAngleDeg { get; set; }
    }

    public sealed class AreaRectAttributes : AreaBase
    {
        public UnityEngine.Vector2 Dimensions { get; set; }
    }

    public sealed class AreaRingAttributes : AreaBase
    {
        public float InnerRadius { get; set; }
    }

    // An ability's trigger events: the one-shot ones carry the one-shot bits.
    public enum AbilityTriggerEventID
    {
        Invalid = 0,
        ON_ADD = 1,
        ON_REMOVE = 2,
        ON_ACTIVE = 4,
        ON_INACTIVE = 8,
        ONE_SHOT_MASK = 0x100,
        ON_COMMAND_CAST = ONE_SHOT_MASK | 0x10
    }

    public interface IAbilityTargetingRequester
    {
    }

    public sealed class DiplomacyStateViewOverrideAttributes
    {
        public sealed class DiplomacyStateOverride
        {
            public DiplomacyState State { get; set; }
        }

        public DiplomacyStateOverride OverrideState { get; set; }
    }

    public sealed class InfluenceMapClusterTracker<T>
    {
    }
}
