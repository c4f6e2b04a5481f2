// Stand-in for the Carbon attribute database (Carbon.Attributes): the data types blueprints are written in
// (references by locator, asset descriptors, ids) and the attributes the editor reads. The database resolves
// a reference's locator to the object registered under it, answers for all its objects of a type, and calls OnLoad
// on the IPostProcessed objects it loads.
using System;
using System.Collections.Generic;

namespace Carbon.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AttributeTypeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ValueRangeAttribute : Attribute
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RequiredReferenceAttribute : Attribute
    {
    }

    // Data that gives a value for a context.
    public abstract class ValueProviderBase<TValue, TContext> : ObjectBase
    {
    }

    public interface IPostProcessed
    {
        void OnLoad(IAttributeDatabase attributeDB);
    }

    public interface IAttributeDatabase
    {
        Reference<T> Resolve<T>(Locator<T> locator) where T : class;
        IEnumerable<T> Query<T>();
    }

    // An object of the attribute database.
    public abstract class ObjectBase
    {
        private readonly Guid mID = Guid.NewGuid();

        public string Name { get; set; }

        public Guid GetID() { return mID; }
    }

    // Checks the objects of type T that the database loads.
    public abstract class AttributeValidatorBase<T>
    {
    }

    // Where an object of type T stands in the attribute database.
    [Serializable]
    public struct Locator<T> where T : class
    {
        public Locator(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    // A reference to an object of the attribute database, by its locator; valid once resolved.
    [Serializable]
    public sealed class Reference<T> where T : class
    {
        private readonly T mValue;

        public Reference()
        {
        }

        public Reference(Locator<T> locator)
        {
            Locator = locator;
            mValue = null;
        }

        public Reference(Locator<T> locator, T value)
        {
            Locator = locator;
            mValue = value;
        }

        public Locator<T> Locator { get; }
        public T Value { get { return mValue; } }
        public object ReferenceObject { get { return mValue; } }
        public bool IsValid { get { return mValue != null; } }
        public bool IsEmpty { get { return mValue == null && string.IsNullOrEmpty(Locator.Path); } }

        public static implicit operator Reference<T>(T value) { return new Reference<T>(default, value); }
        public static implicit operator T(Reference<T> reference) { return reference?.mValue; }
    }

    public sealed class AttributeDatabase : IAttributeDatabase
    {
        private readonly Dictionary<string, object> mObjects = new Dictionary<string, object>();

        public void Add(string locator, object value)
        {
            mObjects[locator] = value;
        }

        public Reference<T> Resolve<T>(Locator<T> locator) where T : class
        {
            mObjects.TryGetValue(locator.Path ?? "", out var value);
            return new Reference<T>(locator, value as T);
        }

        public IEnumerable<T> Query<T>()
        {
            foreach (var value in mObjects.Values)
            {
                if (value is T found)
                    yield return found;
            }
        }

        public void Load(IPostProcessed value)
        {
            value.OnLoad(this);
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class StreamableAssetTypePropertyAttribute : Attribute
    {
        public string AssetBundleSubPath { get; set; }
        public Type UnityType { get; set; }
    }

    // Where a streamable asset lives (its url), and the asset once loaded.
    [Serializable]
    public class StreamableAssetDescriptor : IEquatable<StreamableAssetDescriptor>
    {
        public enum eAssetClass
        {
            Default,
            VFX,
            AudioSound
        }

        public StreamableAssetDescriptor()
        {
        }

        public StreamableAssetDescriptor(string url, eAssetClass assetClass = eAssetClass.Default)
        {
            Url = url;
            AssetClass = assetClass;
        }

        public static StreamableAssetDescriptor None { get { return null; } }

        public string Url { get; set; }
        public string AssetPath { get { return Url; } }
        public AssetManifest Manifest { get { return new AssetManifest { Id = Url }; } }
        public eAssetClass AssetClass { get; set; }
        public object Asset { get; set; }

        public bool TryLoadObject()
        {
            return Asset != null;
        }

        public bool Equals(StreamableAssetDescriptor other) { return other != null && Url == other.Url; }
        public override bool Equals(object other) { return Equals(other as StreamableAssetDescriptor); }
        public override int GetHashCode() { return Url == null ? 0 : Url.GetHashCode(); }
    }

    // The entry of an asset in its bundle's manifest.
    public struct AssetManifest
    {
        public string Id;
    }

    [Serializable]
    public struct Suid : IEquatable<Suid>
    {
        public readonly ulong Value;

        public Suid(ulong value)
        {
            Value = value;
        }

        public bool IsEmpty { get { return Value == 0; } }

        public bool Equals(Suid other) { return Value == other.Value; }
        public override bool Equals(object other) { return other is Suid s && Equals(s); }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }
}

namespace Carbon.Core.Utility
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DirectCopyOnMigrationAttribute : Attribute
    {
    }
}
