using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The attributes presentation entities hold: the LOD token of their model, and whether their identity and progress
    /// are known (can be read).
    /// </summary>
    public static class PresAttributes
    {
        public static readonly AttributeHandle LODToken = new AttributeHandle(nameof(LODToken));
        public static readonly AttributeHandle IdentityAndProgressData = new AttributeHandle(nameof(IdentityAndProgressData));
    }

    /// <summary>
    /// Attributes every entity may hold: whether it is visible in the camera frustum.
    /// </summary>
    public static class CommonAttributes
    {
        public static readonly AttributeHandle FrustumVisibility = new AttributeHandle(nameof(FrustumVisibility));
    }
}
