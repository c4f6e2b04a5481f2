using System.Runtime.CompilerServices;
using Carbon.Core.Grid;
using Carbon.Core.Map;
using Carbon.Core.Services;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Finds the simulation's grid maps under a point of the world: the game map's tile map (the entity standing on each
	/// cell) and its collision map (what blocks each cell).
	/// </summary>
	public sealed class GridMapViewService : IUse<RTSGameMap>
	{
		private RTSGameMap mGameMap;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetTileMapAtWorldPosition2D(Vector2 worldPosition2D, out TileMapView tileMap)
		{
			tileMap = mGameMap.TileMap;
			return tileMap.Contains(tileMap.GetCellID(worldPosition2D));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridCellID GetTileMapCellIDAtWorldPosition2D(Vector2 worldPosition2D)
		{
			return mGameMap.TileMap.GetCellID(worldPosition2D);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetCollisionMapAtWorldPosition2D(Carbon.Core.Numerics.Q64.Vector2 worldPosition2D, out CollisionMapView collisionMap)
		{
			collisionMap = mGameMap.CollisionMap;
			return collisionMap.Contains(collisionMap.GetCellID((Vector2)worldPosition2D));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<RTSGameMap>.Bind(RTSGameMap service)
		{
			mGameMap = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<RTSGameMap>.Unbind(RTSGameMap service)
		{
			mGameMap = null;
		}
	}
}
