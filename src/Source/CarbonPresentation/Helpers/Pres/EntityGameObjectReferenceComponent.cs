using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Links a GameObject of an entity's view (a collider the pointer hits) to its entity.
	/// </summary>
	[DisallowMultipleComponent]
	public sealed class EntityGameObjectReferenceComponent : MonoBehaviour
	{
		[System.NonSerialized]
		public Entity<Pres> gameObjectEntity;
	}
}
