/*
 * A blueprint element holding one editor visibility flag; the class name differs from the file
 * name.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data.Editor
{
    [AttributeType]
    public sealed class EditorVisibilityAttributes : EntityBlueprintElement
    {
        /// <summary>
        /// Defaults to false when it is not set in data.
        /// </summary>
        [PropertyMetadata( true, "Show In All Map Types", "Editor", "Show this entity in all editor map types." )]
        public bool ShowInAllMapTypes { get; set; }
    }
}
