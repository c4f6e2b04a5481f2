using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Whose kill plays an entity's fire-and-forget FX.
    /// </summary>
    public enum KillFXEvent
    {
        Self
    }

    /// <summary>
    /// FX an entity plays and forgets, and on whose kill.
    /// </summary>
    [AttributeType]
    public sealed class FXViewFireAndForgetAttributes : EntityBlueprintElement
    {
        [PropertyMetadata(true, "Kill Event", "Effect", "Whose kill plays the FX.")]
        public KillFXEvent KillEvent { get; set; }
    }
}
