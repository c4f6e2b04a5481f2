using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Map;
using Carbon.Simulation.Statuses;
using UnityEngine;
using Vector2 = Carbon.Core.Numerics.Q64.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity
{
    public class LevelUtilities
    {
        public const int kCurrentMapVersion = 13;
        public const int kLatestMapVersionRequiringManualUpgrade = 10;
        
        public const float kVisualCellSize = 2f;

        // The terrain tile seems like it's made in a strange place but by starting it up high the roughness of the terrain is a little bit less of an issue.
        // Using bottom left of 0,0,0 as the origin we need to offset the terrain mesh's vertical position by -2.25f
        public static readonly float kTerrainVerticalOffset = (-2.25f);

        // Terrain has tier levels with a Y height of 3 per level
        public const float kTierHeightPerLevel = 3.0f;
        
        // Adjust from the HM to render each cell. This is a max value and only test cases will show it fully.
        public const float kMaxHeightmapAdjustment = 1.0f;

        // Max of 7 tiers, 0-6
        public const int kMaxTierLevels = 7;

        /// <summary>
        /// (7-1)*3 + 1 = 19, the highest point any terrain surface can reach.
        /// </summary>
        public static readonly float kMaxTerrainHeight = ((kMaxTierLevels-1) * kTierHeightPerLevel) + kMaxHeightmapAdjustment;

        /// <summary>
        /// 500 + 19 = 519, so a downward ray from here starts above every terrain surface.
        /// </summary>
        public static readonly float kStartTerrainRaycastHeight = 500f + kMaxTerrainHeight;

        // The Abyss is implemented as a single mesh the same size as a terrain tile, positioned at the bottom of the scene.
        public const float kAbyssDepth = 8.0f;
        
        // Material constants for terrain.
        // Keep in sync with CarbonPresentation_TerrainSurfaceMaterial.shader and CarbonPresentation_TerrainClearingSurfaceMaterial.shader
        public const int kTerrainNormal = 0;
        public const int kTerrainAbyss = 1;

        // For sampling heightmaps and tier images.
        public const int kHeightMaxValueStep = 32;
        /// <summary>
        /// Pairs with kHeightMaxValueStep: 32 steps of 1/32 = 0.03125 span the 0..1 channel.
        /// </summary>
        public const float kHeightValueStep = 1f/32f;
        public const float kTierValueStep = 1.0f;
        
        public const float kChannelTestAsTrue = 0.5f;
        public const float kChannelSetAsTrue = 1.0f;
        public const float kChannelSetAsFalse = 0.0f;

        // Whenever we want to scale up textures
        public const int kSplatScaling = 4;

        public const float kDefaultMaxCameraHeight = 100;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetTerrainRaycastStartPoint(Vector3 worldPosition)
        {
            float x = worldPosition.x;
            float z = worldPosition.z;

            return new Vector3(x, kStartTerrainRaycastHeight, z);
        }

        /// <summary>
        /// Swaps the two halves of the 0..1 range: 0.75 becomes 0.25 and 0.25 becomes 0.75. An
        /// input of exactly 0.5 gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float DecodeHeightmapChannel(float channel)
        {
            // decode -- convert back to the correct range
            channel = channel >= (kChannelTestAsTrue) ? channel-(kChannelTestAsTrue) : channel+(kChannelTestAsTrue);
            return channel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelTerrainHeightData GetTerrainHeight(int cellX, int cellY,
            LevelResourceAssets loadedAssets, Color heightmap)
        {
            float channel = heightmap.r;

            // decode -- convert back to the correct range
            channel = DecodeHeightmapChannel(channel);

            // The decoded value is scaled by kMaxHeightmapAdjustment, so the added height never
            // exceeds 1 unit.
            return new LevelTerrainHeightData(kMaxHeightmapAdjustment * channel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelTerrainHeightData GetTerrainTier(int cellX, int cellY,
            LevelResourceAssets loadedAssets)
        {
            return ConvertPixelToTierData(cellX, cellY, loadedAssets);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelTierData ConvertPixelToTierData(int cellX, int cellY, LevelResourceAssets loadedAssets)
        {
            // TierEdges is row-major with a stride of Width. With Width 256, cell (3,2) reads
            // index 515. Width must match the layout of the tier data.
            var edges = loadedAssets.TierEdges[cellX + (cellY * loadedAssets.Width)];
            var c = loadedAssets.TierHeights.GetPixel(cellX, cellY);

            // Channels map to corners in the order TL, TR, BL, BR, as LevelCellHeight expects.
            var renderData = new LevelCellHeight(c.x, c.y, c.z, c.w);
            return new LevelTierData(renderData, edges);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConvertTierPlacementToPresentation(IntVector2 cellPositionQ1, int tierHeight,
            int rotationIndex, out Vector3 retPresPosition, out Quaternion retPresOrientation)
        {
            float wsTierHeight = LevelUtilities.ConvertTierHeightToPresentation(tierHeight);

            // Quaternions are weird
            float freakingUnityRotationalInversion = -1; 
            // Each rotation step is 360/kRotationSteps degrees. The sign is negated, so positive
            // steps turn the other way around Y.
            retPresOrientation =  Quaternion.Euler(0, rotationIndex * freakingUnityRotationalInversion * (360 / (float)CarbonConversionUtilities.kRotationSteps), 0);
            // Cells are 2 units wide, and +1 centres the object in its cell. Cell (3,4) at tier 2
            // gives (7, 3.75, 9).
            retPresPosition = new Vector3((cellPositionQ1.x * kVisualCellSize) + 1.0f, wsTierHeight + kTerrainVerticalOffset, (cellPositionQ1.y * kVisualCellSize) + 1.0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bounds GetPresentationCameraBounds(IntRect levelCameraBounds)
        {
            var topLeftBound = levelCameraBounds.TopLeft();
            var botRightBound = (levelCameraBounds.BottomRight());
            // The centre is the average of the corners. Top-left (0,0) and bottom-right (10,20)
            // give centre (5,10) and extents (5,10). That makes the visual centre (10,0,20) and
            // the size (20,0,40).
            var center = topLeftBound + botRightBound;
            center *= 0.5f;
            var extants = botRightBound - center; 

            var visualCenter = new Vector3(center.x * kVisualCellSize, 0, center.y * kVisualCellSize); 
            var visualExtants = new Vector3( extants.x *kVisualCellSize ,0, extants.y *kVisualCellSize ); 
            // Bounds takes the full size, not the extents, hence the doubling. Y is 0, so the
            // bounds are flat.
            return new Bounds(visualCenter, 2*visualExtants);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float ConvertTierHeightToPresentation(int tierHeight)
        {
            return LevelUtilities.kTierHeightPerLevel * tierHeight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntVector2 WorldPositionToCell(Vector3 worldPos)
        {
            // given a world position in carbon world position, normalize the point into the carbon
            // cell-space in visually represented input
            var mutatedInputPosition = (worldPos) / kVisualCellSize;
            CarbonConversionUtilities.ValidateCarbonCellSpaceFromUnity(ref mutatedInputPosition);
            // FloorToInt rounds toward negative infinity, so -0.5 cells lands in cell -1 rather
            // than 0. World z becomes cell y.
            return new IntVector2(Mathf.FloorToInt(mutatedInputPosition.x), Mathf.FloorToInt(mutatedInputPosition.z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<IntVector2> GetGridCellIndices(Bounds bounds)
        {
            IntVector2 min1X1 = WorldPositionToCell(bounds.min);
            IntVector2 max1X1 = WorldPositionToCell(bounds.max);

            // The range is half-open: the cell holding bounds.max is excluded, and an empty or
            // inverted range yields nothing. Cells are produced lazily as the caller enumerates.
            for (int i = min1X1.x; i < max1X1.x; ++i)
            {
                for (int j = min1X1.y; j < max1X1.y; ++j)
                {
                    yield return new IntVector2(i, j);
                }
            }
        }
    }
}
