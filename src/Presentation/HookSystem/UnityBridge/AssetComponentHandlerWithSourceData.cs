/*
 * Extends asset component handling with source data: pooled records keyed by an identifier, each
 * linked to the game objects that show it. A subclass attaches game objects to an identifier with
 * OnIdentifierAttached, which creates the record on first use. It updates per-object instance data
 * through ProcessInstanceData, which reports back together with the linked source data. Two maps
 * are kept in step, identifier to SourceDataWrapper and game object wrapper to SourceDataWrapper,
 * and each wrapper also lists its own game objects. Source data is removed at once with
 * RemoveSourceData, or queued with RequestRemoveSourceData and removed on the next Process call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

using Carbon.Core;

using Carbon.Presentation;
using Carbon.Presentation.Unity.Data;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Unity
{
    public abstract class AssetComponentHandler<TComponentAttribute, TInstanceData, TDataIdentifier, TSourceData> : AssetComponentHandler<TComponentAttribute, TInstanceData>,
        IUse<PoolManager>
        where TComponentAttribute : AssetComponentAttribute
        where TInstanceData : AssetComponentHandler<TComponentAttribute, TInstanceData>.AssetComponentInstanceData<TInstanceData>, new()
        where TSourceData : AssetComponentHandler<TComponentAttribute, TInstanceData, TDataIdentifier, TSourceData>.AssetSourceData<TSourceData>, new()
    {
        /// <summary>
        /// mSourceDataContainerMap owns each SourceDataWrapper until it is released to the pool.
        /// mGameObjectSourceDataLink is the reverse lookup from a linked game object to its
        /// wrapper.
        /// </summary>
        private readonly Dictionary<TDataIdentifier, SourceDataWrapper> mSourceDataContainerMap = new Dictionary<TDataIdentifier, SourceDataWrapper>();
        private readonly Dictionary<GameObjectWrapper, SourceDataWrapper> mGameObjectSourceDataLink = new Dictionary<GameObjectWrapper, SourceDataWrapper>();
        /// <summary>
        /// Identifiers queued for removal, each held at most once, until Process drains them.
        /// </summary>
        private readonly Collection<TDataIdentifier> mDeferedSourceDataRemoveBuffer = new Collection<TDataIdentifier>();

        private PoolManager mPoolManager;

        /// <summary>
        /// Pooled holder that pairs one pooled TSourceData with the game objects currently linked
        /// to it.
        /// </summary>
        private class SourceDataWrapper : PooledAssetData<SourceDataWrapper>
        {
            private readonly Collection<GameObjectWrapper> mGameObjectWrappers = new Collection<GameObjectWrapper>();
            
            public TSourceData SourceData
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            [Obsolete("Use the parameterized Reserve overload instead.")]
            public static SourceDataWrapper Reserve()
            {
                var result = TLSPool.Reserve<SourceDataWrapper>();
                result.SourceData = TLSPool.Reserve<TSourceData>();

                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static SourceDataWrapper Reserve(TDataIdentifier identifier)
            {
                // Both the wrapper and its source data come from the thread-local pool. Reset
                // returns the source data, and the owning handler returns the wrapper through
                // TLSPool.Release.
                var result = TLSPool.Reserve<SourceDataWrapper>();
                result.SourceData = TLSPool.Reserve<TSourceData>();

                result.SourceData.Identifier = identifier;

                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(GameObjectWrapper gameObjectWrapper)
            {
                mGameObjectWrappers.Add(gameObjectWrapper);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Remove(GameObjectWrapper gameObjectWrapper)
            {
                mGameObjectWrappers.Remove(gameObjectWrapper);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TryGetFirstGameObjectWrapper(out GameObjectWrapper gameObjectWrapper)
            {
                return mGameObjectWrappers.TryGetFirst(out gameObjectWrapper);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Collection<GameObjectWrapper>.Enumerator GetGameObjectWrapperEnumerator()
            {
                return mGameObjectWrappers.GetEnumerator();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void Reset()
            {
                base.Reset();

                // Reaching this point with linked game objects means they were not unlinked first;
                // RemoveSourceData and OnTearDown clear them before they release the wrapper.
                if(mGameObjectWrappers.Count > 0)
                {
                    Debug.LogError("Game object wrappers inside SourceDataWrapper are not empty on reset.");
                }

                // After Reset the wrapper has no SourceData, so it must not be read again until it
                // is reserved anew.
                TLSPool.Release(SourceData);
                SourceData = null;
            }
        }

        protected abstract void OnGameObjectRemoved(GameObjectWrapper gameObjectWrapper);
        protected abstract void OnSourceRemoved(TDataIdentifier identifier, GameObjectWrapper gameObjectWrapper);
        protected abstract void OnInstanceDataProcessed(TSourceData sourceData, TInstanceData instanceData);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected AssetComponentHandler() : base()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasIdentifier(TDataIdentifier identifier)
        {
            return mSourceDataContainerMap.ContainsKey(identifier);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetSourceData(TDataIdentifier identifier, out TSourceData sourceData)
        {
            if(mSourceDataContainerMap.TryGetValue(identifier, out var container))
            {
                sourceData = container.SourceData;
                return true;
            }

            sourceData = null;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveSourceData(TDataIdentifier identifier)
        {
            // Unknown identifiers are ignored, so a second removal of the same identifier does
            // nothing.
            if (!mSourceDataContainerMap.TryGetValue(identifier, out var sourceDataWrapper)) return;

            // Each game object is unlinked, and gets its OnSourceRemoved call, before the wrapper
            // is released, because Reset expects an empty list. The game objects themselves stay
            // with the handler.
            ClearSourceDataWrapperGameObjects(identifier, sourceDataWrapper);

            mSourceDataContainerMap.Remove(identifier);
            TLSPool.Release(sourceDataWrapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestRemoveSourceData(TDataIdentifier identifier)
        {
            // Contains scans the buffer, so duplicates are dropped at the cost of a linear search.
            if(mDeferedSourceDataRemoveBuffer.Contains(identifier))
            {
                return;
            }

            mDeferedSourceDataRemoveBuffer.Add(identifier);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnSetUp()
        {
            base.OnSetUp();

            // mPoolManager must already be set through IUse<PoolManager>.Bind at this point, since
            // this call dereferences it.
            mPoolManager.Bind(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnTearDown()
        {
            // Enumerating the values while unlinking works, because unlinking changes
            // mGameObjectSourceDataLink and not the dictionary being enumerated.
            foreach(var container in mSourceDataContainerMap.Values)
            {
                ClearSourceDataWrapperGameObjects(container.SourceData.Identifier, container);
                TLSPool.Release(container);
            }

            mSourceDataContainerMap.Clear();
            mGameObjectSourceDataLink.Clear();

            // Pool unbinding and base teardown come only after every wrapper has been released to
            // the pool.
            mPoolManager.UnBind(this);

            base.OnTearDown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnIdentifierAttached(TDataIdentifier dataIdentifier, GameObject gameObject)
        {
            // Attaching a second game object to the same identifier reuses the existing record, so
            // one source data can back several game objects.
            var wrapper = GetOrCreateSourceDataContainer(dataIdentifier);
            // A new GameObjectWrapper is reserved on each call. LinkGameObjectToSourceData uses
            // Dictionary.Add, so a wrapper equal to one already linked throws ArgumentException.
            LinkGameObjectToSourceData(GameObjectWrapper.Reserve(gameObject), wrapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override void RemoveGameObject(GameObjectWrapper gameObjectWrapper)
        {
            // The subclass hook runs while the wrapper is still linked. The link is then removed
            // before the base class handles the rest.
            OnGameObjectRemoved(gameObjectWrapper);
            
            UnlinkGameObjectFromSourceData(gameObjectWrapper);
            base.RemoveGameObject(gameObjectWrapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ProcessInstanceData(GameObjectWrapper gameObjectWrapper, InstanceDataHandler instanceDataHandler)
        {
            // For a linked object, SetInstanceData runs the caller's handler, and then
            // OnInstanceDataProcessed receives the source data together with the instance data.
            if (mGameObjectSourceDataLink.TryGetValue(gameObjectWrapper, out var sourceDataWrapper))
            {
                SetInstanceData(gameObjectWrapper, instanceData =>
                {
                    instanceDataHandler(instanceData);
                    OnInstanceDataProcessed(sourceDataWrapper.SourceData, instanceData);
                });
            }
            else
            {
                // An unlinked object gets fresh instance data only if its asset has components of
                // TComponentAttribute; this path does not call OnInstanceDataProcessed.
                if (TryGetComponents(gameObjectWrapper.ComponentData.AssetDescriptor, out TComponentAttribute[] attributes))
                {
                    var instanceData = Reserve();

                    instanceDataHandler(instanceData);

                    mGameObjectWrappers[gameObjectWrapper] = instanceData;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Process()
        {
            foreach(var identifier in mDeferedSourceDataRemoveBuffer)
            {
                // RemoveSourceData skips any queued identifier that has already been removed or
                // was never known.
                RemoveSourceData(identifier);
            }

            mDeferedSourceDataRemoveBuffer.Clear();

            ReleaseObsoleteComponents();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LinkGameObjectToSourceData(GameObjectWrapper gameObjectWrapper, SourceDataWrapper sourceDataWrapper)
        {
            // Both sides are written together, so every wrapper in a source's list is also a key
            // in mGameObjectSourceDataLink that points back to that source. That is what lets
            // ClearSourceDataWrapperGameObjects empty the list.
            sourceDataWrapper.Add(gameObjectWrapper);
            mGameObjectSourceDataLink.Add(gameObjectWrapper, sourceDataWrapper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnlinkGameObjectFromSourceData(GameObjectWrapper gameObjectWrapper)
        {
            // Game objects that were never linked are ignored.
            if (mGameObjectSourceDataLink.TryGetValue(gameObjectWrapper, out var sourceDataWrapper))
            {
                sourceDataWrapper.Remove(gameObjectWrapper);
                mGameObjectSourceDataLink.Remove(gameObjectWrapper);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearSourceDataWrapperGameObjects(TDataIdentifier identifier, SourceDataWrapper sourceDataWrapper)
        {
            // Unlinking takes each one out of the source data's game objects.
            while(sourceDataWrapper.TryGetFirstGameObjectWrapper(out var gameObjectWrapper))
            {
                // OnSourceRemoved sees each game object before its link is dropped.
                OnSourceRemoved(identifier, gameObjectWrapper);
                UnlinkGameObjectFromSourceData(gameObjectWrapper);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SourceDataWrapper GetOrCreateSourceDataContainer(TDataIdentifier identifier)
        {
            if(!mSourceDataContainerMap.TryGetValue(identifier, out var sourceDataWrapper))
            {
                sourceDataWrapper = SourceDataWrapper.Reserve(identifier);
                mSourceDataContainerMap.Add(identifier, sourceDataWrapper);
            }

            return sourceDataWrapper;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<PoolManager>.Bind(PoolManager service)
        {
            mPoolManager = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<PoolManager>.Unbind(PoolManager service)
        {
            mPoolManager = null;
        }

        /// <summary>
        /// Base for source data types. Identifier is set by SourceDataWrapper.Reserve when the
        /// record is created.
        /// </summary>
        public abstract class AssetSourceData<TDerived> : PooledAssetData<TDerived> 
            where TDerived : PooledAssetData<TDerived>, new()
        {
            public TDataIdentifier Identifier
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal set;
            }
        }

        /// <summary>
        /// Callback that a subclass passes to ProcessInstanceData to fill in or change one object's
        /// instance data.
        /// </summary>
        protected delegate void InstanceDataHandler(TInstanceData instanceData);
    }
}
