/*
 * Makes an initializer capturing the audio service and event system. For AudioViewAttributes it
 * stamps the id and view entity, reserves and sets up an AudioViewComponent with a new audio
 * object, attaches AudioViewData and posts AudioViewAddedEvent. Any other element removes
 * AudioViewComponent.
 */
using Carbon.Audio.Unity;
using Carbon.Core.Events;
using Carbon.Core.Entities;
using Carbon.Simulation;
using Carbon.Presentation.Unity.Data;
using System.Collections.Generic;
using Carbon.Core;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public static class AudioViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, IAudioService audioService, IEventSystem eventSystem)
        {
            if (attributes is AudioViewAttributes audioViewAttrs)
            {
                audioViewAttrs.EntityId = entity.Id.ToString();
                audioViewAttrs.View = entity;

                // Reserve must come first because it stores the attributes that SetupComponent
                // reads.
                var audioComp = entity.AddOrUpdateComponent(AudioViewComponent.Reserve(audioViewAttrs));
                audioComp.SetupComponent(audioService.CreateAudioObject(entity), entity);
                entity.AddComponent(new AudioViewData { Name = entity.Name, Entity = entity });
                // Posted last, once the component and data are on the entity.
                eventSystem.PostEvent(AudioViewAddedEvent.GetEvent(entity, entity.CarbonTransform.UnityTransform, audioViewAttrs.UseMusicAudioObject));
            }
            else
            {
                entity.Remove<AudioViewComponent>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(IAudioService audioService, IEventSystem eventSystem)
        {
            void initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint)
            {
                Initializer(entity, attributes, entityBlueprint, audioService, eventSystem);
            }

            return initializer;
        }
    }
}
