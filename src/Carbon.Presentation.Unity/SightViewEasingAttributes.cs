using Carbon.Core.Numerics;

namespace Carbon.Presentation.Data
{
    /// <summary>
    /// How sight radii ease in: the scale easing, how fast its time runs (the distance rate on long frames, the current
    /// rate otherwise), the time after which the radius is dropped, and whether radii follow the terrain's height tiers.
    /// </summary>
    public sealed class SightViewEasingAttributes
    {
        public Easing<float>.Parameters ScaleEasingParameters { get; set; }
        public float DistanceRate { get; set; }
        public float CurrentRate { get; set; }
        public float EasingLimit { get; set; }
        public bool UseHeightTiers { get; set; }
    }
}
