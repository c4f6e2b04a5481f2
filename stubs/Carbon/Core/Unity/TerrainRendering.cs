// Stand-in for the Carbon engine's terrain renderer (Carbon.Core.Unity): whether its chunk buffers exist yet, reloads of
// its batching, and the fog-of-war buffer that sight clears; the stand-in records what it is asked to do.
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public static class TerrainRenderingBufferManager
    {
        public static bool HasChunkBuffers { get; set; }
    }

    public static class ObtemexTerrainRenderBatchingManager
    {
        public static int ReloadCount { get; private set; }

        public static void ReloadManager()
        {
            ++ReloadCount;
        }
    }

    public sealed class FogOfWarClearBuffer
    {
        public List<KeyValuePair<Vector2, float>> ClearedCircles { get; } = new List<KeyValuePair<Vector2, float>>();

        public void ClearInterior(Vector2 position, float radius)
        {
            ClearedCircles.Add(new KeyValuePair<Vector2, float>(position, radius));
        }
    }
}
