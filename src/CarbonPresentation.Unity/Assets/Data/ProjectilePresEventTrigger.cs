/*
 * Specializes the presentation event trigger base for projectile trigger event ids.
 */
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    public sealed class ProjectilePresEventTrigger : PresEventTriggerBase<ProjectileTriggerEventID>
    {
    }
}
