using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Creates the interactable object of an entity: a collider on the entity layer under the entity's view, linked to
    /// the entity by its interactable view and its entity reference.
    /// </summary>
    public static class InteractableViewFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InteractableViewComponent Create(Entity<Pres> entity, InteractionViewAttributes attributes)
        {
            var gameObject = new GameObject("InteractableView", typeof(BoxCollider));
            gameObject.layer = Layers.kEntityLayer;
            gameObject.transform.SetParent(entity.GetComponent<PresentationEntityComponent>().Transform, false);

            gameObject.AddComponent<EntityGameObjectReferenceComponent>().gameObjectEntity = entity;
            var interactableView = gameObject.AddComponent<InteractableViewComponent>();
            interactableView.Initialize(entity, attributes);
            return interactableView;
        }
    }
}
