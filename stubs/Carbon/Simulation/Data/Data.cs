// Stand-in for the simulation's attribute data (Carbon.Simulation.Data): blueprint data the simulation loads and the
// presentation reads, as plain data.
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation;

namespace Carbon.Simulation.Data
{
    public sealed class Tag
    {
        public string Name { get; set; }
    }

    public class AbilityAttributes
    {
    }

    public enum AbilityTriggerEventID
    {
        Invalid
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
