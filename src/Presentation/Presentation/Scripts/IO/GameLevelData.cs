/*
 * Holds the per-level map data that LevelResourceAssets deserializes with protobuf-net from a
 * level's .pathfinding file. It keeps that whole object as GameReadyData and copies its two
 * pathfinding patches out.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using Carbon.Core;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Map;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// SkipConstructor makes protobuf-net create instances without running a constructor, so
    /// nothing is initialized before the wire values are applied.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class GameLevelData
    {
        /// <summary>
        /// The ProtoMember numbers are the wire tags; renumbering one stops existing files from
        /// loading into that member.
        /// </summary>
        [ProtoMember(1)]
        public TriangleBoolPatch Pathfinding { get; set; }

        /// <summary>
        /// Packed arrays are written as one length-prefixed block, and OverwriteList makes a loaded
        /// array replace any existing value instead of appending to it.
        /// </summary>
        [ProtoMember(2, IsPacked = true, OverwriteList = true)]
        public byte[] TierLevel { get; set; }

        [ProtoMember(3, IsPacked = true, OverwriteList = true)]
        public long[] WorldHeight { get; set; }

        [ProtoMember(4, IsPacked = true, OverwriteList = true)]
        public long[] WorldNormal { get; set; }

        [ProtoMember(5)]
        public TriangleValuePatch<byte> TerrainMap;

        [ProtoMember(6, IsPacked = true, OverwriteList = true)]
        public bool[] UnbuildableMap { get; set; }

        [ProtoMember(7)]
        public TriangleBoolPatch AirPathfinding { get; set; }
    }
}
