/*
 * Builds presentation-entity initializers for FX. Each initializer adds a passive FX component
 * built from the element's FX view attributes, then registers a blueprint handler.
 * CreateInitializer captures the FX spawner service in a closure that the handler uses. On a
 * SpawnRequested blueprint, the handler spawns FX and records it as persistent, and also as
 * start-lifespan FX when the element carries start lifespan attributes. On a Killed blueprint, it
 * spawns kill FX only in the cases checked below.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public class FXViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, IFXSpawnerService fxSpawnerService)
        {
            // The cast throws InvalidCastException when the element is not FX view attributes, so
            // this initializer only fits blueprints built around them.
            entity.AddComponent(PassiveFXComponent.Reserve((Data.FXViewAttributes)attributes));

            void handleSpawnRequested(Entity<Pres> e, Simulation.EntityBlueprintElement element, EntityBlueprint entityBlueprint)
            {
                if (entityBlueprint.Type == EntityBlueprintType.SpawnRequested)
                {
                    var instance = fxSpawnerService.Spawn(entity, entityBlueprint);
                    // A null spawn stops the handling, so nothing is recorded as persistent or
                    // lifespan FX.
                    if (instance == null)
                    {
                        return;
                    }

                    fxSpawnerService.AddPersistentFX(entity, instance);

                    if (element is StartLifespanAttributes attr)
                    {
                        fxSpawnerService.AddStartLifespanFX(entity, instance, entityBlueprint.Identifier, e.Id, attr);
                    }
                }
                else if (entityBlueprint.Type == EntityBlueprintType.Killed)
                {
                    // Kill FX spawns when the entity has no FXViewComponent, or when the element
                    // is fire-and-forget attributes whose kill event is Self. Otherwise nothing
                    // spawns, and the spawned instance is not kept.
                    if (!entity.HasComponent<FXViewComponent>() || ((element is FXViewFireAndForgetAttributes) && (((FXViewFireAndForgetAttributes)element).KillEvent == KillFXEvent.Self)))
                    {
                        fxSpawnerService.Spawn(entity, entityBlueprint);
                    }
                }
            }

            entity.HandleBlueprints(handleSpawnRequested);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(IFXSpawnerService fxSpawnerService)
        {
            return (e, a, b) => Initializer(e, a, fxSpawnerService);
        }
    }
}
