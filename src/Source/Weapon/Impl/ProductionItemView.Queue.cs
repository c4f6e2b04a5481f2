using System.Linq;
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed partial class ProductionItemView
    {
        /// <summary>
        /// The item's place in its queue's view: its id, its view's instance, its progress (with and without the
        /// simulation's subframe), its producer's simulation entity, its progress pip, and whether the camera may focus it.
        /// </summary>
        public int ProductionItemID = ProductionComponent.kInvalidProductionItemID;
        public GameObject ViewInstance;
        public float Progress;
        public float ProgressNoSubframe;
        public EntityId SimProducingEntityID;
        public int ProgressPipInstance;
        public bool IncludeCameraFocus;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Invalidate()
        {
            mProducer = Entity<Pres>.None;
            mItemID = -1;
            mAttributes = null;
            mProductionSlotIndex = -1;
            ProductionItemID = ProductionComponent.kInvalidProductionItemID;
            ViewInstance = null;
            Progress = ProgressNoSubframe = 0f;
        }
    }

    /// <summary>
    /// The views of a production queue's items, in order: the first is the item being produced. A view inserted takes the
    /// place of the view last removed (or goes to the end of the queue), for its producer.
    /// </summary>
    public sealed class ProductionItemViews : Collection<ProductionItemView>
    {
        public EntityId SimProducingEntityID;
        private int mRemovedIndex = -1;

        public new bool Remove(ProductionItemView itemView)
        {
            mRemovedIndex = this.TakeWhile(item => item != itemView).Count();
            return base.Remove(itemView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProductionItemView Insert(bool includeCameraFocus)
        {
            var itemView = new ProductionItemView { IncludeCameraFocus = includeCameraFocus, SimProducingEntityID = SimProducingEntityID };
            Insert(mRemovedIndex < 0 ? Count : mRemovedIndex, itemView);
            mRemovedIndex = -1;
            return itemView;
        }
    }
}
