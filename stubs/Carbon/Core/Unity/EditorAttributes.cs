// Stand-in for the Carbon engine's editor attributes on Unity fields (Carbon.Core.Unity), which only the editor reads.
using System;

namespace Carbon.Core.Unity
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ObjectNameAttribute : Attribute
    {
        public ObjectNameAttribute(Type objectType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class UnityStreamableAssetTypePropertyAttribute : Attribute
    {
        public UnityStreamableAssetTypePropertyAttribute(string extensions, Type unityType)
        {
        }
    }
}
