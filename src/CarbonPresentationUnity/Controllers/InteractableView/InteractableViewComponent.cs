using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;
using UnityEngine;
using ManagerOutOfBoundsException = Carbon.Core.Entities.ManagerOutOfBoundsException;

namespace Carbon.Presentation.Unity
{
    [DisallowMultipleComponent]
    public class InteractableViewComponent : MonoBehaviour
    {       
        public Entity<Pres> PresEntity { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }        
        public InteractionAttributes Attributes { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(Entity<Pres> entity, InteractionAttributes attributes)
        {
            PresEntity = entity;
            Attributes = attributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Shutdown()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InteractableViewComponent GetInteractableFromColliderGameObject(GameObject gameObject)
        {
            var interactableView = gameObject.GetComponent<InteractableViewComponent>();
            return interactableView != null ? interactableView :
                   gameObject.GetComponentInParent<InteractableViewComponent>();
        }
    }

}
