/*
 * Pooled synchronous event reporting that a heat-map cluster crossed a threshold. It carries the
 * threshold, the heat-map entity, its cluster tracker and a normalized position. GetEvent reserves
 * an instance and fills it; OnEventReleased resets every value to default so a reused event holds
 * no data from its last post.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    public sealed class HeatMapClusterThresholdHitEvent : SynchronousEvent<HeatMapClusterThresholdHitEvent>
    {
        public HeatMapThreshold Threshold { get; private set; }
        public Entity<Pres> HeatMap { get; private set; }
        public InfluenceMapClusterTracker<Real> ClusterTracker { get; private set; }
        public Vector2 NormalizedPosition { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HeatMapClusterThresholdHitEvent GetEvent(HeatMapThreshold threshold, Entity<Pres> heatMap,
            InfluenceMapClusterTracker<Real> clusterTracker, Vector2 normalizedPosition)
        {
            // Properties have private setters, so GetEvent is the only way to fill them.
            HeatMapClusterThresholdHitEvent thresholdHitEvent = Reserve();
            thresholdHitEvent.Threshold = threshold;
            thresholdHitEvent.HeatMap = heatMap;
            thresholdHitEvent.ClusterTracker = clusterTracker;
            thresholdHitEvent.NormalizedPosition = normalizedPosition;
            return thresholdHitEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // Every property is reset before the event returns to the pool.
            Threshold = default;
            HeatMap = default;
            ClusterTracker = default;
            NormalizedPosition = default;
        }
    }
}
