// Stand-in for the Carbon engine's small value types and attributes in Carbon.Core: IntVector2, Name (an interned
// name) and the PropertyMetadata and RestrictedEnumView attributes that the editor reads.
using System;

namespace Carbon.Core
{
    [Serializable]
    public struct IntVector2 : IEquatable<IntVector2>
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(IntVector2 other) { return x == other.x && y == other.y; }
        public override bool Equals(object other) { return other is IntVector2 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
    }

    public struct Name : IEquatable<Name>
    {
        private readonly string mValue;

        public Name(string value)
        {
            mValue = value;
        }

        public static Name None { get { return default; } }

        public bool Equals(Name other) { return mValue == other.mValue; }
        public override bool Equals(object other) { return other is Name n && Equals(n); }
        public override int GetHashCode() { return mValue == null ? 0 : mValue.GetHashCode(); }
        public override string ToString() { return mValue ?? ""; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PropertyMetadataAttribute : Attribute
    {
        public PropertyMetadataAttribute(bool requiresReferenceOrValue, string name = null, string category = null, string description = null)
        {
        }

        public string Description { get; set; }
    }

    // How a set of values is checked against another: none, any or all of them.
    public enum EqualityCheckType
    {
        None,
        Any,
        All
    }

    // The editor shows an enum property less the values named.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RestrictedEnumViewAttribute : Attribute
    {
        public enum RestrictionType
        {
            DisallowedValues,
            Blacklist
        }

        public RestrictedEnumViewAttribute(RestrictionType restriction, Type enumType, params object[] values)
        {
        }
    }
}
