// Stand-in for the Carbon engine's skeleton data (Carbon.Core.Data): the bones an effect or a weapon binds to, and the
// skeleton lookup attributes of the editor.
using System;
using Carbon.Core.Collections;

namespace Carbon.Core.Data
{
    public enum BindableSkeletons
    {
        Root,
        Weapon,
        Muzzle,
        Engine
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AssetTransformLookupAttribute : Attribute
    {
    }

    // The editor's lookup of a model's transforms by name.
    public sealed class AssetTransformLookup
    {
    }

    // The bone names of a model's skeleton.
    public sealed class SkeletonInfo
    {
        public Collection<string> BoneNames { get; } = new Collection<string>();
    }

    public sealed class Skeleton
    {
        public SkeletonInfo Info { get; } = new SkeletonInfo();
    }
}
