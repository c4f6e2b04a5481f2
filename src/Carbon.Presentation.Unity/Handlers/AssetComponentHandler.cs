/*
 * Tracks, for each spawned GameObject of a streamable asset, pooled instance data for every
 * component attribute of type TComponentAttribute that the asset's descriptor provides.
 * OnInstanceSpawned reserves a wrapper and maps it by GameObject. It then reserves one instance
 * data object per attribute, sets its attribute and root transform, stores it on the wrapper and
 * passes it to the subclass's InitializeInstanceData. OnInstanceDespawned finds the wrapper and
 * goes through RemoveGameObject, which drops the map entry and releases the wrapper. Resetting the
 * wrapper releases its instance data. ISetUp calls are forwarded to overridable hooks.
 */
using System;
using System.Collections.Generic;

using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public abstract class AssetComponentHandler<TComponentAttribute, TComponentInstanceData> :
        AssetComponentHandler<TComponentAttribute>,
        ISetUp
        where TComponentAttribute: AssetComponentAttribute
        where TComponentInstanceData : AssetComponentHandler<TComponentAttribute, TComponentInstanceData>.AssetComponentInstanceData<TComponentInstanceData>, new()
    {
        /// <summary>
        /// One entry per live spawned GameObject, keyed by the GameObject itself.
        /// </summary>
        protected readonly Dictionary<GameObject, GameObjectWrapper> mGameObjectDataMap =
            new Dictionary<GameObject, GameObjectWrapper>();

        protected AssetComponentHandler()
        {
        }

        void ISetUp.SetUp()
        {
            OnSetUp();
        }

        void ISetUp.TearDown()
        {
            OnTearDown();
        }

        public override void OnInstanceSpawned(StreamableAssetDescriptor assetDescriptor, GameObject gameObject)
        {
            var wrapper = GameObjectWrapper.Reserve(gameObject);
            // Dictionary.Add throws if the GameObject is already mapped, so an object must be
            // despawned before it is spawned again.
            mGameObjectDataMap.Add(gameObject, wrapper);
            // When the descriptor yields no attributes, an empty array is used. The wrapper is
            // still registered, just with no instance data.
            foreach (var attribute in TryGetComponents(assetDescriptor, out var componentAttributes) ? componentAttributes : Array.Empty<TComponentAttribute>())
            {
                var component = PooledAssetData<TComponentInstanceData>.Reserve();
                component.Attribute = attribute;

                component.Transform = gameObject.transform;
                wrapper.AddComponentInstanceData(component);
                // Runs after the data is attached to the wrapper, so it already has its attribute
                // and transform when the subclass sees it.
                InitializeInstanceData(component, gameObject, attribute);
            }
        }

        /// <summary>
        /// GameObjects never passed to OnInstanceSpawned are ignored.
        /// </summary>
        public sealed override void OnInstanceDespawned(GameObject gameObject)
        {
            if (!mGameObjectDataMap.TryGetValue(gameObject, out var gameObjectWrapper))
            {
                return;
            }

            RemoveGameObject(gameObjectWrapper);
        }

        protected abstract void InitializeInstanceData(
            TComponentInstanceData componentInstanceData
            , GameObject rootGameObject
            , TComponentAttribute componentAttribute);

        protected virtual void OnSetUp()
        {
        }

        protected virtual void OnTearDown()
        {
        }

        /// <summary>
        /// Overrides should call this base version. It is the step that unmaps the object and
        /// returns the wrapper and its instance data to their pools.
        /// </summary>
        protected virtual void RemoveGameObject(GameObjectWrapper gameObjectWrapper)
        {
            mGameObjectDataMap.Remove(gameObjectWrapper.GameObject);
            GameObjectWrapper.Release(gameObjectWrapper);
        }

        public abstract class AssetComponentInstanceData<TBase> : PooledAssetData<TBase>
            where TBase : PooledAssetData<TBase>, new()
        {
            public TComponentAttribute Attribute;
            public Transform Transform;

            /// <summary>
            /// Clears both fields so pooled data keeps no reference to a despawned object.
            /// </summary>
            protected override void Reset()
            {
                Attribute = null;
                Transform = null;
            }
        }


        protected sealed class GameObjectWrapper : PooledAssetData<GameObjectWrapper>
        {
            private readonly Collection<TComponentInstanceData> mComponentInstanceData =
                new Collection<TComponentInstanceData>();

            private GameObject mGameObject;
            public GameObject GameObject => mGameObject;

            /// <summary>
            /// Hides the base parameterless Reserve, so callers use the overload that sets the
            /// wrapped GameObject.
            /// </summary>
            [Obsolete("You must use the parameterized overload.")]
            public new static GameObjectWrapper Reserve()
            {
                return PooledAssetData<GameObjectWrapper>.Reserve();
            }

            public static GameObjectWrapper Reserve(GameObject gameObject)
            {
                var data = PooledAssetData<GameObjectWrapper>.Reserve();
                data.mGameObject = gameObject;
                return data;
            }

            public void AddComponentInstanceData(TComponentInstanceData instanceData)
            {
                mComponentInstanceData.Add(instanceData);
            }

            public Collection<TComponentInstanceData>.Enumerator GetComponentInstanceDataEnumerator()
            {
                return mComponentInstanceData.GetEnumerator();
            }

            /// <summary>
            /// Releases each owned instance data object before clearing the list. The wrapper owns
            /// its instance data, which goes back to the pool with it.
            /// </summary>
            protected override void Reset()
            {
                mGameObject = null;
                foreach (var instance in mComponentInstanceData)    
                {
                    PooledAssetData<TComponentInstanceData>.Release(instance);
                }
                mComponentInstanceData.Clear();
            }
        }
    }
}
