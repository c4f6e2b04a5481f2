using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The team colour ramps a model's materials are tinted with; index 0 is a model's own colours.
    /// </summary>
    public static class RampMapManager
    {
        public static Texture2D[] Ramps { get; set; } = new Texture2D[0];

        public static Texture2D GetRampForIndex(int index)
        {
            return index > 0 && index < Ramps.Length ? Ramps[index] : null;
        }
    }

    /// <summary>
    /// The shader property that takes the team ramp.
    /// </summary>
    public static class TeamRampHash
    {
        public static readonly int TeamRampTextureId = Shader.PropertyToID("_TeamRamp");
    }
}
