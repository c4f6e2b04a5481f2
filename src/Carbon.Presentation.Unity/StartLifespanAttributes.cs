using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// How long the FX an entity plays when it is spawned lasts.
    /// </summary>
    [AttributeType]
    public sealed class StartLifespanAttributes : EntityBlueprintElement
    {
        [PropertyMetadata(true, "Lifespan", "Effect", "Seconds the spawn FX plays.")]
        public float Lifespan { get; set; }
    }
}
