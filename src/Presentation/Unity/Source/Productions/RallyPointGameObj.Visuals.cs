using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A rally point's look: its size.
    /// </summary>
    public sealed class RallyPointAttributes
    {
        public float Scale = 1f;
    }

    /// <summary>
    /// The command that has a production agent make a rally point's marker, with the rally point's look.
    /// </summary>
    public sealed class ProductionAgentCreateRallyPointPresCommand
    {
        public RallyPointAttributes Attributes;
    }

    public sealed partial class RallyPointGameObj
    {
        private static readonly RallyPointAttributes sDefaultAttributes = new RallyPointAttributes();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeVisuals(RallyPointAttributes attributes)
        {
            transform.localScale = Vector3.one * (attributes ?? sDefaultAttributes).Scale;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowVisuals()
        {
            if (IsSpawned)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
