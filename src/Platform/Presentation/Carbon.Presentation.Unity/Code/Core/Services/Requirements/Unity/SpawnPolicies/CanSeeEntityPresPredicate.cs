/*
 * A sight predicate tied to one stored spottable entity. It checks whether another entity is
 * within sight range, measured edge to edge against a circle around the spottable's position. The
 * Position property converts the spottable's Unity transform position to a 2D simulation vector on
 * every read.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core;
    using Carbon.Core.Entities;
    using Carbon.Core.Numerics.Q64;
    using Carbon.Core.Unity;
    using Carbon.Simulation;
    using Carbon.Simulation.Data;

    public struct CanSeeEntityPresPredicate : ISightPresPredicate
    {
        private readonly Entity<Pres> mSpottable;

        public CanSeeEntityPresPredicate(Entity<Pres> spottable)
        {
            this.mSpottable = spottable;
        }

        public Vector2 Position
        {
            get
            {
                TransformComponent transformComponent = this.mSpottable.GetComponent<Pres, TransformComponent>(ComponentBase<Pres, TransformComponent>.ComponentID);
                
                return UnityVectorHelper.PresVector3ToSimVector2(transformComponent.Transform.position);
            }
        }

        public bool Invoke(Entity<Pres> entity, float sightRange)
        {
            // Without shape attributes the radius stays zero, so the circle shrinks to a point and
            // only the other entity's extent counts.
            Real entityRadius = Real.Zero;
            var shapeAttributes = this.mSpottable.GetBuffedElement<ShapeAttributes, Pres>();
            
            if (shapeAttributes != null)
            {
                entityRadius = shapeAttributes.Radius; 
            }
            
            var entityCircle = new Circle(UnityVectorHelper.PresVector3ToSimVector2(this.mSpottable.GetComponent<Pres, TransformComponent>(ComponentBase<Pres, TransformComponent>.ComponentID).Transform.position), entityRadius);
            
            // Range is measured between the two edges rather than between the centres, and
            // sightRange is used unchanged.
            return DistancePresChecks.EdgeToEdge.InRange2D(entity, entityCircle, sightRange);
        }
    }
}
