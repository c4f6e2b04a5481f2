using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A rally point: where its line starts on the ground and where new units arrive.
    /// </summary>
    public struct RallyPoint
    {
        public Vector3 LowerPosition;
        public Vector3 Position;
    }

    /// <summary>
    /// The player assigned a producer (by its simulation id) the rally point its new units go to, and the direction
    /// they face there.
    /// </summary>
    public sealed class AssignRallyPointEvent : SynchronousEvent<AssignRallyPointEvent>
    {
        /// <summary>
        /// The producer's simulation id, not its presentation entity.
        /// </summary>
        public EntityId ProducerID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public RallyPoint RallyPoint { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Vector3 YawL3 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AssignRallyPointEvent GetEvent(EntityId producerID, RallyPoint rallyPoint, Vector3 yawL3)
        {
            // Pooled instance; all three fields are overwritten on every GetEvent.
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.RallyPoint = rallyPoint;
            ev.YawL3 = yawL3;
            return ev;
        }
    }
}
