// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject; the player loop
// calls a MonoBehaviour's Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable and OnDestroy as Unity does.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return mGameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return mGameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return mGameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return mGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, System.Collections.Generic.List<T> results)
        {
            mGameObject.GetComponentsInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return mGameObject.GetComponentInParent<T>();
        }

        internal override void OnDestroyObject()
        {
            if (mDestroyed)
                return;
            mGameObject.RemoveComponent(this);
            if (this is Collider collider)
                Physics.Unregister(collider);
            base.OnDestroyObject();
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                (this as MonoBehaviour)?.OnActiveChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private const BindingFlags kMessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private bool mAwoken;
        private bool mStarted;
        private bool mEnabledCalled;

        internal void OnAdded()
        {
            OnActiveChanged();
        }

        private void Wake()
        {
            if (!mAwoken)
            {
                mAwoken = true;
                SendMessage("Awake");
            }
        }

        /// <summary>
        /// Awake runs here only once the component is also enabled. Unity calls Awake when the
        /// GameObject becomes active, even on a disabled component.
        /// </summary>
        internal void OnActiveChanged()
        {
            if (mDestroyed)
                return;
            if (isActiveAndEnabled)
            {
                Wake();
                if (!mEnabledCalled)
                {
                    mEnabledCalled = true;
                    SendMessage("OnEnable");
                }
            }
            else if (mEnabledCalled)
            {
                mEnabledCalled = false;
                SendMessage("OnDisable");
            }
        }

        internal void RunFrame()
        {
            if (mDestroyed || !isActiveAndEnabled)
                return;
            Wake();
            if (!mEnabledCalled)
            {
                mEnabledCalled = true;
                SendMessage("OnEnable");
            }
            if (!mStarted)
            {
                mStarted = true;
                SendMessage("Start");
            }
            SendMessage("Update");
        }

        internal void RunLateUpdate()
        {
            if (mStarted && !mDestroyed && isActiveAndEnabled)
                SendMessage("LateUpdate");
        }

        internal void RunOnGUI()
        {
            if (mStarted && !mDestroyed && isActiveAndEnabled)
                SendMessage("OnGUI");
        }

        internal override void OnDestroyObject()
        {
            if (mDestroyed)
                return;
            if (mEnabledCalled)
            {
                mEnabledCalled = false;
                SendMessage("OnDisable");
            }
            if (mAwoken)
                SendMessage("OnDestroy");
            base.OnDestroyObject();
        }

        /// <summary>
        /// Only this component's own method is invoked, unlike Unity's public SendMessage, which
        /// reaches every component on the GameObject. An exception from the method is rethrown
        /// unwrapped to the caller, whereas Unity logs it and goes on with the frame.
        /// </summary>
        private void SendMessage(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, kMessageFlags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }
}
