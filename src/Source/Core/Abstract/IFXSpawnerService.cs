using System;
using Carbon.Attributes;
using Carbon.Core.Unity;
using UnityEngine;
using Carbon.Core.Entities;
using Carbon.Simulation.Data;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A service for spawning and managing effects.
	/// </summary>
	public interface IFXSpawnerService
	{
		#region Network-related methods

		/// <summary>
		/// Cleans up any FX Hosts from a previous reconciliation, rebinding
		/// bound FX as needed.
		/// </summary>
		/// <param name="presEntity">The Pres container entity.</param>
		void RebindFX(Entity<Pres> presEntity);

		/// <summary>
		/// If the FX Host is not already bound to the FXParticle with the specified
		/// entity id, destroys and rebinds the FX Host.
		/// </summary>
		/// <param name="fxHostEntity">The container entity.</param>
		/// <param name="hostedFXPayload">The HostedFXPayload struct describing the particle behavior.</param>
		/// <returns>True if the FX Host was reconstituted, false otherwise.</returns>
		bool TryRebindSingleFX(Entity<Pres> fxHostEntity, FXHostPayload hostedFXPayload);

		/// <summary>
		/// Returns the FX Host to the pool, cleans up the FX Host component on the entity,
		/// and destroys the FXParticle.
		/// </summary>
		/// <param name="presEntity">The container entity.</param>
		void UnbindFX(Entity<Pres> presEntity);

		#endregion // Network-related methods

		#region Spawning methods

		/// <summary>
		/// Spawns an effect that is configured by the target entity's BoundFXAttribute.
		/// </summary>
		/// <param name="forEntity">The entity whose type was assigned the attribute.</param>
		void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding);

		/// <summary>
		/// Spawns an effect that is configured by the target entity's BoundFXAttribute.
		/// </summary>
		/// <param name="forEntity">The entity whose type was assigned the attribute.</param>
		/// <param name="spawnOptions">Options that describe how the effect will be playing in the scene.</param>
		void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, FXSpawnOptions spawnOptions);

		/// <summary>
		/// Spawns an effect that is configured by the target entity's BoundFXAttribute.
		/// </summary>
		/// <param name="forEntity">The entity whose type was assigned the attribute.</param>
		/// <param name="endPoint">A Target that describes what this FX is pointing at.</param>
		/// <param name="spawnOptions">Options that describe how the effect will be playing in the scene.</param>
		void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, Target<Pres> endPoint, FXSpawnOptions spawnOptions);

		/// <summary>
		/// Despawns a FX particle hosted on a specific entity.
		/// </summary>
		void TryDespawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding);

		/// <summary>
        /// Reclaims the monobehavior component on the entity, and destroys the hosted FX Particle.
        /// </summary>
        /// <param name="fromHost">The host component.</param>
        /// <param name="hostedFXPayload">The HostedFXPayload struct recorded by the host's FX spawning routines.</param>
		void DestroyAndCleanUpHostedFX(FXHostComponent fromHost, FXHostPayload hostedFXPayload);

		/// <summary>
		/// Reclaims all of the hosted FX on the entity.
		/// </summary>
		/// <param name="hostEntity">The host entity.</param>
		void DestroyAndCleanUpHostedFX(Entity<Pres> hostEntity);

		#endregion // Spawning methods

		#region Boundaries

		/// <summary>
		/// Gets the bounding circle scalar assigned to the entity (and assigns it to a default value if it's not
		/// set already).
		/// </summary>
		/// <param name="entity">The entity to query.</param>
		/// <returns>The bounding circle scalar for the entity.</returns>
		float GetPresEntityBoundingCircleFXScalar(Entity<Pres> entity);

		#endregion // Boundaries

		#region Presentation-side methods

		/// <summary>
		/// Spawns a bound FX the simulation asked for on its host, from the prefab, with the spawn parameters of the component.
		/// </summary>
		void Spawn(GameObject prefab, string poolLabel, Entity<Pres> entity, FXBaseComponent fxComponent);

		/// <summary>
		/// Forgets the bound FX that have been despawned since the last tick.
		/// </summary>
		void Tick();

		/// <summary>
		/// Despawns the bound FX (with their hosts) that the visitor picks.
		/// </summary>
		void Visit(Func<Entity<Pres>, FXBaseComponent, bool> despawnVisitor);

		/// <summary>
		/// Spawns the starting FX of the blueprint at the entity; returns the last one spawned, if any.
		/// </summary>
		FXElement Spawn(Entity<Pres> entity, EntityBlueprint entityBlueprint);

		/// <summary>
		/// Keeps the FX with the entity for as long as the entity lives.
		/// </summary>
		void AddPersistentFX(Entity<Pres> entity, FXElement instance);

		/// <summary>
		/// Plays the FX for the lifespan the attributes give.
		/// </summary>
		void AddStartLifespanFX(Entity<Pres> entity, FXElement instance, string blueprintIdentifier, EntityId entityId, StartLifespanAttributes attributes);

		/// <summary>
		/// Spawns the FX of the asset.
		/// </summary>
		FXElement SpawnFX(StreamableAssetDescriptor fxAssetKey);

		/// <summary>
		/// Despawns the FX, and destroys the FX entity that places it.
		/// </summary>
		void DespawnFX(EntitySystem<Pres> entitySystem, FXElement fxElement);

		/// <summary>
		/// The spawner the FX are spawned through.
		/// </summary>
		CarbonFXSpawner VfxSpawner { get; }

		#endregion // Presentation-side methods
	}
}
