// Stand-in for the Carbon engine's entities (Carbon.Core.Entities): an entity is a handle into its entity system,
// which holds its components.
using System;

namespace Carbon.Core.Entities
{
    public readonly struct Entity<T> : IEquatable<Entity<T>>
    {
        private readonly EntitySystem<T> mSystem;
        public readonly int ID;

        internal Entity(EntitySystem<T> system, int id)
        {
            mSystem = system;
            ID = id;
        }

        public static Entity<T> Null
        {
            get { return default; }
        }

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

        public bool IsNull
        {
            get { return mSystem == null; }
        }

        public bool IsAlive
        {
            get { return mSystem != null && mSystem.IsAlive(this); }
        }

        public EntitySystem<T> System
        {
            get { return mSystem; }
        }

        public void AddComponent<C>(C component)
        {
            mSystem.Components(this).Add(typeof(C), component);
        }

        public C GetComponent<C>()
        {
            return TryGetComponent(out C component) ? component : default;
        }

        public bool HasComponent<C>()
        {
            return TryGetComponent(out C _);
        }

        public bool TryGetComponent<C>(out C component)
        {
            if (IsAlive)
            {
                foreach (var item in mSystem.Components(this).Values)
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

        public bool RemoveComponent<C>()
        {
            return IsAlive && mSystem.Components(this).Remove(typeof(C));
        }

        public bool Equals(Entity<T> other)
        {
            return mSystem == other.mSystem && ID == other.ID;
        }

        public override bool Equals(object other)
        {
            return other is Entity<T> entity && Equals(entity);
        }

        public override int GetHashCode()
        {
            return ID;
        }

        public static bool operator ==(Entity<T> a, Entity<T> b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Entity<T> a, Entity<T> b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return IsNull ? $"Entity<{typeof(T).Name}>(null)" : $"Entity<{typeof(T).Name}>({ID})";
        }
    }
}
