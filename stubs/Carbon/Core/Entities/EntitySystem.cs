// Stand-in for the Carbon engine's entity system (Carbon.Core.Entities): it creates and destroys entities. An entity
// created from a blueprint runs, for each element of the blueprint, the initializers registered for that element's
// type or for an attribute the element holds (the engine's own first: an ability collection gets its component). Destroying an entity runs its OnDestroyed handlers, then releases its pooled components to their pools.
// The simulation (the host here) gives entities their team, from which relationships follow. Every entity gets its
// place in the scene (PresentationEntityComponent, with the transform's other views) when made.
using System;
using System.Collections.Generic;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using Carbon.Simulation;

namespace Carbon.Core.Entities
{
    // The id under which an entity system finds the components of type T.
    public static class ComponentBase<K, T>
    {
        public static readonly int ComponentID = typeof(T).GetHashCode();
    }

    // The id of the components of type C in the world K.
    public struct ComponentID<K, C>
    {
    }

    public static class EntityCollection<T>
    {
        public static bool IsAlive(Entity<T> entity) { return entity.IsAlive; }
    }

    // Gives an entity back to its entity system.
    public static class ObjectPool
    {
        public static void Release<T>(Entity<T> entity)
        {
            entity.System?.DestroyEntity(entity);
        }
    }

    // Makes entities of blueprints, with what their maker hands it.
    public interface IEntityMaker<T, TPayload>
    {
        Entity<T> SetUpEntity(EntityBlueprint blueprint, TPayload payload);
        void TearDownEntity(Entity<T> entity);
    }

    public sealed class EntityMaker<T, TPayload> : IEntityMaker<T, TPayload>
    {
        private readonly EntitySystem<T> mEntitySystem;

        public EntityMaker(EntitySystem<T> entitySystem)
        {
            mEntitySystem = entitySystem;
        }

        public Entity<T> SetUpEntity(EntityBlueprint blueprint, TPayload payload) { return mEntitySystem.CreateEntity(blueprint); }
        public void TearDownEntity(Entity<T> entity) { mEntitySystem.DestroyEntity(entity); }
    }

    public delegate void EntityInitializer<T>(Entity<T> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint);

    public class EntitySystem<T> : IEntityTeams
    {
        internal sealed class EntityData
        {
            public readonly Dictionary<Type, object> Components = new Dictionary<Type, object>();
            public readonly Dictionary<AttributeHandle, object> Attributes = new Dictionary<AttributeHandle, object>();
            public readonly List<EntityBlueprint> Blueprints = new List<EntityBlueprint>();
            public int Team;
            public Action Destroyed;
        }

        private readonly SortedDictionary<int, EntityData> mEntities = new SortedDictionary<int, EntityData>();
        private readonly Dictionary<int, EntityData> mReleasing = new Dictionary<int, EntityData>();
        private readonly List<KeyValuePair<Func<EntityBlueprintElement, bool>, EntityInitializer<T>>> mInitializers = new List<KeyValuePair<Func<EntityBlueprintElement, bool>, EntityInitializer<T>>>();
        private readonly HashSet<Type> mPooledComponentTypes = new HashSet<Type>();
        private readonly Dictionary<Type, object> mManagers = new Dictionary<Type, object>();
        private int mNextID = 1;

        public EntitySystem(IEventBroadcaster eventBroadcaster = null)
        {
            EventBroadcaster = eventBroadcaster;
            RegisterInitializer<Simulation.Data.AbilityCollectionAttributes>((entity, element, blueprint) =>
                entity.AddComponent(new AbilityCollectionComponent<T>(((Simulation.Data.AbilityCollectionAttributes)element).Abilities)));
        }

        public IEventBroadcaster EventBroadcaster { get; }

        public int EntityCount
        {
            get { return mEntities.Count; }
        }

        public sealed class EntityArray
        {
            internal EntityArray(Entity<T>[] entities)
            {
                BoundsSafeAndUnsafeArray = entities;
            }

            public Entity<T>[] BoundsSafeAndUnsafeArray { get; }

            public void ForEach<A, B>(Action<Entity<T>, A, B> action, A first, B second)
            {
                foreach (var entity in BoundsSafeAndUnsafeArray)
                    action(entity, first, second);
            }
        }

        // The live entities, in order.
        public EntityArray Entities
        {
            get
            {
                var entities = new List<Entity<T>>();
                foreach (var id in mEntities.Keys)
                    entities.Add(new Entity<T>(this, id));
                return new EntityArray(entities.ToArray());
            }
        }

        public void RegisterInitializer<TElement>(EntityInitializer<T> initializer) where TElement : EntityBlueprintElement
        {
            mInitializers.Add(new KeyValuePair<Func<EntityBlueprintElement, bool>, EntityInitializer<T>>(element => element is TElement, initializer));
        }

        public void RegisterInitializer(AttributeTypes attribute, EntityInitializer<T> initializer)
        {
            mInitializers.Add(new KeyValuePair<Func<EntityBlueprintElement, bool>, EntityInitializer<T>>(element => element.Has(attribute), initializer));
        }

        // The world's managers, one of each type, that its systems ask for.
        public void RegisterManager<M>(M manager)
        {
            mManagers[typeof(M)] = manager;
        }

        public M GetManager<M>()
        {
            return (M)mManagers[typeof(M)];
        }

        public void RegisterPool<C>(ComponentPool<C> pool)
        {
            mPooledComponentTypes.Add(typeof(C));
        }

        public Entity<T> CreateEntity()
        {
            var entity = new Entity<T>(this, mNextID++);
            mEntities.Add(entity.ID.ID, new EntityData());
            var scene = new Unity.PresentationEntityComponent(entity.ToString());
            entity.AddComponent(scene);
            entity.AddComponent(new Unity.PresentationTransformComponent(scene));
            entity.AddComponent(new Unity.UnityTransformComponent<T>(scene));
            return entity;
        }

        public Entity<T> CreateEntity<C>(C component)
        {
            var entity = CreateEntity();
            entity.AddComponent(component);
            return entity;
        }

        public Entity<T> CreateEntity(EntityBlueprint blueprint)
        {
            var entity = CreateEntity();
            mEntities[entity.ID.ID].Blueprints.Add(blueprint);
            entity.AddComponent(new BlueprintComponent { Blueprint = blueprint });
            foreach (var element in blueprint.Elements)
            {
                foreach (var initializer in mInitializers)
                {
                    if (initializer.Key(element))
                        initializer.Value(entity, element, blueprint);
                }
            }
            return entity;
        }

        public void DestroyEntity(Entity<T> entity)
        {
            if (!mEntities.TryGetValue(entity.ID.ID, out var data))
                return;
            mEntities.Remove(entity.ID.ID);
            mReleasing[entity.ID.ID] = data;
            data.Destroyed?.Invoke();
            foreach (var component in new List<object>(data.Components.Values))
                (component as IPooledComponent)?.Release();
            foreach (var component in data.Components.Values)
                (component as Unity.PresentationEntityComponent)?.Destroy();
            mReleasing.Remove(entity.ID.ID);
        }

        // Releases an object of a pool; it has no entity to destroy.
        public void ReleaseAndDestroy(IReleasable releasable)
        {
            releasable.Release();
        }

        public Entity<T> GetEntity(EntityId id)
        {
            return mEntities.ContainsKey(id.ID) ? new Entity<T>(this, id.ID) : Entity<T>.Null;
        }

        public void SetTeam(Entity<T> entity, int team)
        {
            Data(entity).Team = team;
        }

        public EntityRelationship GetRelationship(EntityId a, EntityId b)
        {
            if (!mEntities.TryGetValue(a.ID, out var first) || !mEntities.TryGetValue(b.ID, out var second))
                return EntityRelationship.None;
            if (a == b)
                return EntityRelationship.Player;
            if (first.Team == 0 || second.Team == 0)
                return EntityRelationship.Neutral;
            return first.Team == second.Team ? EntityRelationship.Ally : EntityRelationship.Enemy;
        }

        public void ForEachActiveEntity(Action<Entity<T>> action)
        {
            foreach (var id in new List<int>(mEntities.Keys))
            {
                if (mEntities.ContainsKey(id))
                    action(new Entity<T>(this, id));
            }
        }

        public void DispatchProcess(Action<Entity<T>> process)
        {
            ForEachActiveEntity(process);
        }

        // The live entities that hold a component of type C.
        public Collections.Collection<Entity<T>> GetView<C>()
        {
            var view = new Collections.Collection<Entity<T>>();
            ForEachActiveEntity(entity =>
            {
                if (entity.HasComponent<C>())
                    view.Add(entity);
            });
            return view;
        }

        // A component that is a destroyed engine object is no longer live.
        public bool GetComponentContainsLive<C>(Entity<T> entity) { return entity.TryGetComponent(out C component) && !(component is UnityEngine.Object engineObject && engineObject == null); }
        public C GetComponent<C>(Entity<T> entity) { return entity.GetComponent<C>(); }

        public void ForEachActiveEntity<A>(Action<Entity<T>, A> action, A argument, Func<Entity<T>, bool> filter)
        {
            ForEachActiveEntity(entity =>
            {
                if (filter(entity))
                    action(entity, argument);
            });
        }

        // The entities holding a component of a registered pool.
        public void ForEachPooledComponent(Action<Entity<T>> action)
        {
            ForEachActiveEntity(entity =>
            {
                foreach (var type in mEntities[entity.ID.ID].Components.Keys)
                {
                    if (mPooledComponentTypes.Contains(type))
                    {
                        action(entity);
                        return;
                    }
                }
            });
        }

        int IEntityTeams.TeamOf(EntityId id)
        {
            return mEntities.TryGetValue(id.ID, out var data) ? data.Team : 0;
        }

        internal bool IsAlive(Entity<T> entity)
        {
            return mEntities.ContainsKey(entity.ID.ID);
        }

        // An entity's components stay readable while it is being destroyed.
        internal bool IsReadable(Entity<T> entity)
        {
            return mEntities.ContainsKey(entity.ID.ID) || mReleasing.ContainsKey(entity.ID.ID);
        }

        internal EntityData Data(Entity<T> entity)
        {
            return mEntities.TryGetValue(entity.ID.ID, out var data) ? data : mReleasing[entity.ID.ID];
        }
    }
}
