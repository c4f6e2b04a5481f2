namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The scene's physics layers and the raycast masks made of them.
    /// </summary>
    public static class Layers
    {
        public const int kTerrainLayer = 8;
        public const int kEntityLayer = 9;

        // The pointer picks entities and the ground under them.
        public const int CameraRaycastCollisionMask = (1 << kTerrainLayer) | (1 << kEntityLayer);

        // Targeting a position looks through entities to the ground.
        public const int PositionOnlyTargetingRaycast = 1 << kTerrainLayer;
    }
}
