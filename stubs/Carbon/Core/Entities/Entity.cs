// Stand-in for the Carbon engine's entities (Carbon.Core.Entities): an entity is a handle into its entity system,
// which holds its components, its attributes (values under attribute handles) and the blueprints it was made from.
// The engine's versions reach components under several names (Has/Get, HasComponent/GetComponent,
// HasPooledComponent/GetPooledComponent...): one implementation, with aliases. This stand-in has no fog of war:
// every commander may read every entity. Entities of team 0 are neutral to all.
using System;
using Carbon.Core.Events;
using Carbon.Simulation;

namespace Carbon.Core.Entities
{
    public readonly struct EntityId : IEquatable<EntityId>
    {
        public readonly int ID;

        public EntityId(int id)
        {
            ID = id;
        }

        public static EntityId None { get { return default; } }
        public int Value { get { return ID; } }

        // Whether the entity is this machine's own (the presentation's are).
        public bool IsLocal { get { return true; } }

        public static implicit operator int(EntityId id) { return id.ID; }
        public static bool operator ==(EntityId a, EntityId b) { return a.ID == b.ID; }
        public static bool operator !=(EntityId a, EntityId b) { return a.ID != b.ID; }

        public bool Equals(EntityId other) { return ID == other.ID; }
        public override bool Equals(object other) { return other is EntityId id && Equals(id); }
        public override int GetHashCode() { return ID; }
        public override string ToString() { return ID.ToString(); }
    }

    // An entity of a world the engine does not name (the presentation's, say): services that hand out such entities
    // return a handle, which converts to and from the entity.
    public readonly struct EntityHandle
    {
        internal readonly object System;
        public readonly EntityId Id;

        internal EntityHandle(object system, EntityId id)
        {
            System = system;
            Id = id;
        }

        public bool IsNull { get { return System == null; } }

        public static implicit operator bool(EntityHandle handle) { return !handle.IsNull; }

        // The entity, as one of the world T.
        public bool TryCast<T>(out Entity<T> entity)
        {
            entity = System is EntitySystem<T> ? (Entity<T>)this : Entity<T>.Null;
            return !entity.IsNull;
        }

        public int GetTeamId()
        {
            return (System as IEntityTeams)?.TeamOf(Id) ?? 0;
        }
    }

    internal interface IEntityTeams
    {
        int TeamOf(EntityId id);
    }

    // A key under which an entity holds an attribute value.
    public class AttributeHandle
    {
        public string Name { get; }

        public AttributeHandle(string name)
        {
            Name = name;
        }

        public override string ToString() { return Name; }
    }

    // A key under which entities hold attribute values of type V.
    public sealed class AttributeHandle<V> : AttributeHandle
    {
        public AttributeHandle(string name) : base(name)
        {
        }
    }

    public readonly struct Entity<T> : IEquatable<Entity<T>>
    {
        private readonly EntitySystem<T> mSystem;
        public readonly EntityId ID;

        internal Entity(EntitySystem<T> system, int id)
        {
            mSystem = system;
            ID = new EntityId(id);
        }

        public static Entity<T> Null { get { return default; } }
        public static Entity<T> None { get { return default; } }
        public static Entity<T> Invalid { get { return default; } }
        public static Entity<T> Unassigned { get { return default; } }
        public bool IsAssigned { get { return mSystem != null; } }

        // The engine lets null stand for the null entity.
        public sealed class NullEntity
        {
            private NullEntity()
            {
            }
        }

        public static implicit operator Entity<T>(NullEntity nullEntity)
        {
            return default;
        }

        public static implicit operator Entity<T>(EntityHandle handle)
        {
            return handle.IsNull ? default : new Entity<T>((EntitySystem<T>)handle.System, handle.Id.ID);
        }

        public static implicit operator EntityHandle(Entity<T> entity)
        {
            return new EntityHandle(entity.mSystem, entity.ID);
        }

        public Entity<T> Handle { get { return this; } }
        public EntityId GetEntityID() { return ID; }

        public EntityId Id { get { return ID; } }
        public EntityId OriginalID { get { return ID; } }
        public EntityId Index { get { return ID; } }
        public bool IsNull { get { return mSystem == null; } }
        public bool IsValid { get { return mSystem != null; } }
        public bool IsNotValid() { return !IsAlive; }
        public static implicit operator bool(Entity<T> entity) { return entity.IsAlive; }
        public EntityId AsID() { return ID; }
        public int TeamID { get { return mSystem == null ? 0 : ((IEntityTeams)mSystem).TeamOf(ID); } }

        // The entity's shape (a Geometry.Shape component), or a point.
        public Geometry.Shape GetShape() { return GetComponent<Geometry.Shape>() ?? new Geometry.Shape(); }
        public bool IsAlive { get { return mSystem != null && mSystem.IsAlive(this); } }
        public bool Exists() { return IsAlive; }
        public bool Exists(bool includePending) { return IsAlive; }
        public EntitySystem<T> System { get { return mSystem; } }
        public IEventBroadcaster EventSystem { get { return mSystem.EventBroadcaster; } }

        public Unity.CarbonTransform CarbonTransform
        {
            get { return new Unity.CarbonTransform(GetComponent<Unity.PresentationEntityComponent>().Transform); }
        }

        // Components.
        public void AddComponent<C>(C component)
        {
            mSystem.Data(this).Components[typeof(C)] = component;
            (component as IPooledComponent)?.OnAttached(mSystem, ID);
        }

        public void AttachComponent<C>(C component) { AddComponent(component); }
        public C Attach<C>() where C : class { return Add<C>(); }

        // An attachment is a component the entity holds for others to find.
        public A SetOrUpdateAttachment<A>(A attachment)
        {
            AddComponent(attachment);
            return attachment;
        }

        // Runs when the entity is destroyed, before its components are released.
        public event Action OnDestroyed
        {
            add { mSystem.Data(this).Destroyed += value; }
            remove { mSystem.Data(this).Destroyed -= value; }
        }

        public bool TryGetComponent<C>(out C component)
        {
            if (mSystem != null && mSystem.IsReadable(this))
            {
                foreach (var item in mSystem.Data(this).Components.Values)
                {
                    if (item is C found)
                    {
                        component = found;
                        return true;
                    }
                }
            }
            component = default;
            return false;
        }

        public C GetComponent<C>() { return TryGetComponent(out C component) ? component : default; }
        public bool HasComponent<C>() { return TryGetComponent(out C _); }
        public bool Has<C>() { return HasComponent<C>(); }
        public C Get<C>() { return GetComponent<C>(); }
        public C GetOptional<C>() { return GetComponent<C>(); }
        public bool TryGet<C>(out C component) { return TryGetComponent(out component); }
        public bool HasPooledComponent<C>() { return HasComponent<C>(); }
        public C GetPooledComponent<C>() { return GetComponent<C>(); }
        public C ComponentOfType<C>() { return GetComponent<C>(); }

        // What the views show of the entity: its view data component, else its name.
        public ViewData ViewData { get { return GetComponent<ViewData>() ?? new ViewData { Name = Name }; } }
        public C GetComponent<K, C>(int componentID) { return GetComponent<C>(); }

        // The element of the entity's blueprints of type E, as the simulation's buffs leave it (unchanged here).
        public E GetBuffedElement<E, K>() where E : EntityBlueprintElement
        {
            foreach (var blueprint in mSystem.Data(this).Blueprints)
            {
                foreach (var element in blueprint.Elements)
                {
                    if (element is E found)
                        return found;
                }
            }
            return null;
        }

        // A component made for the entity, given the attributes it is made from.
        public C Add<C>(object attributes = null, bool reserve = false) where C : class
        {
            var component = (C)Activator.CreateInstance(typeof(C), true);
            AddComponent(component);
            (component as IAttributesComponent)?.SetAttributes(attributes);
            return component;
        }

        public C AddOrUpdateComponent<C>(C component)
        {
            AddComponent(component);
            return component;
        }

        public bool Remove<C>() { return RemoveComponent<C>(); }

        public bool Remove(Type componentType)
        {
            if (!IsAlive || !mSystem.Data(this).Components.TryGetValue(componentType, out var component))
                return false;
            mSystem.Data(this).Components.Remove(componentType);
            (component as IPooledComponent)?.Release();
            return true;
        }

        public System.Collections.Generic.List<I> GetComponentsByInterface<I>()
        {
            var found = new System.Collections.Generic.List<I>();
            if (IsAlive)
            {
                foreach (var component in mSystem.Data(this).Components.Values)
                {
                    if (component is I item)
                        found.Add(item);
                }
            }
            return found;
        }

        // The entity's child entities: those whose place in the scene is a child of its own.
        public Collections.Collection<Entity<T>> Children
        {
            get
            {
                var children = new Collections.Collection<Entity<T>>();
                if (TryGetComponent(out Unity.PresentationEntityComponent scene))
                {
                    foreach (var entity in mSystem.Entities.BoundsSafeAndUnsafeArray)
                    {
                        if (entity.TryGetComponent(out Unity.PresentationEntityComponent child) && child.Transform.parent == scene.Transform)
                            children.Add(entity);
                    }
                }
                return children;
            }
        }

        public string name { get { return Name; } }

        public string Name
        {
            get { return IsAlive && mSystem.Data(this).Blueprints.Count > 0 && mSystem.Data(this).Blueprints[0].Name != null ? mSystem.Data(this).Blueprints[0].Name : ToString(); }
        }

        public EntityTransform Transform
        {
            get
            {
                var position = EntityTransformExtensions.GetPosition(this);
                return new EntityTransform(new FixedVector(Numerics.Q64.Real.UnsafeFromFloat(position.x), Numerics.Q64.Real.UnsafeFromFloat(position.y), Numerics.Q64.Real.UnsafeFromFloat(position.z)));
            }
        }

        // A disabled entity's place in the scene is inactive.
        public void SetEnabled(bool enabled)
        {
            if (TryGetComponent(out Unity.PresentationEntityComponent scene))
                scene.Transform.gameObject.SetActive(enabled);
        }

        public bool RemoveComponent<C>()
        {
            if (!TryGetComponent(out C component))
                return false;
            mSystem.Data(this).Components.Remove(typeof(C));
            (component as IPooledComponent)?.Release();
            return true;
        }

        // Attributes.
        public void SetWriteReadableAttribute<V>(AttributeHandle handle, V value)
        {
            mSystem.Data(this).Attributes[handle] = value;
        }

        public bool TryGetReadableAttribute<V>(AttributeHandle handle, out V value)
        {
            if (IsAlive && mSystem.Data(this).Attributes.TryGetValue(handle, out var item) && item is V found)
            {
                value = found;
                return true;
            }
            value = default;
            return false;
        }

        public V GetReadableAttribute<V>(AttributeHandle handle)
        {
            TryGetReadableAttribute(handle, out V value);
            return value;
        }

        public V GetReadableAttribute<V>(AttributeHandle<V> handle) { return GetReadableAttribute<V>((AttributeHandle)handle); }
        public V GetMaybeReadableAttribute<V>(AttributeHandle<V> handle) { return GetReadableAttribute<V>((AttributeHandle)handle); }
        public V GetWriteableAttribute<V>(AttributeHandle<V> handle) { return GetReadableAttribute<V>((AttributeHandle)handle); }

        public bool HasAttribute(AttributeHandle handle)
        {
            return IsAlive && mSystem.Data(this).Attributes.ContainsKey(handle);
        }

        public bool CanReadAttribute(AttributeHandle handle) { return HasAttribute(handle); }

        public bool CanBeReadBy(Entity<T> commander) { return IsAlive; }

        // Ownership: the team the simulation gave the entity; entities of two different teams are enemies.
        public int Team { get { return IsAlive ? mSystem.Data(this).Team : 0; } }

        public bool IsOwnedByEnemyOf(Entity<T> commander)
        {
            return mSystem.GetRelationship(ID, commander.ID) == EntityRelationship.Enemy;
        }

        public int GetTeamId() { return Team; }
        public bool IsEnemyOfTeam(int team) { return Team != 0 && team != 0 && Team != team; }
        public bool IsNeutralToTeam(int team) { return Team == 0 || team == 0; }

        // The blueprints the entity was made from, until the handler answers true.
        public void HandleBlueprints(Func<Entity<T>, EntityBlueprintElement, EntityBlueprint, bool> handler)
        {
            foreach (var blueprint in mSystem.Data(this).Blueprints)
            {
                foreach (var element in blueprint.Elements)
                {
                    if (handler(this, element, blueprint))
                        return;
                }
            }
        }

        public void HandleBlueprints(Action<Entity<T>, EntityBlueprintElement, EntityBlueprint> handler)
        {
            HandleBlueprints((entity, element, blueprint) =>
            {
                handler(entity, element, blueprint);
                return false;
            });
        }

        public void CommitEvent<E>(E ev)
        {
            mSystem.EventBroadcaster.Broadcast(ev);
        }

        public bool Equals(Entity<T> other) { return mSystem == other.mSystem && ID == other.ID; }
        public override bool Equals(object other) { return other is Entity<T> entity && Equals(entity); }
        public override int GetHashCode() { return ID.ID; }
        public static bool operator ==(Entity<T> a, Entity<T> b) { return a.Equals(b); }
        public static bool operator !=(Entity<T> a, Entity<T> b) { return !a.Equals(b); }

        public override string ToString()
        {
            return IsNull ? $"Entity<{typeof(T).Name}>(null)" : $"Entity<{typeof(T).Name}>({ID})";
        }
    }

    public class ViewData
    {
        public string Name { get; set; }
    }

    public readonly struct EntityTransform
    {
        public EntityTransform(FixedVector position)
        {
            Position = position;
        }

        public FixedVector Position { get; }
    }

    // A component that takes the attributes it is made from.
    public interface IAttributesComponent
    {
        void SetAttributes(object attributes);
    }

    // A component handed out by a pool: it learns its owner when attached and goes back to its pool when released.
    public interface IPooledComponent
    {
        void OnAttached(object entitySystem, EntityId owner);
        void Release();
    }
}
