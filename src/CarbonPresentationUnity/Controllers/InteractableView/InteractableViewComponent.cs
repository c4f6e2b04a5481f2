/*
 * A MonoBehaviour that ties a Unity game object to a presentation entity and its interaction
 * attributes, acting as its world-view proxy. Hovering such an object targets the entity, and the
 * object's world position is its transform position whatever screen point is asked about.
 * GetInteractableFromColliderGameObject resolves a hit object to its view by checking the object
 * first and its parents after.
 */
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;
using UnityEngine;
using ManagerOutOfBoundsException = Carbon.Core.Entities.ManagerOutOfBoundsException;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Allows only one view per game object, so a lookup on an object yields a single view.
    /// </summary>
    [DisallowMultipleComponent]
    public class InteractableViewComponent : MonoBehaviour, IWorldViewProxyComponent
    {       
        public Entity<Pres> PresEntity { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }        
        public InteractionViewAttributes Attributes { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Must be called after the component is added. Until then PresEntity and Attributes hold
        /// their defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(Entity<Pres> entity, InteractionViewAttributes attributes)
        {
            PresEntity = entity;
            Attributes = attributes;
        }

        public Entity<Pres> Entity => PresEntity;

        // Hovering an interactable targets it rather than the ground beneath.
        public bool AllowEntityCursorHover => true;

        /// <summary>
        /// The screen position is ignored.
        /// </summary>
        public Vector3 GetWorldPosition(Vector2 screenPosition) => transform.position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Shutdown()
        {}

        /// <summary>
        /// Unity's overloaded != treats a destroyed component as null, so the parent search runs in
        /// that case too. The result is null when neither the object nor any of its parents has a
        /// view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InteractableViewComponent GetInteractableFromColliderGameObject(GameObject gameObject)
        {
            var interactableView = gameObject.GetComponent<InteractableViewComponent>();
            return interactableView != null ? interactableView :
                   gameObject.GetComponentInParent<InteractableViewComponent>();
        }
    }

}
