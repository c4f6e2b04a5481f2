/*
 * Makes an entity initializer that captures the audio service. For AudioParameterAttributes it
 * fills in the entity id, controller, blueprint, local player entity and audio service, then adds
 * three provider components from that same attributes object. For any other element it removes
 * those components from the entity.
 */
using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public static class AudioParameterInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, IAudioService audioService)
        {
            if (attributes is AudioParameterAttributes controllerAttrs)
            {
                controllerAttrs.EntityId = entity.Id.ToString();
                controllerAttrs.Controller = entity;
                controllerAttrs.Blueprint  = entityBlueprint;
                controllerAttrs.Player     = ClientPres.RoutedInputService.PlayerEntity;
                controllerAttrs.AudioService = audioService;

                // Each `as` cast gives null when controllerAttrs is not that attributes type, and
                // that null is passed to Add as it is.
                entity.Add<AudioRtpcAbilityProviderComponent>(controllerAttrs as AudioRtpcAbilityProviderAttributes);
                entity.Add<AudioRtpcEntityProviderComponent>(controllerAttrs as AudioRtpcEntityProviderAttributes);
                entity.Add<AudioSwitchEntityProviderComponent>(controllerAttrs as AudioSwitchEntityProviderAttributes);
            }
            else
            {
                entity.Remove<AudioRtpcAbilityProviderComponent>();
                entity.Remove<AudioRtpcEntityProviderComponent>();
                entity.Remove<AudioSwitchEntityProviderComponent>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(IAudioService audioService)
        {
            // Local function fitting the three-argument EntityInitializer shape while carrying
            // audioService along.
            void initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint)
            {
                Initializer(entity, attributes, entityBlueprint, audioService);
            }
            
            return initializer;
        }
    }
}
