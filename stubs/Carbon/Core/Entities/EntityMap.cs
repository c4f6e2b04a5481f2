// Stand-in for the Carbon engine's EntityMap (Carbon.Core.Entities): maps each simulation entity to the presentation
// entity that shows it, by entity or by the simulation entity's id. It also holds the simulation's singletons
// (the player manager...) for those that ask for them, names the local player's entity, and counts the systems registered as its users.
using System;
using System.Collections.Generic;

namespace Carbon.Core.Entities
{
    public class EntityMap<TSim, TPres>
    {
        private readonly Dictionary<EntityId, Entity<TPres>> mMap = new Dictionary<EntityId, Entity<TPres>>();
        private readonly List<object> mOptionals = new List<object>();
        private readonly HashSet<Type> mUsers = new HashSet<Type>();

        public void Register(Entity<TSim> simEntity, Entity<TPres> presEntity)
        {
            mMap[simEntity.ID] = presEntity;
        }

        public void Unregister(Entity<TSim> simEntity)
        {
            mMap.Remove(simEntity.ID);
        }

        public bool Exists(Entity<TSim> simEntity)
        {
            return mMap.ContainsKey(simEntity.ID);
        }

        public bool TryGetValue(Entity<TSim> simEntity, out Entity<TPres> presEntity)
        {
            return mMap.TryGetValue(simEntity.ID, out presEntity);
        }

        public Entity<TPres> Get(EntityId simEntityId)
        {
            return mMap.TryGetValue(simEntityId, out var presEntity) ? presEntity : Entity<TPres>.Null;
        }

        public Entity<TPres> Map(Entity<TSim> simEntity) { return Get(simEntity.ID); }
        public Entity<TPres> MapSimToPresentation(Entity<TSim> simEntity) { return Get(simEntity.ID); }
        public Entity<TPres> Map(EntityId simEntityId) { return Get(simEntityId); }

        // The id of the simulation entity a presentation entity shows.
        public EntityId Map(Entity<TPres> presEntity)
        {
            foreach (var pair in mMap)
            {
                if (pair.Value == presEntity)
                    return pair.Key;
            }
            return EntityId.None;
        }

        // The prefab a pooled instance of a view was made from.
        public UnityEngine.GameObject Map(UnityEngine.GameObject viewInstance)
        {
            return Unity.SpawnPoolManager.GetPrefabOf(viewInstance);
        }
        public Entity<TPres> GetPresAtID(Entity<TSim> simEntity) { return Get(simEntity.ID); }
        public Entity<TPres> GetPresAtID(EntityId simEntityId) { return Get(simEntityId); }

        // The local player's presentation entity, which the simulation (the host here) names.
        public sealed class PlayerEntityMap
        {
            public Entity<TPres> PlayerEntity { get; set; }
        }

        public PlayerEntityMap PlayerMap { get; } = new PlayerEntityMap();
        public Entity<TPres> GetEntityFromID(EntityId simEntityId) { return Get(simEntityId); }
        public Entity<TPres> GetPresEntity(Entity<TSim> simEntity) { return Get(simEntity.ID); }
        public C GetEntityComponent<C>(Entity<TPres> presEntity) { return presEntity.GetComponent<C>(); }
        public Entity<TPres> this[Entity<TSim> simEntity] { get { return Get(simEntity.ID); } }
        public Entity<TPres> this[EntityId simEntityId] { get { return Get(simEntityId); } }

        public void AddOptional(object singleton)
        {
            mOptionals.Add(singleton);
        }

        public T GetOptional<T>(int index) where T : class
        {
            foreach (var singleton in mOptionals)
            {
                if (singleton is T found && index-- == 0)
                    return found;
            }
            return null;
        }

        public void Register<TUser>() { mUsers.Add(typeof(TUser)); }
        public void Unregister<TUser>() { mUsers.Remove(typeof(TUser)); }
        public bool IsRegistered<TUser>() { return mUsers.Contains(typeof(TUser)); }
    }
}
