/*
 * Keeps each presentation entity's visual effects in step with its state every frame. Process runs
 * three per-entity passes in a fixed order. The first reconciles passive FX with the entity's
 * requirement status, keeping FX that are still wanted, despawning the rest and spawning the
 * missing ones as new FX entities. The second places each FX entity's game object in the world and
 * sets its height from a downward raycast. The third lets FX hosts destroy the FX entities queued
 * as despawned. One scratch set is shared by every passive reconciliation. The spawner, raycaster
 * and requirement validator arrive only through the IUse Bind calls.
 */
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Carbon.Simulation;
using UnityEngine;
using ManagerOutOfBoundsException = Carbon.Core.Entities.ManagerOutOfBoundsException;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// This processor handles the presentation of FX.
    /// </summary>
    public sealed class FXProcessor : PresentationProcessor,
                                      IUse<ICarbonRaycaster>,
                                      IUse<IFXSpawnerService>,
                                      IUse<RequirementValidator<Pres>>
    {
        private EntityMap<Sim, Pres> mEntityMapper;
        private IFXSpawnerService mFXSpawnerService;
        private ICommandScheduler mCommandScheduler;
        private ICarbonRaycaster mRaycaster;
        private RequirementValidator<Pres> mRequirementValidator;
        /// <summary>
        /// Holds the bindings wanted for the attribute set being resolved. DespawnOldPassiveFX
        /// takes out each binding that already has a live FX, so only bindings still needing an FX
        /// are left for SpawnNewPassiveFX. It is reused for every attribute set on every entity.
        /// </summary>
        private readonly BBIHashSet<BoundFXAttribute> mBoundFXScratchpad;

        /// <summary>
        /// The three delegates are created once here. Process hands the same instances to
        /// DispatchProcess each frame instead of converting a method group, which would allocate a
        /// new delegate on every call.
        /// </summary>
        private readonly Action<Entity<Pres>> mUpdatePassiveFXDelegate;
        private readonly Action<Entity<Pres>> mUpdateFXPositionDelegate;
        private readonly Action<Entity<Pres>> mCleanupDespawnedEntitiesDelegate;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXProcessor(EntityMap<Sim, Pres> entityMapper)
        {
            mEntityMapper = entityMapper;
            mBoundFXScratchpad = new BBIHashSet<BoundFXAttribute>();
            mUpdatePassiveFXDelegate = UpdatePassiveFX;
            mUpdateFXPositionDelegate = UpdateFXPosition;
            mCleanupDespawnedEntitiesDelegate = CleanupDespawnedEntities;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            // Passive FX are reconciled first, FX game objects are positioned next, and host
            // cleanup runs last in each Process call.
            EntitySystem.DispatchProcess(mUpdatePassiveFXDelegate);

            EntitySystem.DispatchProcess(mUpdateFXPositionDelegate);

            EntitySystem.DispatchProcess(mCleanupDespawnedEntitiesDelegate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePassiveFX(Entity<Pres> entity)
        {
            // Only entities with a live PassiveFXComponent take part, and each of its attribute
            // sets is resolved on its own.
            if(EntitySystem.GetComponentContainsLive<PassiveFXComponent>(entity))
            {
                PassiveFXComponent passiveFXComponent = EntitySystem.GetComponent<PassiveFXComponent>(entity);
                FXViewAttributes[] allAttributes = passiveFXComponent.AllAttributes;
                for(int attributesIdx = 0; attributesIdx < allAttributes.Length; ++attributesIdx)
                {
                    FXViewAttributes attributes = allAttributes[attributesIdx];
                    ResolvePassiveFX(entity, passiveFXComponent, attributes);
                }
            }
        }

        /// <summary>
        /// With no requirements or with success, FX whose binding is still wanted are kept, the
        /// others are despawned and missing ones are spawned. On failure every passive FX of the
        /// set is despawned. Any other status changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResolvePassiveFX(Entity<Pres> entity, PassiveFXComponent passiveFXComponent, FXViewAttributes attributes)
        {
            // The scratch set is shared, so it is emptied first. Otherwise bindings left from the
            // previous attribute set or entity would be spawned here.
            mBoundFXScratchpad.Clear();
            // A null ValidationRequirements is replaced with an empty array, so the validator is
            // never handed null.
            RequirementValidator<Pres>.Status validationStatus = mRequirementValidator.GetRequirementStatus(entity, attributes.ValidationRequirements ?? Array.Empty<Carbon.Attributes.Reference<RequirementBase>>());
            switch(validationStatus.Success)
            {
                case RequirementValidator<Pres>.Status.Result.NoRequirementsToValidate:
                    {
                        BBIHashSet<BoundFXAttribute> scratchpad = default;
                        // If the attribute set has no binding index, scratchpad stays null.
                        // DespawnOldPassiveFX then removes every live FX of the set and
                        // SpawnNewPassiveFX does nothing.
                        if(passiveFXComponent.BindingIndices.TryGetValue(attributes, out int idx))
                        {
                            scratchpad = mBoundFXScratchpad;
                            FillPassiveFXScratchpad(attributes, idx, scratchpad);
                        }

                        DespawnOldPassiveFX(entity, passiveFXComponent, attributes, scratchpad);
                        SpawnNewPassiveFX(entity, passiveFXComponent, scratchpad);
                        break;
                    }
                case RequirementValidator<Pres>.Status.Result.Success:
                    {
                        // Player can perform action.
                        BBIHashSet<BoundFXAttribute> scratchpad = default;
                        if(passiveFXComponent.BindingIndices.TryGetValue(attributes, out int idx))
                        {
                            scratchpad = mBoundFXScratchpad;
                            FillPassiveFXScratchpad(attributes, idx, scratchpad);
                        }

                        DespawnOldPassiveFX(entity, passiveFXComponent, attributes, scratchpad);
                        SpawnNewPassiveFX(entity, passiveFXComponent, scratchpad);
                        break;
                    }
                // Passing null as the wanted set makes DespawnOldPassiveFX despawn every element
                // of this attribute set.
                case RequirementValidator<Pres>.Status.Result.Failure:
                    {
                        // Requirements no longer met: the passive FX stop.
                        DespawnOldPassiveFX(entity, passiveFXComponent, attributes, null);
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds each binding of the attribute set whose BoneIndex equals index. For example, with
        /// bindings on bones 0, 2 and 2 and index 2, the second and third bindings are added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillPassiveFXScratchpad(FXViewAttributes attributes, int index, BBIHashSet<BoundFXAttribute> fxToSpawnScratchpad)
        {
            int numFxToSpawn = attributes.FXBindings.Count;
            for(int fxIdx = 0; fxIdx < numFxToSpawn; ++fxIdx)
            {
                BoundFXAttribute fxToSpawn = attributes.FXBindings[fxIdx];
                if(fxToSpawn.BoneIndex == index)
                {
                    fxToSpawnScratchpad.Add(fxToSpawn);
                }
            }
        }

        /// <summary>
        /// Walks the elements from last to first, so RemoveAt never shifts an element that is still
        /// to be visited. For example, with three elements, removing index 2 and then index 1
        /// leaves index 0 where the loop expects it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DespawnOldPassiveFX(Entity<Pres> entity, PassiveFXComponent passiveFXComponent, FXViewAttributes attributes, BBIHashSet<BoundFXAttribute> fxToSpawnScratchpad)
        {
            Collection<PassiveFXElement> passiveFXElements = passiveFXComponent.GetPassiveFXElements(attributes);
            for (int fxIdx = passiveFXElements.Count - 1; fxIdx >= 0; --fxIdx)
            {
                PassiveFXElement passiveFXElement = passiveFXElements[fxIdx];

                FXComponent fxComponent = mEntityMapper.GetEntityComponent<FXComponent>(passiveFXElement.FXEntity);
                FXElement fxElement = mEntityMapper.GetEntityComponent<FXComponent>(passiveFXElement.FXEntity).Element;

                BoundFXAttribute itemFxAttributes = fxComponent.Binding;

                // A null set means nothing is wanted. If Remove returns false, the binding is no
                // longer wanted, so its FX is despawned. If Remove returns true, the FX is kept,
                // and its binding also leaves the set so it is not spawned a second time.
                if (fxToSpawnScratchpad == null || !fxToSpawnScratchpad.Remove(itemFxAttributes))
                {
                    mFXSpawnerService.DespawnFX(EntitySystem, fxElement);
                    passiveFXComponent.PassiveFXElements.RemoveAt(fxIdx);
                    continue;
                }

                // A kept FX that is not bone-relative is moved onto the entity's own transform. It
                // takes the entity's rotation as well only when RelativeOrientation is set.
                if (!itemFxAttributes.RelativeToBone)
                {
                    MoveElementRelativeToTransform(fxComponent, entity.CarbonTransform.UnityTransform, itemFxAttributes.RelativeOrientation, mRaycaster);
                }
            }
        }

        /// <summary>
        /// Spawns one FX per binding left in the scratch set. A null set spawns nothing. If the
        /// spawner returns null, nothing records the binding, so the next frame's reconciliation
        /// finds it wanted again and retries the spawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SpawnNewPassiveFX(Entity<Pres> entity, PassiveFXComponent passiveFXComponent, BBIHashSet<BoundFXAttribute> fxToSpawnScratchpad)
        {
            if (fxToSpawnScratchpad == null)
            {
                return;
            }

            using (fxToSpawnScratchpad.GetIterator(out var itr))
            {
                while (itr.HasCurrent)
                {
                    BoundFXAttribute itemFxAttributes = itr.Current;

                    FXElement fxElement = mFXSpawnerService.SpawnFX(itemFxAttributes.FxAssetKey);
                    if(fxElement != null)
                    {
                        // The stored binding is rebuilt from the asset key and offset, plus the
                        // bone index when the FX follows a bone. DespawnOldPassiveFX later matches
                        // this binding against the scratch set.
                        var binding = itemFxAttributes.RelativeToBone ?
                            BoundFXAttribute.ForBoneIndex(itemFxAttributes.FxAssetKey, itemFxAttributes.BoneIndex, itemFxAttributes.LocalPositionOffset) :
                            BoundFXAttribute.ForRootTransform(itemFxAttributes.FxAssetKey, itemFxAttributes.LocalPositionOffset);

                        // The pooled FXComponent goes onto a new FX entity. The pair is then
                        // recorded in PassiveFXElements, which is how later reconciliations find
                        // and despawn this FX.
                        var fxComponent = FXComponent.Reserve(fxElement, binding, itemFxAttributes.LocalPositionOffset, itemFxAttributes.LocalRotationOffset);
                        Entity<Pres> fxEntity = EntitySystem.CreateEntity(fxComponent);
                        passiveFXComponent.PassiveFXElements.Add(new PassiveFXElement(fxElement, fxEntity));
                    }

                    // The iterator always advances, so a failed spawn does not stop the loop.
                    itr.MoveNext();
                }
            }
        }

        /// <summary>
        /// Each FX entity's world pose is computed from its binding. The game object is then
        /// dropped onto whatever a downward ray from that pose hits. The object's x and z become
        /// those of the hit point and its y becomes heightOffset, the pose's height above the hit.
        /// For example, a pose at (4, 7, 9) that hits at (4, 2, 9) gives heightOffset 5 and a
        /// position of (4, 5, 9). In the bone case the host's FixedOffset.y is added to that y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateFXPosition(Entity<Pres> entity)
        {
            if(EntitySystem.GetComponentContainsLive<FXComponent>(entity))
            {
                FXComponent fxComponent = EntitySystem.GetComponent<FXComponent>(entity);
                BoundFXAttribute binding = fxComponent.Binding;
                if(binding.RelativeToBone)
                {
                    // Relative to bone.
                    var hostEntity = mEntityMapper.GetEntityFromID(binding.HostEntityID);
                    var hostTransform = EntitySystem.GetComponent<UnityTransformComponent<Pres>>(hostEntity);
                    // Composes the host bone's transform, including its Y-up rotation adjustment,
                    // with the FX entity's own transform and the local position and rotation
                    // offset. The result is one world transform.
                    var unityTransform = hostTransform.IndexToBoneWithYUpRotationAdjustment(binding.BoneIndex).Unity 
                                       * EntitySystem.GetComponent<UnityTransformComponent<Pres>>(entity).Unity
                                       * UnityTransform.TRS(fxComponent.LocalPositionOffset, fxComponent.LocalRotationOffset, Vector3.one);
                    
                    unityTransform.GetTranslation(out var worldPosition);
                    unityTransform.GetRotation(out var worldOrientation);

                    // The world rotation goes through the host's declarative orientation and back,
                    // and that result is the rotation applied to the game object below.
                    hostTransform.WorldOrientationToDeclarativeWorldOrientation(worldOrientation, out var declarativeOrientation);

                    // The ray has no length limit and is tested against the raycaster's
                    // CameraRaycastPlane.
                    if (mRaycaster.Raycast(worldPosition, Vector3.down, out var hitInfo, Mathf.Infinity, mRaycaster.CameraRaycastPlane))
                    {
                        var heightOffsetX = worldPosition.x - hitInfo.point.x;
                        var heightOffsetZ = worldPosition.z - hitInfo.point.z;
                        var heightOffset = worldPosition.y - hitInfo.point.y;

                        // Will always update height above terrain.
                        // Use a script to drive the FX up and down, if you don't
                        // want it following the terrain
                        fxComponent.Element.GameObject.transform.position =
                            hitInfo.point.x0z().Add(y: heightOffset + hostTransform.FixedOffset.y);
                    }
                    else
                    {
                        // With no hit, a bone-bound FX falls back to the host's declarative origin
                        // converted to world space, not to the computed bone pose.
                        fxComponent.Element.GameObject.transform.position = hostTransform.DeclarativeToWorldPosition(Vector3.zero);
                    }

                    fxComponent.Element.GameObject.transform.rotation = hostTransform.DeclarativeOrientationToWorldOrientation(declarativeOrientation);
                }
                else
                {
                    // Without a bone, the pose is the FX entity's transform followed by its local
                    // offset.
                    var transform = EntitySystem.GetComponent<UnityTransformComponent<Pres>>(entity).Unity * UnityTransform.TRS(fxComponent.LocalPositionOffset, fxComponent.LocalRotationOffset, Vector3.one);

                    transform.GetTranslation(out var position);
                    transform.GetRotation(out var rotation);
                    
                    if (mRaycaster.Raycast(position, Vector3.down, out var hitInfo, Mathf.Infinity, mRaycaster.CameraRaycastPlane))
                    {
                        var heightOffsetX = position.x - hitInfo.point.x;
                        var heightOffsetZ = position.z - hitInfo.point.z;
                        var heightOffset = position.y - hitInfo.point.y;

                        // Will always update height above terrain.
                        // Use a script to drive the FX up and down, if you don't
                        // want it following the terrain
                        fxComponent.Element.GameObject.transform.position = hitInfo.point.x0z().Add(y: heightOffset);
                    }
                    else
                    {
                        // With no hit, the computed pose position is used unchanged.
                        fxComponent.Element.GameObject.transform.position = position;
                    }

                    fxComponent.Element.GameObject.transform.rotation = rotation;
                }
            }
        }

        /// <summary>
        /// Only entities with a live FXHostComponent are affected. Queued FX entities are destroyed
        /// first, then the queued hosted FX are released and destroyed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupDespawnedEntities(Entity<Pres> entity)
        {
            if(EntitySystem.GetComponentContainsLive<FXHostComponent>(entity))
            {
                FXHostComponent fxHostComponent = EntitySystem.GetComponent<FXHostComponent>(entity);
                fxHostComponent.ClearDespawnedFxEntities(EntitySystem);
                fxHostComponent.ClearDespawnedHostedFx(EntitySystem);
            }
        }

        /// <summary>
        /// Moves the FX entity's own Unity transform to the world position of relativeToTransform.
        /// The rotation is copied as well only when relativeOrientation is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MoveElementRelativeToTransform(FXComponent component, Transform relativeToTransform, bool relativeOrientation, ICarbonRaycaster raycaster)
        {
            Transform fxTransform = component.Entity.CarbonTransform.UnityTransform;
            fxTransform.position = relativeToTransform.position;
            if (relativeOrientation)
            {
                fxTransform.rotation = relativeToTransform.rotation;
            }
        }

        /// <summary>
        /// Each Unbind clears the stored reference whatever instance is passed in. Each field
        /// therefore holds a service only between its Bind and Unbind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<RequirementValidator<Pres>>.Bind(RequirementValidator<Pres> service)
        {
            mRequirementValidator = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<RequirementValidator<Pres>>.Unbind(RequirementValidator<Pres> service)
        {
            mRequirementValidator = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICarbonRaycaster>.Bind(ICarbonRaycaster service)
        {
            mRaycaster = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICarbonRaycaster>.Unbind(ICarbonRaycaster service)
        {
            mRaycaster = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Bind(IFXSpawnerService service)
        {
            mFXSpawnerService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service)
        {
            mFXSpawnerService = null;
        }
    }
}
