/*
 * Binds a selection name to a requirement that applies to every selectable when that named
 * selection is requested. Both members carry RequiredReference, including the plain string name.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class SelectionAttributes : ObjectBase
    {
        string m_SelectionName;
        /// <summary>
        /// Refers to a simulation-layer RequirementBase, the same type
        /// ConditionalPassiveFXAttributes uses to gate its effects.
        /// </summary>
        Reference<RequirementBase> m_Requirement;

        [RequiredReference]
        [PropertyMetadata(true, "Selection Name", "Selection", Description = "The selection name the requirement applies to on all selectables")]
        public string SelectionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_SelectionName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_SelectionName = value;
            }
        }

        [RequiredReference]
        [PropertyMetadata(true, "Requirement", "Selection", Description = "The requirement that applies to all selectables when the selection is requested")]
        public Reference<RequirementBase> Requirement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Requirement;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Requirement = value;
            }
        }
    }
}
