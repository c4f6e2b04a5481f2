/*
 * Pooled view of one item in a production queue. Reserve takes an instance from a static pool of 8
 * and fills in producer, blueprint, attributes, item id and queue tag; Release returns it to the
 * pool. StartProduction assigns the slot and aligns the presentation clock with the simulation
 * clock. BuiltPercentage derives progress from that clock and the attribute duration. Validity
 * checks run only in DEBUG builds.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Pooling;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine.Assertions;

namespace Carbon.Presentation.Unity
{
    public sealed partial class ProductionItemView
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePool() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPool() { }

        private static StackPool<ProductionItemView> sProductionItemViewPool = new StackPool<ProductionItemView>(8, "ProductionItemViewPool");

        private Entity<Pres> mProducer;
        /// <summary>
        /// -1 marks an unset id, which the DEBUG check rejects.
        /// </summary>
        private int mItemID = -1;
        private Tag mQueueTag;

        public EntityBlueprint Blueprint;

        private ProductionAttributes mAttributes;

        /// <summary>
        /// Stays -1 until StartProduction assigns a slot.
        /// </summary>
        private int mProductionSlotIndex = -1;

        /// <summary>
        /// Presentation-side elapsed time that BuiltPercentage divides by Duration; SimElapsedTime
        /// is the simulation-side value that StartProduction copies into it.
        /// </summary>
        public float PresElapsedTime = 0.0f;
        public float SimElapsedTime = 0.0f;

        /// <summary>
        /// The setters are private, so Reserve is the only way to give an instance its producer,
        /// id, tag and attributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProductionItemView Reserve(Entity<Pres> producer, EntityBlueprint blueprint, ProductionAttributes attributes, int itemID, Tag queueTag)
        {
            ProductionItemView productionItemView = sProductionItemViewPool.RequestObject(false);
            productionItemView.Blueprint = blueprint;
            productionItemView.ItemID = itemID;
            productionItemView.QueueTag = queueTag;
            productionItemView.Producer = producer;
            productionItemView.Attributes = attributes;

            AssertProductionItemViewIsValid(productionItemView);

            return productionItemView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Release(ProductionItemView productionItemView)
        {
            // The same checks run on release, so the fields must still be valid when an item is
            // released.
            AssertProductionItemViewIsValid(productionItemView);
            sProductionItemViewPool.ReleaseObject(productionItemView);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from other builds, so release builds
        /// run none of these checks. The producer must be a non-None entity that exists, the id
        /// must not be -1, attributes must be non-null and the tag must not be None.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("DEBUG")]
        private static void AssertProductionItemViewIsValid(ProductionItemView productionItemView)
        {
            Assert.IsTrue(productionItemView.Producer != Entity<Pres>.None, "Creating ItemProductionView for empty entity!");
            Assert.IsTrue(productionItemView.Producer.Exists(false), "Tried to create item production view for non-existing entity!");
            Assert.IsTrue(productionItemView.ItemID != -1, "Creating ItemProductionView for entity without a valid ID!");
            Assert.IsNotNull(productionItemView.Attributes, "Creating ItemProductionView for entity without an attieqbutes attached!");
            Assert.IsFalse(productionItemView.QueueTag == Tag.None, "Creating ItemProductionView for invalid queue tag!");
        }

        public Entity<Pres> Producer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mProducer;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mProducer = value;
            }
        }

        public int ItemID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mItemID;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mItemID = value;
            }
        }

        public Tag QueueTag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mQueueTag;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mQueueTag = value;
            }
        }

        public ProductionAttributes Attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mAttributes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mAttributes = value;
            }
        }

        public int ProductionSlotIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mProductionSlotIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mProductionSlotIndex = value;
            }
        }

        public float Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.Duration;
            }
        }

        /// <summary>
        /// Fraction of Duration elapsed on the presentation clock: 3 seconds of a 10-second
        /// duration gives 0.3. No clamping is applied. A zero Duration gives infinity under float
        /// division, or NaN when elapsed time is also zero.
        /// </summary>
        public float BuiltPercentage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.PresElapsedTime / this.Duration;
            }
        }

        /// <summary>
        /// Starts the presentation clock from the simulation's elapsed time, so progress does not
        /// restart at zero when the simulation is already ahead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartProduction(int slotIndex)
        {
            this.ProductionSlotIndex = slotIndex;
            this.PresElapsedTime = this.SimElapsedTime;
        }

        /// <summary>
        /// Resets the instance's state through Invalidate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRelease()
        {
            this.Invalidate();
        }
    }
}
