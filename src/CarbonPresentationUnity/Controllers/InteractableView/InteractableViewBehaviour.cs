/*
 * Maps a collider's GameObject back to its interactable data. The search walks up from the
 * collider's parent, and at each ancestor it looks for this behaviour in that ancestor's subtree.
 * It returns the first OwningComponent it finds.
 */
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Link to full interactable data, allocated at runtime.
    /// </summary>
    [DisallowMultipleComponent]
    public class InteractableViewBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Assigned at runtime only and not saved with the prefab, so it is null until the
        /// component is linked.
        /// </summary>
        [System.NonSerialized]
        public InteractableViewComponent OwningComponent;

        public static InteractableViewComponent GetInteractableFromColliderGameObject(GameObject gameObject)
        {
            if (gameObject == null)
                return null;

            // The search starts at the parent, so the collider object itself is checked only as
            // part of its parent's children.
            var iterTransform = gameObject.transform.parent;
            while (iterTransform != null)
            {
                var interactableViewBehaviour = iterTransform.GetComponentInChildren<InteractableViewBehaviour>();
                if (interactableViewBehaviour != null)
                {
                    return interactableViewBehaviour.OwningComponent;
                }

                iterTransform = iterTransform.parent;
            }

            return null;
        }
    }
}
