/*
 * Authored list of tag bindings. Bindings starts empty rather than null, so iterating it needs no
 * null check.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Speech
{
    [AttributeType]
    public sealed class TagBindingCollectionAttributes : ObjectBase
    {
        [PropertyMetadata(true, "Bindings", "Audio", "A collection of tag bindings")]
        public Collection<TagBindingAttributes> Bindings { get; set; } = new Collection<TagBindingAttributes>();
    }
}
