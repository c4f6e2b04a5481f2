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

        public GridCellID(int value)
        {
            Value = value;
        }

        public bool Equals(GridCellID other) { return Value == other.Value; }
        public override bool Equals(object other) { return other is GridCellID id && Equals(id); }
        public override int GetHashCode() { return Value; }
    }
}
