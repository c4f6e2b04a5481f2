// Stand-in for UnityEngine.GameObject: a named object in the scene holding a Transform and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        private readonly Transform mTransform;
        private bool mActiveSelf = true;


        // A UI object names RectTransform among its components, which then stands as its transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var isRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            mTransform = isRect ? AddComponent<RectTransform>() : AddComponent<Transform>();
            PlayerLoop.Register(this);
            foreach (var component in components)
            {
                if (component != typeof(RectTransform))
                    AddComponent(component);
            }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here. Unity only allows layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            mActiveSelf = value;
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>(true))
                behaviour.OnActiveChanged();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not enforced. Unity adds the required
        /// components first and refuses a second component of a disallowed type.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.mGameObject = this;
            component.name = name;
            mComponents.Add(component);
            if (component is Collider collider)
                Physics.Register(collider);
            (component as MonoBehaviour)?.OnAdded();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in mComponents)
            {
                if (component is T found)
                    return found;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            return mComponents.Find(type.IsInstanceOfType);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var component in mComponents)
            {
                if (component is T item)
                    found.Add(item);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(results, includeInactive);
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !mActiveSelf)
                return;
            found.AddRange(GetComponents<T>());
            foreach (var child in transform.mChildren)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var found = current.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        internal void RemoveComponent(Component component)
        {
            mComponents.Remove(component);
        }

        internal override void OnDestroyObject()
        {
            foreach (var child in transform.mChildren.ToArray())
                child.gameObject.OnDestroyObject();
            transform.SetParent(null);
            foreach (var component in mComponents.ToArray())
                component.OnDestroyObject();
            PlayerLoop.Unregister(this);
            base.OnDestroyObject();
        }
    }
}
