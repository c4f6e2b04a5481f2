namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Where the presentation's asset holders are found in the asset bundles.
    /// </summary>
    public static class ResourcePath
    {
        public const string kPresentationAssetPath = "presentation/PresentationAssetHolder";
        public const string kResourceMaterialAssetPath = "presentation/ResourceMaterialAssetHolder";
        public const string kBlueprintAssetPath = "presentation/BlueprintAssetHolder";
    }
}
