/*
 * Checks the model view's life cycle against the scene's tank prefab: instances are spawned and
 * placed by frames, taken off by Delete, and reused through the pool, including after delayed
 * despawns. It also covers the prefab components for attachments, skinned renderers, treads and
 * row layout. Material and mesh events are broadcast with the simulation entity that SpawnTank
 * returns, and they take effect at once, without a frame. Components added to mScene.TankPrefab
 * before spawning appear on each instance spawned afterwards.
 */
using System.Linq;
using Carbon.Core.Entities;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.ModelViewTypes;
using Carbon.Simulation.Util;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class ModelViewTests : PresentationTest
    {
        /// <summary>
        /// Returns the simulation entity too, since the material and mesh events address the view
        /// by it.
        /// </summary>
        private Entity<Pres> SpawnTank(out Entity<Sim> simEntity)
        {
            var element = new EntityBlueprintElement();
            element[AttributeTypes.ModelView] = new AttributeValue(GameplayConstants.kInvalidModelID);
            return Spawn(out simEntity, element);
        }

        /// <summary>
        /// Takes the first shared material of each renderer, inactive ones included, in hierarchy
        /// order; an untouched tank gives Hull then Turret.
        /// </summary>
        private static string[] MaterialNames(GameObject instance)
        {
            return instance.GetComponentsInChildren<Renderer>(true).Select(r => r.sharedMaterials[0].name).ToArray();
        }

        [Fact]
        public void AnEntityWithAModelViewGetsItsInstanceWhereItStandsUntilItGoes()
        {
            var spawned = 0;
            var despawned = 0;
            Bootstrap.PresEventSystem.AddHandler<ModelInstanceSpawnedEvent>(ev => ++spawned);
            Bootstrap.PresEventSystem.AddHandler<ModelInstanceDespawnedEvent>(ev => ++despawned);
            var tank = SpawnTank(out _);
            SceneTransform(tank).position = new Vector3(5f, 0f, 5f);

            // One frame spawns the instance at the entity's position and fires one spawn event;
            // later frames move it with the transform.
            RunFrame();
            var instance = tank.GetPooledComponent<ModelView>().ModelInstance;
            Assert.Equal("Tank(Clone)", instance.name);
            Assert.True(instance.activeInHierarchy);
            Assert.Equal(new Vector3(5f, 0f, 5f), instance.transform.position);
            Assert.Equal(1, spawned);

            SceneTransform(tank).position = new Vector3(8f, 0f, 5f);
            RunFrame();
            Assert.Equal(new Vector3(8f, 0f, 5f), instance.transform.position);

            // Delete switches the instance off and fires one despawn event without any further
            // frame.
            Delete(tank);
            Assert.False(instance.activeSelf);
            Assert.Equal(1, despawned);
        }

        [Fact]
        public void AModelsAttachmentsSpawnFromTheModelsPoolsWhenItStartsAndDetachPerModel()
        {
            var antenna = Scene.Prefab("Antenna");
            var attachment = new RuntimeAttachPrefab.AttachmentPrefab { AttachmentName = "Antenna", AttachPoint = "Turret", AttachAtStart = true };
            attachment.PrefabToAttach = new Carbon.Attributes.StreamableAssetDescriptor("Models/Antenna") { Asset = antenna };
            // Added to the prefab before either tank spawns, so after two frames both instances
            // carry the antenna on their turret, child 1.
            mScene.TankPrefab.AddComponent<RuntimeAttachPrefab>().Attachments = new[] { attachment };
            var tank = SpawnTank(out _);
            var other = SpawnTank(out _);

            RunFrames(2);
            var turret = tank.GetPooledComponent<ModelView>().ModelInstance.transform.GetChild(1);
            Assert.Equal("Turret", turret.name);
            var attached = turret.GetChild(0).gameObject;
            Assert.Equal("Antenna(Clone)", attached.name);
            Assert.True(attached.activeInHierarchy);

            var otherAttached = other.GetPooledComponent<ModelView>().ModelInstance.transform.GetChild(1).GetChild(0).gameObject;
            // Detaching on one instance leaves the other tank's antenna active.
            tank.GetPooledComponent<ModelView>().ModelInstance.GetComponent<RuntimeAttachPrefab>().DetachPrefab("Antenna");
            Assert.False(attached.activeInHierarchy);
            Assert.True(otherAttached.activeInHierarchy);

            // Attached at start and again by name: one detach takes it off.
            var otherTurret = other.GetPooledComponent<ModelView>().ModelInstance.transform.GetChild(1);
            other.GetPooledComponent<ModelView>().ModelInstance.GetComponent<RuntimeAttachPrefab>().AttachPrefab("Antenna");
            other.GetPooledComponent<ModelView>().ModelInstance.GetComponent<RuntimeAttachPrefab>().DetachPrefab("Antenna");
            Assert.False(otherAttached.activeInHierarchy);
            // A child count of 0 shows the antenna is taken out of the turret, not only switched
            // off.
            Assert.Equal(0, otherTurret.childCount);
        }

        [Fact]
        public void AModelWithASkinnedRendererSpawnsAndKeepsItsMaterials()
        {
            var turret = mScene.TankPrefab.transform.GetChild(1).gameObject;
            // The turret's mesh renderer is replaced by a skinned one with a Turret material
            // before spawning; the prefab still spawns, and an override followed by a clear
            // restores both materials.
            UnityEngine.Object.Destroy(turret.GetComponent<MeshRenderer>());
            turret.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { new Material("Turret", "_MainTex", "_Color") };
            var tank = SpawnTank(out var simTank);

            RunFrame();
            var instance = tank.GetPooledComponent<ModelView>().ModelInstance;
            Assert.Equal("Tank(Clone)", instance.name);

            Bootstrap.PresEventSystem.Broadcast(SetModelMaterialOverrideEvent.GetEvent(simTank, 0));
            Bootstrap.PresEventSystem.Broadcast(ClearModelMaterialOverrideEvent.GetEvent(simTank));
            Assert.Equal(new[] { "Hull", "Turret" }, MaterialNames(instance));
        }

        [Fact]
        public void ADelayedDespawnGivesItsInstanceBackOnce()
        {
            // Released by the pool after the delay, then the view goes: the instance's next owner keeps it.
            var tank = SpawnTank(out _);
            RunFrame();
            var instance = tank.GetPooledComponent<ModelView>().ModelInstance;
            // Three 0.1 s frames pass the 0.2 s delay, so the pool has the instance back and the
            // next tank gets the same object; deleting the first tank afterwards leaves it active.
            tank.GetPooledComponent<ModelView>().DespawnModelInstanceWithDelay(0.2f);
            RunFrames(3);
            var other = SpawnTank(out _);
            RunFrame();
            Assert.Same(instance, other.GetPooledComponent<ModelView>().ModelInstance);
            Delete(tank);
            Assert.True(instance.activeSelf);

            // The view goes before the delay: the timed reparenting still has its instance, the pool takes it after the delay.
            other.GetPooledComponent<ModelView>().DespawnModelInstanceWithDelay(0.2f);
            Delete(other);
            // After RunDue and three frames the pool has taken the instance back, so it ends
            // inactive.
            GameTimerQueue.RunDue(0.1f);
            RunFrames(3);
            Assert.False(instance.activeSelf);
        }

        [Fact]
        public void ConstructionGhostsOnlyAUnitWithAModelView()
        {
            var tank = SpawnTank(out var simTank);
            Spawn(out var simSite);
            RunFrame();

            // The site has no model view; broadcasting for it and then for the tank leaves the
            // tank's instance active.
            Bootstrap.SimToPresEventSystem.Broadcast(ConstructionStartedEvent.GetEvent(simSite));
            Bootstrap.SimToPresEventSystem.Broadcast(ConstructionStartedEvent.GetEvent(simTank));
            RunFrame();
            Assert.True(tank.GetPooledComponent<ModelView>().ModelInstance.activeSelf);
        }

        [Fact]
        public void ATreadScrollsItsOwnMaterialByTheDistanceItsMarkerMoves()
        {
            var hull = mScene.TankPrefab.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial;
            var tread = new TreadSlide.TreadMovementData { ReferenceBoneName = "Turret", TreadDirection = Vector3.right, TargetMaterial = hull, UVMultiplier = new Vector2(0f, 0.5f) };
            // The tread scrolls the hull material by the Turret bone's movement along x times the
            // UV multiplier: moving 3 units gives an offset of 3 × 0.5 = 1.5 in y.
            mScene.TankPrefab.AddComponent<TreadSlide>().TreadMovementDatas = new[] { tread };
            var tank = SpawnTank(out _);
            RunFrames(2);

            SceneTransform(tank).position = new Vector3(3f, 0f, 0f);
            RunFrame();
            var material = tank.GetPooledComponent<ModelView>().Renderers.First().sharedMaterial;
            // The renderer's material is not the prefab's hull material, so the scroll lands on a
            // copy.
            Assert.NotSame(hull, material);
            Assert.Equal(new Vector2(0f, 1.5f), material.GetTextureOffset("_MainTex"));
        }

        [Fact]
        public void ARowArrangerLaysOutItsGroupInARowWhenItStarts()
        {
            var arranger = new GameObject("Row").AddComponent<RowArranger>();
            arranger.transform.position = new Vector3(1f, 0f, 2f);
            // Private serialized fields are set before the first frame; the four slots start at
            // the arranger's position and step 3 units along -x: 1, -2, -5, -8.
            SerializedFields.Set(arranger, "m_ArrangedPrefab", Scene.Prefab("Slot"));
            SerializedFields.Set(arranger, "m_NumElements", 4);

            RunFrame();
            var expected = new[] { new Vector3(1f, 0f, 2f), new Vector3(-2f, 0f, 2f), new Vector3(-5f, 0f, 2f), new Vector3(-8f, 0f, 2f) };
            Assert.Equal(expected, Enumerable.Range(0, arranger.Length).Select(i => arranger[i].transform.position));
        }

        [Fact]
        public void MaterialEventsOverrideRestoreAndFollowDiplomacy()
        {
            var tank = SpawnTank(out var simTank);
            RunFrame();
            var instance = tank.GetPooledComponent<ModelView>().ModelInstance;

            // Override index 0 puts Ally on both renderers; clearing restores Hull and Turret.
            Bootstrap.PresEventSystem.Broadcast(SetModelMaterialOverrideEvent.GetEvent(simTank, 0));
            Assert.Equal(new[] { "Ally", "Ally" }, MaterialNames(instance));

            Bootstrap.PresEventSystem.Broadcast(ClearModelMaterialOverrideEvent.GetEvent(simTank));
            Assert.Equal(new[] { "Hull", "Turret" }, MaterialNames(instance));

            var modelView = tank.GetPooledComponent<ModelView>();
            // Hostile sets Enemy; Allied clears the override instead of setting a material, so
            // OverriddenMaterial is null and the originals return.
            Bootstrap.PresEventSystem.Broadcast(SetModelMaterialByDiplomacyStateEvent.GetEvent(simTank, DiplomacyStates.Hostile));
            Assert.Equal(new[] { "Enemy", "Enemy" }, MaterialNames(instance));

            Bootstrap.PresEventSystem.Broadcast(SetModelMaterialByDiplomacyStateEvent.GetEvent(simTank, DiplomacyStates.Allied));
            Assert.Null(modelView.OverriddenMaterial);
            Assert.Equal(new[] { "Hull", "Turret" }, MaterialNames(instance));
        }

        [Fact]
        public void MeshEventsSwitchSubmeshesAndAReusedViewStartsClean()
        {
            var tank = SpawnTank(out var simTank);
            RunFrame();
            var renderers = tank.GetPooledComponent<ModelView>().Renderers.ToArray();

            // Team1 with true switches renderer 0 off and renderer 1 on; the named toggle then
            // switches the Turret renderer off.
            Bootstrap.PresEventSystem.Broadcast(ToggleMeshActionEvent.GetEvent(simTank, SubmeshTypes.Team1, true));
            Assert.False(renderers[0].enabled);
            Assert.True(renderers[1].enabled);

            Bootstrap.PresEventSystem.Broadcast(ToggleNamedMeshActionEvent.GetEvent(simTank, "Turret", false));
            Assert.False(renderers[1].enabled);

            // The next tank's view is expected to show all renderers again after the first tank is
            // deleted.
            Delete(tank);
            var next = SpawnTank(out _);
            RunFrame();
            Assert.All(next.GetPooledComponent<ModelView>().Renderers, renderer => Assert.True(renderer.enabled));
        }
    }
}
