// Stand-in for the Carbon engine's spatial grid (Carbon.Core.Grid): elements are filed under the rectangle of the
// ground (x, z) they cover; the potential neighbours of a position are the elements whose rectangle holds it. The
// map's grid rectangle is the ground it spans, with its tile and collision maps.
using System.Collections.Generic;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Core.Grid
{
    public struct GridRect
    {
        public GridRect(Real x, Real y, Real width, Real length)
        {
            Space = new Rect(x, y, width, length);
        }

        public Rect Space { get; }
        public Real Width { get { return Space.Width; } }
        public Real Length { get { return Space.Height; } }

        // The cells it covers, one per world unit, bounds included.
        public Int MinX { get { return (int)Space.X; } }
        public Int MinZ { get { return (int)Space.Y; } }
        public Int MaxX { get { return (int)(Space.X + Space.Width) - 1; } }
        public Int MaxZ { get { return (int)(Space.Y + Space.Height) - 1; } }
    }

    public abstract class SpatialGrid<T>
    {
        private readonly List<KeyValuePair<T, Rect>> mElements = new List<KeyValuePair<T, Rect>>();

        public GridRect Layout { get; private set; }
        public Real CellSize { get; private set; }
        public int CellCapacity { get; private set; }
        public int Width { get { return CellSize > Real.Zero ? (int)(Layout.Width / CellSize) : 0; } }
        public int Length { get { return CellSize > Real.Zero ? (int)(Layout.Length / CellSize) : 0; } }

        public static G Create<G>(Real cellSize, int cellCapacity) where G : SpatialGrid<T>, new()
        {
            return new G { CellSize = cellSize, CellCapacity = cellCapacity };
        }

        public void Allocate(GridRect gridRect) { Layout = gridRect; }
        public void Allocate(int capacity) { mElements.Capacity = capacity; }
        public void Init() { mElements.Clear(); }
        public void Release() { mElements.Clear(); }

        public Rect AddElement(T element, Rect rect)
        {
            mElements.Add(new KeyValuePair<T, Rect>(element, rect));
            return rect;
        }

        public void RemoveElement(T element, Rect rect)
        {
            mElements.RemoveAll(pair => ReferenceEquals(pair.Key, element));
        }

        public IEnumerable<T> GetPotentialNeighbors(GridRect gridRect, UnityEngine.Vector3 position, object filter)
        {
            var x = Real.UnsafeFromFloat(position.x);
            var z = Real.UnsafeFromFloat(position.z);
            foreach (var pair in mElements.ToArray())
            {
                if (pair.Value.Contains(x, z))
                    yield return pair.Key;
            }
        }
    }
}

namespace Carbon.Core.Map
{
    // The map of the game: the ground its grid spans.
    public sealed class RTSGameMap
    {
        public RTSGameMap(Grid.GridRect gridRect)
        {
            GridRect = gridRect;
            TileMap = new Grid.TileMapView(gridRect);
            CollisionMap = new Grid.CollisionMapView(gridRect);
        }

        public Grid.GridRect GridRect { get; }
        public Grid.TileMapView TileMap { get; }
        public Grid.CollisionMapView CollisionMap { get; }
    }
}
