using System;
using UnityEngine;
using System.IO;
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Map;
using Carbon.Simulation.Data;
using Object = UnityEngine.Object;

namespace Carbon.Presentation.Unity
{
    // resource we need to caches for each level and release as needed.
    public partial class LevelResourceAssets
    {
        private const string kEnvironmentVariableAssetPath = "GRAPHITE_ASSETS_PATH";

        // used by graphite-owner
        public static string sAssetsPath = string.Empty;
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Texture2D Heightmap { get; private set; }
        public Texture2D Splat { get; private set; }
        public Texture2D Splat2 { get; private set; }
        public TriangleBoolPatch Pathfinding { get; private set; }
        public TriangleBoolPatch AirPathfinding { get; private set; }
        public TriangleBoolPatch HideTerrain { get; private set; }
        public TriangleValuePatch<byte> TierHeights { get; private set; }
        public bool[] TierEdges { get; private set; }
        public GameLevelData GameReadyData { get; private set; }

        //Game owner specific
        public Texture2D UnbuildableMap { get; private set; }

        // helper utility for game owner
        public static LevelResourceAssets GlobalLevelResources { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateResizedAssets(int newWidth, int newHeight, 
                                        TriangleBoolPatch pathfinding, 
                                        TriangleBoolPatch airPathfinding,
                                        TriangleBoolPatch hideTerrain,
                                        TriangleValuePatch<byte> tierHeights, 
                                        bool[] tierEdges)
        {
            Width = newWidth;
            Height = newHeight;
            Pathfinding = pathfinding;
            AirPathfinding = airPathfinding;
            HideTerrain = hideTerrain;
            TierHeights = tierHeights;
            TierEdges = tierEdges;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadResources(LevelAttributes level)
        {
            var levelName = level.MapFilenameWithoutExtension;

            var basePath = Application.streamingAssetsPath;
#if UNITY_EDITOR
            // When running from the editor, allow a local assets directory for quick testing.
            var editorTestingAssets = Environment.GetEnvironmentVariable(kEnvironmentVariableAssetPath);
            if (!String.IsNullOrEmpty(editorTestingAssets))
            {
                // If it's there, use it
                basePath = editorTestingAssets;
            }
#endif
            var path = Path.Combine(basePath, MapConstants.AssetsVersion, levelName);
            if (!Directory.Exists(path))
            {
                Debug.LogErrorFormat("Level not found {0}", path);
                return;
            }

            // generated textures
            Heightmap = LoadForLevel(path, levelName, "-HM.dds");
            Splat = LoadForLevel(path, levelName, "-SPLAT.dds");
            Splat2 = LoadForLevel(path, levelName, "-SPLAT2.dds");

            if (Splat != null && Splat2 != null)
            {
                Splat.filterMode = FilterMode.Bilinear;
                Splat2.filterMode = FilterMode.Bilinear;
                UpscaleSplatTexturesIfNeeded(levelName);
            }

            var tierFilePath = Path.Combine(path, levelName + ".tierdata");
            if (File.Exists(tierFilePath))
            {
                using (var file = File.OpenRead(tierFilePath))
                {
                    var tierDataFile = ProtoBuf.Serializer.Deserialize<TierDataFile>(file);
                    TierHeights = tierDataFile.TierHeights;
                    TierEdges = tierDataFile.TierEdges;
                }
            }
            
            //PATHFINDING
            var pathfindingPath = Path.Combine(path, levelName + ".pathfinding");
            if (File.Exists(pathfindingPath))
            {
                using (var file = File.OpenRead(pathfindingPath))
                {
                    var gameReadyData = ProtoBuf.Serializer.Deserialize<GameLevelData>(file);

                    Pathfinding = gameReadyData.Pathfinding;
                    GameReadyData = gameReadyData;
                    AirPathfinding = gameReadyData.AirPathfinding;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TriangleBoolPatch DeserializeTriangleBoolPatch(string path)
        {
            if (File.Exists(path))
            {
                using (Stream stream = File.OpenRead(path))
                {
                    return ProtoBuf.Serializer.Deserialize<TriangleBoolPatch>(stream);
                }
            }
            return default(TriangleBoolPatch);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpscaleSplatTexturesIfNeeded(string levelName)
        {
            // The 512x512 maps are upscaled to 1k. Instead of re-baking
            // them off-line we keep the 512x512 maps and use bilinear filtering to give the maps a nicer
            // look at the higher resolution.
            // We keep 512x512 maps (instead of the higher resolution 1k maps) in the build so that we don't
            // have to include the bigger textures in the build (because they're never even rendered at 1k
            // resolution on the target platforms.
            if (Splat != null && Splat.width != Splat.height && Splat.height != 512)
            {
                Debug.LogErrorFormat("Splat texture height is different than width. Can't resize to proper aspect ratio {0} {1}", Splat.width, Splat.height);
            }
            else if (Splat != null && Splat.width == 512 && Splat.height == 512)
            {
                int newWidth = 1024;
                int newHeight = 1024;
                Splat = Splat.ResizeTexture(newWidth, newHeight, Splat.filterMode);
                Splat2 = Splat2.ResizeTexture(newWidth, newHeight, Splat2.filterMode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AllowedTextureFormat(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.RHalf:
                case TextureFormat.ARGB32:
                case TextureFormat.DXT1:
                case TextureFormat.DXT1Crunched:
                case TextureFormat.RGBAHalf:
                    return true;
                default:
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelResourceAssets Load(LevelAttributes level)
        {
            // The level resources (all textures) will stay in memory until we transition to the Default (loading) scene.
         
            LevelResourceAssets levelResources = new LevelResourceAssets();
            levelResources.LoadResources(level);
            
            GlobalLevelResources = levelResources;
            return levelResources;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Unload()
        {
            UnloadResource(GlobalLevelResources.Heightmap);
            UnloadResource(GlobalLevelResources.Splat);
            UnloadResource(GlobalLevelResources.Splat2);
            UnloadResource(GlobalLevelResources.UnbuildableMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UnloadResource(Object asset)
        {
            if (asset == null)
            {
                return;
            }

            asset.hideFlags = HideFlags.None;
            Resources.UnloadAsset(asset);
        }
    }
}
