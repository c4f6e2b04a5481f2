/*
 * Grid of control sources where each source occupies the cells under the square bounding its
 * control radius on the x/z plane, clipped to the grid's space. The rect the grid returns is
 * stored on the source, so later moves and removals touch exactly the cells it was filed under.
 */
using Carbon.Core.Collections;
using Carbon.Core.Grid;
using Carbon.Core.Numerics;
using Carbon.Core.Numerics.Q64;
using UnityEngine;
using System.Runtime.CompilerServices;
using Rect = Carbon.Core.Numerics.Q64.Rect;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity
{
    public sealed class AudioParameterControlSourceSpatialGrid : SpatialGrid<AudioParameterControlSource>
    {
        /// <summary>
        /// Cell edge as a fraction of map width: a map 100 wide gives cells 15 across.
        /// </summary>
        static readonly Real sCellSizePercentage = (Real)0.15;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioParameterControlSourceSpatialGrid Create(GridRect gridRect, int cellCapacity)
        {
            Real cellSize = gridRect.Width * sCellSizePercentage;

            var grid = Create<AudioParameterControlSourceSpatialGrid>(cellSize, cellCapacity);
            grid.Allocate(gridRect);

            return grid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rect CreateRadiusBoundingRect(Vector3 pos, float radius)
        {
            // Height is ignored. Example: position (10, y, 20) with radius 3 gives corner (7, 17)
            // and size 6 by 6.
            Vector2 pos2 = new Vector2(pos.x, pos.z);
            return new Rect(pos2 - new Vector2(radius, radius), new Vector2(radius * 2, radius * 2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateControlSource(AudioParameterControlSource controlSource)
        {
            var pos       = controlSource.GetActivePosition();
            var posRadius = CreateRadiusBoundingRect(pos, controlSource.Definition.ControlRadius.ToFloat());
            var newRect   = posRadius.Intersection(this.Layout.Space);

            // A source moving within its old rect keeps its cells. Otherwise it is removed with
            // the old rect before being re-added with the new one.
            if (!newRect.IsSubsetOf(controlSource.SpatialGridRect))
            {
                this.RemoveElement(controlSource, controlSource.SpatialGridRect);
                controlSource.SpatialGridRect = this.AddElement(controlSource, newRect);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rect AddControlSource(AudioParameterControlSource controlSource)
        {
            var pos       = controlSource.GetActivePosition();
            var posRadius = CreateRadiusBoundingRect(pos, controlSource.Definition.ControlRadius.ToFloat());
            var result     = posRadius.Intersection(this.Layout.Space);
            var rect      = this.AddElement(controlSource, result);
            // Stores the rect AddElement returns, not the requested one, since removal must use
            // the grid's own rect.
            controlSource.SpatialGridRect = rect;
            return rect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveControlSource(AudioParameterControlSource controlSource, Rect controlSourceRect)
        {
            this.RemoveElement(controlSource, controlSourceRect);
        }
    }
}
