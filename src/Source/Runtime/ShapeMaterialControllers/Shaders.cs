using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The shaders the range decals of ability targeting are drawn with, one per area shape.
    /// </summary>
    public static class ShaderPasses
    {
        public const string RangeCircle = "Carbon/Decals/RangeCircle";
        public const string RangeCone = "Carbon/Decals/RangeCone";
        public const string RangeRect = "Carbon/Decals/RangeRect";
        public const string RangeRing = "Carbon/Decals/RangeRing";
    }

    /// <summary>
    /// The other decal shaders of ability targeting and placement.
    /// </summary>
    public static class Shaders
    {
        public const string PlayerTargetedAbilityRange = "Carbon/Decals/PlayerTargetedAbilityRange";
        public const string NullAbilityTargeting = "Carbon/Decals/NullAbilityTargeting";
        public const string PlacementFeedback = "Carbon/Decals/PlacementFeedback";
    }

    /// <summary>
    /// The range shaders' properties.
    /// </summary>
    public static class MaterialPropertyIDs
    {
        public static readonly int OuterRadius = Shader.PropertyToID("_OuterRadius");
        public static readonly int InnerRadius = Shader.PropertyToID("_InnerRadius");
        public static readonly int Angle = Shader.PropertyToID("_Angle");
        public static readonly int Width = Shader.PropertyToID("_Width");
        public static readonly int Height = Shader.PropertyToID("_Height");
    }
}
