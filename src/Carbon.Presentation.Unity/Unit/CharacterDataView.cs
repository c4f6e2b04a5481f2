using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A character's view data: the joints its FX anchor to, as offsets from its position.
    /// </summary>
    public sealed class CharacterDataView : PooledComponentBase<Pres, CharacterDataView>
    {
        public struct FXJoint
        {
            public Vector3 Offset;
        }

        /// <summary>
        /// Starts with one joint at zero offset, so AnchorFx 0 resolves to the character's own
        /// position.
        /// </summary>
        public FXJoint[] FXJoints = { new FXJoint() };
    }
}
