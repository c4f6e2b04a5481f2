// Stand-in for the Carbon engine's grid types (Carbon.Core.Grid): a cell's id and its neighbours' directions.
using System;

namespace Carbon.Core.Grid
{
    public enum GridCellNeighbour
    {
        Top,
        Right,
        Bottom,
        Left
    }

    [Serializable]
    public struct GridCellID : IEquatable<GridCellID>
    {
        public readonly int Value;
        public readonly int X;
        public readonly int Z;

        public GridCellID(int value)
        {
            Value = value;
            X = 0;
            Z = 0;
        }

        public GridCellID(Numerics.Q64.Int x, Numerics.Q64.Int z)
        {
            X = x;
            Z = z;
            Value = (X << 16) ^ (Z & 0xFFFF);
        }

        public bool Equals(GridCellID other) { return Value == other.Value && X == other.X && Z == other.Z; }
        public override bool Equals(object other) { return other is GridCellID id && Equals(id); }
        public override int GetHashCode() { return Value; }
    }
}
