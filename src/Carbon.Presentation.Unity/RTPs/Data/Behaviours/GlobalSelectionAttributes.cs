/*
 * Holds selection-wide settings: a required tag used to tell whether the HQ is part of the current
 * selection, and a distance limit for grouping selected entities into one group.
 */
namespace Carbon.Presentation.Unity.Data
{
    using System.Runtime.CompilerServices;
    using Carbon.Attributes;
    using Carbon.Core;
    using Carbon.Core.Numerics.Q64;
    using Carbon.Simulation.Data;

    [AttributeType]
    public sealed class GlobalSelectionAttributes : ObjectBase
    {
        Reference<Tag> m_HQTag;
        /// <summary>
        /// Stored as the Real type from the Q64 numerics namespace, not float; the ValueRange
        /// attribute sets its lower bound to zero with no upper bound.
        /// </summary>
        Real m_Distance;

        [RequiredReference]
        [PropertyMetadata(true, "HQ Tag", "Tags", Description = "Tag to be compared with the tags in the current selection to determine whether the HQ is selected")]
        public Reference<Tag> HQTag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_HQTag;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_HQTag = value;
            }
        }

        [ValueRange(MinValue = 0.0)]
        [PropertyMetadata(true, "Distance", "Grouping", Description = "The maximum distance between two entities to consider them part of the same group")]
        public Real Distance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Distance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Distance = value;
            }
        }
    }
}
