using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Builds the renderer cache of a model prefab: the shared materials of each of its renderers, in renderer order.
	/// </summary>
	public static class RendererCacheUtility
	{
		public static RendererCache RetrieveRendererCacheForModel(GameObject modelPrefab)
		{
			Renderer[] renderers = modelPrefab.GetComponentsInChildren<Renderer>(true);
			RendererCache cache = new RendererCache { RendererIndexedSharedMaterials = new Material[renderers.Length][] };

			for (int i = 0; i < renderers.Length; ++i)
			{
				cache.RendererIndexedSharedMaterials[i] = renderers[i].sharedMaterials;
			}

			return cache;
		}
	}

	/// <summary>
	/// Compares game objects by identity, as keys of the per-prefab caches.
	/// </summary>
	public sealed class GameObjectComparer : IEqualityComparer<GameObject>
	{
		public bool Equals(GameObject x, GameObject y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(GameObject obj)
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
		}
	}
}
