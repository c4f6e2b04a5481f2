/*
 * Tracks pointer state for gameplay each frame: whether the keyboard and mouse cursor is over UI,
 * the world point under it, and the world-view proxy it hovers. Tick reads the event system's
 * pointer data for that cursor and casts into the world with a layer mask chosen by the targeting
 * state. That cast also updates CurrentViewProxy, which DetermineHoveredEntity reads later.
 * Binding the event system subscribes to ability-targeting enter and exit events, which switch
 * targeting mode, set the cursor and turn global visibility on through the sim controller. Menus
 * register as blocking objects, and InMenu is true while any are registered.
 */
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Simulation;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Carbon.Presentation.Unity
{
    public class GameplayInputService :
        IUse<InputService>,
        IUse<IEventSystem>,
        IUse<CameraService>,
        IUse<ICarbonRaycaster>,
        IUse<ISimController>
    {
        InputService  mInputService;
        IEventSystem  mEventSystem;
        CameraService mCameraService;

        ICarbonRaycaster mTerrainRaycaster;

        ISimController mSimController;

        bool mAbilityTargetingActive;
        /// <summary>
        /// When true, GetWorldRaycastHitForCurrentState uses Layers.PositionOnlyTargetingRaycast
        /// instead of the camera collision mask.
        /// </summary>
        bool mAbilityTargetingPositionOnly;
        bool mTacticalMapOpen;

        /// <summary>
        /// Holds the point found by the last Tick; GetCurrentWorldPosition returns it without
        /// casting again.
        /// </summary>
        Vector3 mCurrentWorldPosition;

        bool                       mIsOverUI;
        /// <summary>
        /// Menus are tracked by reference. InMenu is true while at least one menu is registered.
        /// </summary>
        Collection<object>         mBlockingMenuObjects = new Collection<object>();
        IWorldViewProxyComponent   mCurrentViewProxy;

        public bool IsOverUI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mIsOverUI;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mIsOverUI = value;
        }

        public IWorldViewProxyComponent CurrentViewProxy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mCurrentViewProxy;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mCurrentViewProxy = value;
        }

        public bool InAbilityTargetingMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAbilityTargetingActive;
        }

        public bool InMenu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mBlockingMenuObjects.Count > 0;
        }

        /// <summary>
        /// Performs the necessary raycasting operations after all input and UI have been updated that frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Tick()
        {
            var pointerEventData = mEventSystem.GetPointerEventDataForId(InputService.Singleton.KeyboardMouseCursorID);

            if (mEventSystem.eventSystem.IsPointerOverGameObject(InputService.Singleton.KeyboardMouseCursorID))
            {
                // A UnityEngine.Object converts to bool as a check that it still exists, so
                // IsOverUI is true only if the current pointer raycast hit a live GameObject. Even
                // over UI, the world cast below still runs and updates CurrentViewProxy.
                IsOverUI                 = pointerEventData.pointerCurrentRaycast.gameObject;
                var worldRaycastHit = GetWorldRaycastHitForCurrentState(pointerEventData.pointerCurrentRaycast.worldPosition);
                mCurrentWorldPosition          = worldRaycastHit.point;
            }
            else
            {
                // Off UI, the world position and proxy are updated the same way, but IsOverUI is
                // forced to false.
                IsOverUI                 = false;
                mCurrentWorldPosition          = GetWorldRaycastHitForCurrentState(pointerEventData.pointerCurrentRaycast.worldPosition).point;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 GetCurrentWorldPosition()
        {
            return mCurrentWorldPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Entity<Pres> DetermineHoveredEntity(Entity<Pres> localCommander)
        {
            // Returns the entity of the proxy found by the most recent world cast, or null if that
            // cast found no proxy.
            if (!CurrentViewProxy.IsNull())
            {
                return CurrentViewProxy.Entity;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RaycastHit GetWorldRaycastHitForCurrentState(Vector3 worldPosition)
        {
            // Targeting mode chooses the layers; otherwise the camera raycast collision mask is
            // used.
            var layerMask = Layers.CameraRaycastCollisionMask;
            if (mAbilityTargetingPositionOnly)
            {
                layerMask = Layers.PositionOnlyTargetingRaycast;
            }

            return GetWorldRaycastHit(worldPosition, layerMask);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        RaycastHit GetWorldRaycastHit(Vector3 worldPosition, int layerMask)
        {
            RaycastHit worldRaycastHit;

            var eventData = mEventSystem.GetPointerEventDataForId(InputService.Singleton.KeyboardMouseCursorID);

            // The terrain raycaster is queried only when the pointer raycast hit no GameObject.
            // Otherwise the hit comes from NullRaycastHit().
            if (eventData.pointerCurrentRaycast.gameObject == null)
            {
                mTerrainRaycaster.GetCurrentRaycastHit(out worldRaycastHit, layerMask);
            }
            else
            {
                worldRaycastHit = eventData.pointerCurrentRaycast.NullRaycastHit();
            }

            // The proxy is searched for on the hit object and its parents. It is cleared when the
            // hit has no transform, so a proxy from an earlier frame is not kept.
            if (!worldRaycastHit.transform.IsNull())
            {
                CurrentViewProxy
                    = worldRaycastHit.transform.gameObject.GetMonoBehaviourInParentOrNull<IWorldViewProxyComponent>();
            }
            else
            {
                CurrentViewProxy = null;
            }

            return worldRaycastHit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetUIDeselectEntityState(out bool subtractive, out bool typed)
        {
            // Both outputs are always false.
            subtractive = false;
            typed       = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetInputRaycastHit(out RaycastHit hit, int layerMask)
        {
            // Goes straight to the terrain raycaster, so unlike GetWorldRaycastHit it leaves
            // CurrentViewProxy unchanged.
            mTerrainRaycaster.GetCurrentRaycastHit(out hit, layerMask);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMenuBlockingObject(object menu, bool isBlocking)
        {
            if (isBlocking)
            {
                // EnsureContains means registering the same menu twice still leaves one entry, so
                // a single unblock call clears it.
                mBlockingMenuObjects.EnsureContains(menu);
            }
            else
            {
                // Unblocking a menu that was never registered fails this argument assertion.
                DebugAssert.Argument(mBlockingMenuObjects.Contains(menu));
                mBlockingMenuObjects.RemoveByReference(menu);
            }
        }

        //------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AbilityTargetingExitEventHandler(AbilityTargetingExitedEvent ev)
        {
            mAbilityTargetingActive = false;

            // reapply pointer override in case a packet made an explicit override earlier in the exit phase
            mEventSystem.SetPointerCursor(InputService.Singleton.KeyboardMouseCursorID, eMouseCursor.Default);

            // Global visibility is turned on both when entering and when leaving targeting.
            mSimController.Visibility.ToggleGlobalVisibility(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AbilityTargetingEnteredEventHandler(AbilityTargetingEnteredEvent ev)
        {
            mAbilityTargetingActive = true;

            // set the cursor to the entering command's specified mouse cursor:
            mEventSystem.SetPointerCursor(InputService.Singleton.KeyboardMouseCursorID,
                mEventSystem
                    .EventData(InputService.Singleton.KeyboardMouseCursorID)
                    .mAbilityTargetingClientData.CursorType);

            // Entering targeting resets position-only mode, so the camera collision mask is used
            // until the flag is set again.
            mAbilityTargetingPositionOnly = false;

            mSimController.Visibility.ToggleGlobalVisibility(true);
        }

        //------------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<InputService>.Bind(InputService service) => mInputService  = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<InputService>.Unbind(InputService service) => mInputService = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CameraService>.Bind(CameraService service) => mCameraService  = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CameraService>.Unbind(CameraService service) => mCameraService = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Bind(IEventSystem presEventSystem)
        {
            mEventSystem = presEventSystem;
            // The handlers are added here and removed in Unbind, so they receive events only while
            // the event system is bound.
            mEventSystem.AddHandler<AbilityTargetingEnteredEvent>(AbilityTargetingEnteredEventHandler);
            mEventSystem.AddHandler<AbilityTargetingExitedEvent>(AbilityTargetingExitEventHandler);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Unbind(IEventSystem presEventSystem)
        {
            // Removal goes through the stored mEventSystem, not the argument, so the handlers come
            // off the system they were added to.
            mEventSystem.RemoveHandler<AbilityTargetingEnteredEvent>(AbilityTargetingEnteredEventHandler);
            mEventSystem.RemoveHandler<AbilityTargetingExitedEvent>(AbilityTargetingExitEventHandler);
            mEventSystem = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICarbonRaycaster>.Bind(ICarbonRaycaster service) => mTerrainRaycaster = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICarbonRaycaster>.Unbind(ICarbonRaycaster service) => mTerrainRaycaster = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ISimController>.Bind(ISimController service) => mSimController = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ISimController>.Unbind(ISimController service) => mSimController = null;
    }
}
