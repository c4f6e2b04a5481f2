/*
 * A blueprint element holding a projectile's presentation triggers, keyed by projectile trigger
 * event id. It implements the post-processing load hook with an empty body.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Events;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class ProjectileViewAttributes : EntityBlueprintElement, IPostProcessed
    {
        [PropertyMetadata( true, "Event Triggers", "Triggers", "The FX to trigger in response to projectile trigger events" )]
        public EventTriggerCollection<ProjectileTriggerEventID, ProjectilePresEventTrigger> EventTriggers { get; set; }

        /// <summary>
        /// NoInlining keeps this empty hook as a real call. It does no work when loaded.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        void IPostProcessed.OnLoad( IAttributeDatabase attributeDB )
        {
        }
    }
}
