/*
 * Pooled view of a production queue: its active slot count, total queue size, queue tag and two
 * collections of item views. Reserve takes an instance from a static pool of 8 and sets the counts
 * and tag; Release returns it to the pool. Both run DEBUG-only validation.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Pooling;
using Carbon.Simulation.Data;
using UnityEngine.Assertions;

using Logger = Carbon.Core.Logging.Logger;

namespace Carbon.Presentation.Unity
{
    public sealed class ProductionQueueView
    {
        private static int kInvalidNumber = -1;
        private static StackPool<ProductionQueueView> sProductionQueueViewPool = new StackPool<ProductionQueueView>(8, "ProductionQueueViewPool");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePool() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPool() { }

        public int ActiveSlots;


        public int QueueSize;

        /// <summary>
        /// Both collections are created once per instance and kept across pooling; nothing in
        /// OnRelease empties them.
        /// </summary>
        public readonly Collection<ProductionItemView> ProductionSlotsViewCollection = new Collection<ProductionItemView>();

        public readonly ProductionItemViews ProductionQueueViewCollection = new ProductionItemViews();

        public Tag QueueTag;

        /// <summary>
        /// Items and Tag are read-only aliases for ProductionQueueViewCollection and QueueTag.
        /// </summary>
        public ProductionItemViews Items => ProductionQueueViewCollection;

        public Tag Tag => QueueTag;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProductionQueueView Reserve(int activeSlots, int queueSize, Tag queueTag)
        {
            ProductionQueueView productionQueueView = sProductionQueueViewPool.RequestObject(false);
            productionQueueView.ActiveSlots = activeSlots;
            productionQueueView.QueueSize = queueSize;
            productionQueueView.QueueTag = queueTag;
            AssertProductionQueueViewIsValid(productionQueueView);
            return productionQueueView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Release(ProductionQueueView productionQueueView)
        {
            AssertProductionQueueViewIsValid(productionQueueView);
            sProductionQueueViewPool.ReleaseObject(productionQueueView);
        }

        /// <summary>
        /// Requires ActiveSlots to be strictly below QueueSize and the tag to be valid: 2 active of
        /// 5 passes, while 5 of 5 fails. The error log before the assert records both numbers, so a
        /// failure shows the values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("DEBUG")]
        private static void AssertProductionQueueViewIsValid(ProductionQueueView productionQueueView)
        {
            if (productionQueueView.ActiveSlots >= productionQueueView.QueueSize)
            {
                Logger.Error($"ActiveSlots {productionQueueView.ActiveSlots} Queue size {productionQueueView.QueueSize}");
            }

            Assert.IsTrue(productionQueueView.ActiveSlots < productionQueueView.QueueSize, "Object was tried to be released multiple times!");
            Assert.IsTrue(productionQueueView.QueueTag != Tag.InvalidTag, "Tried to create production queue view with invalid tag!");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRelease() { }
    }
}
