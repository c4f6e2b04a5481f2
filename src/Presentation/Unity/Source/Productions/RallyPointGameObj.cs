/*
 * Pool-aware MonoBehaviour for a rally point marker. OnInstantiated records the source pool and
 * builds visuals with no attributes. Each OnSpawned marks the instance spawned and rebuilds
 * visuals only when the spawn data is a rally point creation command. It then hides the GameObject
 * and schedules ShowVisuals for 0.1 seconds later. OnDespawned only clears the spawned flag.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Extensions;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed partial class RallyPointGameObj : MonoBehaviour, IPoolAwareScript
    {
        private PrefabPoolBase mSpawnedFrom;
        private bool mIsSpawned;

        public bool IsSpawned
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mIsSpawned;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mIsSpawned = value;
            }
        }

        PrefabPoolBase Carbon.Core.Unity.IPoolAwareScript.SpawnedFromPool
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mSpawnedFrom;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Unity.IPoolAwareScript.OnInstantiated(PrefabPoolBase fromPool)
        {
            mSpawnedFrom = fromPool;

            InitializeVisuals(attributes: null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Unity.IPoolAwareScript.OnSpawned(object data)
        {
            IsSpawned = true;

            // Any other spawn data leaves the visuals from the previous initialization in place.
            if (data is ProductionAgentCreateRallyPointPresCommand rallyPointData)
            {
                InitializeVisuals(rallyPointData.Attributes);
            }

            // Stays hidden until the delayed ShowVisuals call.
            gameObject.SetActive(false);

            this.Invoke(ShowVisuals, 0.1f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Unity.IPoolAwareScript.OnDespawned(object data)
        {
            IsSpawned = false;
        }
    }
}
