/*
 * Models a terrain cell's four corner tier heights and queries on them, plus the protobuf-net
 * record read from a level's .tierdata file. LevelResourceAssets deserializes TierDataFile and
 * keeps its TierHeights and TierEdges. LevelUtilities.ConvertPixelToTierData then reads one
 * TierHeights pixel into a LevelCellHeight. It pairs that with the cell's TierEdges entry (index x
 * + y × Width) in a LevelTierData.
 */
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Map;
using ProtoBuf;

namespace Carbon.Presentation.Unity
{
    public struct LevelCellHeight
    {
        public readonly byte x;  // Height TL
        public readonly byte y;  // Height TR
        public readonly byte z;  // Height BL
        public readonly byte w;  // Height BR

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LevelCellHeight(byte a, byte b, byte c, byte d)
        {
            x = a;
            y = b;
            z = c;
            w = d;
        }

        /// <summary>
        /// Returns only the top-left corner, which is the whole cell's height only when IsFlat
        /// holds.
        /// </summary>
        public int FlatHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return x; }
        }

        public bool IsFlat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (x == y && x == z && x == w); }
        }

        /// <summary>
        /// Compares the four corners in turn; for corners (3, 1, 2, 1) it returns 1.
        /// </summary>
        public int MinHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                int min = x;
                if (min > y) { min = y; }
                if (min > z) { min = z; }
                if (min > w) { min = w; }
                return min;
            }
        }

        public int MaxHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                int max = x;
                if (max < y) { max = y; }
                if (max < z) { max = z; }
                if (max < w) { max = w; }
                return max;
            }
        }

        /// <summary>
        /// Corners are checked in the order TL, TR, BL, BR and the first unequal one wins. Corners
        /// (2, 2, 3, 1) excluding 2 give 3 and true. If all four equal the excluded height, the out
        /// value is -1 and the result is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetFirstDifferentHeight(int excludingHeight, out int centerAltHeight)
        {
            if (x != excludingHeight)
            {
                centerAltHeight = x;
                return true;
            }
            else if (y != excludingHeight)
            {
                centerAltHeight = y;
                return true;
            }
            else if (z != excludingHeight)
            {
                centerAltHeight = z;
                return true;
            }
            else if (w != excludingHeight)
            {
                centerAltHeight = w;
                return true;
            }

            centerAltHeight = -1;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LevelCellHeight GetFlatHeights(int height)
        {
      
          // The byte casts keep only the low 8 bits, so heights outside 0–255 wrap, for example
          // 256 becomes 0.
          return new LevelCellHeight((byte)height, (byte)height, (byte)height, (byte)height);
        }
    }

    /// <summary>
    /// Pairs a cell's corner heights with its tier-edge flag; values are read-only once
    /// constructed.
    /// </summary>
    public struct LevelTierData
    {
        public readonly LevelCellHeight heights;
        public readonly bool isEdge;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LevelTierData(LevelCellHeight cellHeights, bool isTierEdge)
        {
            heights = cellHeights;
            isEdge = isTierEdge;
        }
    }

    // The structure to load level maps from the disk
    [ProtoContract(SkipConstructor = true)]
    public class TierDataFile
    {
        /// <summary>
        /// A per-cell patch of four byte heights, read through GetPixel as x, y, z, w.
        /// </summary>
        [ProtoMember(1)]
        public TriangleValuePatch<byte> TierHeights { get; set; }

        [ProtoMember(2, IsPacked = true, OverwriteList = true)]
        public bool[] TierEdges { get; set; }

    }
}
