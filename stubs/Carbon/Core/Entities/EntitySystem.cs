// Stand-in for the Carbon engine's entity system (Carbon.Core.Entities): it creates and destroys entities; an
// entity created from a blueprint runs, for each element of the blueprint, the initializers registered for that
// element's type.
using System;
using System.Collections.Generic;
using Carbon.Simulation;

namespace Carbon.Core.Entities
{
    public delegate void EntityInitializer<T>(Entity<T> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint);

    public class EntitySystem<T>
    {
        private readonly Dictionary<int, Dictionary<Type, object>> mEntities = new Dictionary<int, Dictionary<Type, object>>();
        private readonly List<KeyValuePair<Type, EntityInitializer<T>>> mInitializers = new List<KeyValuePair<Type, EntityInitializer<T>>>();
        private int mNextID = 1;

        public int EntityCount
        {
            get { return mEntities.Count; }
        }

        public void RegisterInitializer<TElement>(EntityInitializer<T> initializer) where TElement : EntityBlueprintElement
        {
            mInitializers.Add(new KeyValuePair<Type, EntityInitializer<T>>(typeof(TElement), initializer));
        }

        public Entity<T> CreateEntity()
        {
            var entity = new Entity<T>(this, mNextID++);
            mEntities.Add(entity.ID, new Dictionary<Type, object>());
            return entity;
        }

        public Entity<T> CreateEntity(EntityBlueprint blueprint)
        {
            var entity = CreateEntity();
            foreach (var element in blueprint.Elements)
            {
                foreach (var initializer in mInitializers)
                {
                    if (initializer.Key.IsInstanceOfType(element))
                        initializer.Value(entity, element, blueprint);
                }
            }
            return entity;
        }

        public void DestroyEntity(Entity<T> entity)
        {
            mEntities.Remove(entity.ID);
        }

        internal bool IsAlive(Entity<T> entity)
        {
            return mEntities.ContainsKey(entity.ID);
        }

        internal Dictionary<Type, object> Components(Entity<T> entity)
        {
            return mEntities[entity.ID];
        }
    }
}
