using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Where an entity's model stands in the scene: its model instance once spawned, else its model view's pooled object.
    /// </summary>
    public static class PresEntityModelExtensions
    {
        public struct ModelPRS
        {
            public Vector3 Position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject GetModelOrPooledGameObject(this Entity<Pres> entity)
        {
            if (!entity.HasPooledComponent<ModelView>())
            {
                return null;
            }

            ModelView modelView = entity.GetPooledComponent<ModelView>();
            return modelView.ModelInstance != null ? modelView.ModelInstance : modelView.gameObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelPRS GetModelOrPooledPRS(this Entity<Pres> entity)
        {
            GameObject model = entity.GetModelOrPooledGameObject();
            return new ModelPRS { Position = model != null ? model.transform.position : entity.GetPosition() };
        }

        // Shows the model while its level of detail is visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLODPresence(this GameObject model, bool isPresent)
        {
            model.SetActive(isPresent);
        }
    }

    /// <summary>
    /// On a model prefab whose animation drives its visuals: the entity it shows.
    /// </summary>
    public sealed class AnimDrivenVisualizer : MonoBehaviour
    {
        public Entity<Pres> PresEntity;
    }

    /// <summary>
    /// An entity's model changed its level of detail.
    /// </summary>
    public sealed class PresLODStateChangedEvent : SynchronousEvent<PresLODStateChangedEvent>
    {
        public Entity<Pres> Entity { get; private set; }
        public LOD FromLOD { get; private set; }
        public LOD ToLOD { get; private set; }
        public bool ForcedByPopulation { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PresLODStateChangedEvent GetEvent(Entity<Pres> entity, LOD fromLOD, LOD toLOD, bool forcedByPopulation)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.FromLOD = fromLOD;
            ev.ToLOD = toLOD;
            ev.ForcedByPopulation = forcedByPopulation;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Entity = Entity<Pres>.Null;
        }
    }
}
