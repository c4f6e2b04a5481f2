// Stand-in for the Carbon engine's pooled components (Carbon.Simulation): Reserve takes an instance from the type's
// pool (GetFromPool and ReserveFromPool are the other versions' names for it); when its entity is destroyed or the
// component removed, OnPoolObjectReleased runs and the instance goes back to the pool, once however often it is released. A pooled component may carry
// a GameObject of its own, made when first asked for.
using System;
using System.Collections.Generic;
using Carbon.Core.Entities;

namespace Carbon.Simulation
{
    public abstract class PooledComponentBase<K, T> : IPooledComponent where T : PooledComponentBase<K, T>
    {
        private static readonly Stack<T> sPool = new Stack<T>();
        private UnityEngine.GameObject mGameObject;
        private bool mReleased;

        public Entity<K> Owner { get; private set; }
        public Entity<K> Entity { get { return Owner; } }
        public EntitySystem<K> EntitySystem { get { return Owner.System; } }

        public UnityEngine.GameObject gameObject
        {
            get { return mGameObject ?? (mGameObject = new UnityEngine.GameObject(typeof(T).Name)); }
        }

        public static T Reserve()
        {
            var component = sPool.Count > 0 ? sPool.Pop() : (T)Activator.CreateInstance(typeof(T), true);
            component.mReleased = false;
            return component;
        }

        public static T GetFromPool() { return Reserve(); }
        public static T ReserveFromPool() { return Reserve(); }

        protected virtual void OnPoolObjectReleased()
        {
        }

        void IPooledComponent.OnAttached(object entitySystem, EntityId owner)
        {
            Owner = ((EntitySystem<K>)entitySystem).GetEntity(owner);
        }

        // Gives the component back to its pool, once.
        public void Release()
        {
            if (mReleased)
                return;
            mReleased = true;
            OnPoolObjectReleased();
            Owner = Entity<K>.Null;
            sPool.Push((T)this);
        }

        void IPooledComponent.Release()
        {
            Release();
        }
    }
}
