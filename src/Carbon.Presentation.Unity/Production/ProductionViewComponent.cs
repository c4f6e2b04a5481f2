using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A value a view shows, and whether it shows it.
    /// </summary>
    public sealed class ViewProperty<T>
    {
        /// <summary>
        /// Value is default and Enabled false until set.
        /// </summary>
        public T Value;
        public bool Enabled;
    }

    /// <summary>
    /// A producer's view: the views of its production queues (by the queues' index), its rally point's decorator
    /// (where new units arrive), direction, line and puck, and the goo it puffs while producing.
    /// </summary>
    public sealed class ProductionViewComponent : PooledComponentBase<Pres, ProductionViewComponent>
    {
        /// <summary>
        /// Never null: starts empty and is reset to empty on release; entries may be null.
        /// </summary>
        public ProductionQueueView[] QueueViews = new ProductionQueueView[0];
        public readonly ViewProperty<Vector3> RallyPointDecorator = new ViewProperty<Vector3>();
        public readonly ViewProperty<Vector3> RallyPointDirection = new ViewProperty<Vector3>();
        public readonly ViewProperty<Vector3[]> RallyPointVertices = new ViewProperty<Vector3[]>();
        public readonly ViewProperty<bool> BlackGooPuff = new ViewProperty<bool>();

        /// <summary>
        /// The rally point's puck: the view's own object.
        /// </summary>
        public GameObject RallyPointPuckInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => gameObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProductionQueueView GetViewForTag(Tag tag)
        {
            var index = GetTagIndex(tag);
            // Null when no queue view has the tag.
            return index >= 0 ? QueueViews[index] : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetTagIndex(Tag tag)
        {
            // Null slots are skipped; if two queues share a tag, the lower index wins.
            for (var index = 0; index < QueueViews.Length; index++)
            {
                if (QueueViews[index] != null && QueueViews[index].Tag == tag)
                {
                    return index;
                }
            }
            // -1 when no queue view has the tag.
            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Returns each queue view to its pool before dropping the array, so a reused component
            // starts with no queues.
            foreach (var queueView in QueueViews)
            {
                if (queueView != null)
                {
                    ProductionQueueView.Release(queueView);
                }
            }
            QueueViews = new ProductionQueueView[0];
        }
    }

    /// <summary>
    /// A follower of an uberdrain: the view of the producer it follows, its goo puffs and its cloak.
    /// </summary>
    public sealed class UberdrainFollowerComponent : PooledComponentBase<Pres, UberdrainFollowerComponent>
    {
        public Entity<Pres> PresView;
        /// <summary>
        /// Fixed at three puffs, indexes 0 to 2.
        /// </summary>
        public readonly ViewProperty<bool>[] BlackGooPuffs = { new ViewProperty<bool>(), new ViewProperty<bool>(), new ViewProperty<bool>() };
        public readonly ViewProperty<bool> HalfSphereCloak = new ViewProperty<bool>();
    }
}
