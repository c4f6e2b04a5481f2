// Stand-in for LitJson as the game's Unity project carries it: the attribute that keeps a member out of JSON.
using System;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class JsonIgnore : Attribute
    {
        public enum Behavior
        {
            Serialization
        }

        public enum Type
        {
            All
        }

        public const Type IncludeNone = Type.All;

        public JsonIgnore(Behavior behavior)
        {
        }

        public JsonIgnore(Type type)
        {
        }
    }
}
