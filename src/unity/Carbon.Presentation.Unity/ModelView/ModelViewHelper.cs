/*
 * Static helpers that manage the model GameObject of a presentation entity through its attributes.
 * SpawnModel allocates a pooled instance from the entity's override prefab, records it and writes
 * a team color index into its renderer. AttachModel and DetachModel hand an existing instance to
 * or from an entity, keeping the attached FX clump informed and committing attach or detach events
 * along the way, while DespawnModel returns the instance to the pool and destroys the bound FX.
 * The query helpers combine the spawned flag with team spotting or reveal checks.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Graphs;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public static class ModelViewHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ModelIsSpawned(Entity<Pres> entity)
        {
            // A missing HasModelInstanceSpawned attribute counts as not spawned.
            return entity.TryGetReadableAttribute(PresAttributes.HasModelInstanceSpawned, out var instanceSpawned)
                && instanceSpawned;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ModelIsSpawnedAndSpottedByCommander(Entity<Pres> entity, Entity<Pres> forCommander)
        {
            // An invalid commander skips the team check, so any spawned model counts as spotted;
            // the reveal variant below works the same way.
            return ModelIsSpawned(entity) && (!forCommander.IsValid || entity.IsSpottedByTeam(forCommander.GetTeamId()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ModelIsSpawnedAndAtLeastRevealedToCommander(Entity<Pres> entity, Entity<Pres> forCommander)
        {
            return ModelIsSpawned(entity) && (!forCommander.IsValid || entity.IsRevealedByTeam(forCommander.GetTeamId()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SpawnModel(Entity<Pres> entity, Dictionary<Entity<Pres>, int> commanderEntityToTeamRampIndex)
        {
            // Entities without an override prefab get no model and their spawned flag is left
            // untouched.
            if (!entity.TryGetReadableAttribute(CommonAttributes.OverridePrefab, out GameObject prefab))
            {
                return;
            }

            // Only the position is copied to the pooled instance; its rotation is left as
            // allocated.
            var modelInstance = ObjectPool.Alloc(prefab);
            modelInstance.transform.SetPosition(entity.GetPosition());
            entity.SetWriteReadableAttribute(PresAttributes.ModelGameObject, modelInstance);

            entity.SetWriteReadableAttribute(PresAttributes.HasModelInstanceSpawned, true);

            var modelView = entity.ComponentOfType<ModelView>();

            AssignModelTeamIndex(entity, modelView, commanderEntityToTeamRampIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AttachModel(Entity<Pres> entity, GameObject modelInstance)
        {
            // Only the GameObject attribute is written here; HasModelInstanceSpawned is left as it
            // is.
            entity.SetWriteReadableAttribute(PresAttributes.ModelGameObject, modelInstance);

            // We need to propagate everything to the tracked fx to make sure it knows about the model.
            var fxClump = entity.GetReadableAttribute(PresAttributes.AttachedFXClump);
            fxClump?.BroadcastAttachedEntity(entity);

            var onAttachedEvent = ModelInstanceAttachedEvent.GetEvent(entity);
            entity.CommitEvent(onAttachedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject DetachModel(Entity<Pres> entity)
        {
            // With no model to detach, DespawnModel is called, finds no model either, and null is
            // returned.
            if (!entity.TryGetReadableAttribute(PresAttributes.ModelGameObject, out GameObject modelInstance))
            {
                DespawnModel(entity);
                return null;
            }

            // We need to remove everything from the tracked fx to make sure it doesn't send messages current model.
            entity.TryGetReadableAttribute(PresAttributes.AttachedFXClump, out FXHostComponent fxClump);

            // Don't send despawn messages for everything during detach or anything holding onto the detached instance should be left blind.
            fxClump?.MarkDetachFromHost();

            // The detached event is committed between marking the clump and detaching its FX, so
            // handlers run while the hosted FX are still in place.
            var onDetachedEvent = ModelInstanceDetachedEvent.GetEvent(entity);
            entity.CommitEvent(onDetachedEvent);

            // Now do a clean detachment
            fxClump?.DetachHostedFX();

            // Draw a pooled object to maintain References for the original model.
            var replacedInstance = ObjectPool.Alloc(modelInstance);

            // The entity keeps a pooled object as its model while the caller receives the original
            // instance.
            entity.SetWriteReadableAttribute(PresAttributes.ModelGameObject, replacedInstance);

            return modelInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DespawnModel(Entity<Pres> entity)
        {
            if (!entity.TryGetReadableAttribute(PresAttributes.ModelGameObject, out GameObject modelInstance))
            {
                return;
            }

            entity.TryGetReadableAttribute(PresAttributes.AttachedFXClump, out FXHostComponent fxClump);

            // The instance goes back to the pool and both model attributes are cleared before the
            // clump destroys its bound FX.
            ObjectPool.Release(modelInstance);
            entity.SetWriteReadableAttribute(PresAttributes.ModelGameObject, null);
            entity.SetWriteReadableAttribute(PresAttributes.HasModelInstanceSpawned, false);

            fxClump?.DestroyBoundFXHostedInClump();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AssignModelTeamIndex(Entity<Pres> entity, ModelView modelView, Dictionary<Entity<Pres>, int> commanderEntityToTeamRampIndex)
        {
            if (modelView.EntityIsAllied)
            {
                entity.TryGetReadableAttribute(CommonAttributes.TeamId, out TeamId teamId);

                // The entity is allied and we need a Team ID.
                if (!teamId.IsValid)
                {
                    return;
                }

                // Find the uniform index to use for rendering the allied unit. The team is always relative to the local commander.
                if (commanderEntityToTeamRampIndex.TryGetValue(entity.ComponentOfType<PresModel>().LocalCommanderEntity, out int uniformIndexInRenderer))
                {
                    // The index is keyed by the local commander of the entity's model; with no
                    // entry, the renderer keeps whatever index it had.
                    var modelGameObject = entity.GetModelOrPooledGameObject();
                    // GetComponentInParent checks the model object itself first and then its
                    // parents.
                    var renderer = modelGameObject.GetComponentInParent<Renderer>();

                    if (renderer == null)
                    {
                        return;
                    }

                    // Reading the renderer's current block into the shared ViewProcessor block
                    // before writing the index keeps its other per-renderer values; since the
                    // block is shared, it is refilled from each renderer before use.
                    renderer.GetPropertyBlock(ViewProcessor.sharedPropertyBlock);
                    ViewProcessor.sharedPropertyBlock.SetFloat(ViewProcessor.uniformIndexShaderProperty, uniformIndexInRenderer);
                    renderer.SetPropertyBlock(ViewProcessor.sharedPropertyBlock);

                    if (renderer is SkinnedMeshRenderer)
                    {
                        var clothRenderer = modelGameObject.GetComponentInParent<ClothRenderer>();
                        if (clothRenderer != null)
                        {
                            clothRenderer.GetPropertyBlock(ViewProcessor.sharedPropertyBlock);
                            ViewProcessor.sharedPropertyBlock.SetFloat(ViewProcessor.uniformIndexShaderProperty, uniformIndexInRenderer);
                            clothRenderer.SetPropertyBlock(ViewProcessor.sharedPropertyBlock);
                            clothRenderer.enabled = true;
                        }

                        if (entity.TryGetReadableAttribute(CommonAttributes.BoundingCircle, out BoundingCircle boundingCircle))
                        {
                            var skinnedMeshRenderer = renderer as SkinnedMeshRenderer;

                            // With no root bone the local bounds come from the bounding circle:
                            // radius 4 gives center (0, 2, 0) and size (8, 4, 8), a box 8 wide in
                            // x and z spanning heights 0 to 4.
                            skinnedMeshRenderer.rootBone = null;

                            skinnedMeshRenderer.localBounds = new Bounds(
                                new Vector3(0, boundingCircle.Radius / 2, 0),
                                new Vector3(boundingCircle.Radius * 2, boundingCircle.Radius, boundingCircle.Radius * 2));
                        }
                    }
                }
            }
            else
            {
                // Find the uniform index to use for rendering the unassigned / enemy unit.
                var uniformIndexInRenderer = (int)ViewProcessor.TeamColorDefaultIndex.EnemyColorIndex;
                var modelGameObject = entity.GetModelOrPooledGameObject();
                var renderer = modelGameObject.GetComponentInParent<Renderer>();

                // A model with no renderer on itself or its parents keeps its current coloring.
                if (renderer == null)
                {
                    return;
                }

                renderer.GetPropertyBlock(ViewProcessor.sharedPropertyBlock);
                ViewProcessor.sharedPropertyBlock.SetFloat(ViewProcessor.uniformIndexShaderProperty, uniformIndexInRenderer);
                renderer.SetPropertyBlock(ViewProcessor.sharedPropertyBlock);
            }
        }
    }
}
