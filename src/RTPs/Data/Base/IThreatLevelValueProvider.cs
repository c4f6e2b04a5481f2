/*
 * Provides int values for presentation entities via ValueProviderBase, adding no members.
 */
using Carbon.Attributes;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public class ThreatLevelValueProvider : ValueProviderBase<int, Entity<Pres>>
    {
    }
}
