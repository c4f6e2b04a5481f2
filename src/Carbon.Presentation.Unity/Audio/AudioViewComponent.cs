using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class AudioViewComponent : PooledComponentBase<Pres, AudioViewComponent>
    {
        public const int kNumFrameBuckets = 4;

        const int kInitialRtpcListSize = 8;
        const int kInitialSwitchListSize = 8;
        const int kInitialParameterListSize = 16;
        const int kNumInitialControlSources = 8;

        static Collection<AudioParameterAttributes> sParameterAttributesScratchPad = new Collection<AudioParameterAttributes>(kInitialParameterListSize);
        static Collection<AudioParameterProviderBase> sAllParametersScratchPad = new Collection<AudioParameterProviderBase>(kInitialParameterListSize);

        public readonly Collection<AudioParameterControlSource> ControlSources = new Collection<AudioParameterControlSource>(kNumInitialControlSources);

        public Collection<AudioRtpcProviderBase> RtpcProviders { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new Collection<AudioRtpcProviderBase>(kInitialRtpcListSize);
        public Collection<AudioSwitchProviderBase> SwitchProviders { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new Collection<AudioSwitchProviderBase>(kInitialSwitchListSize);
        public Collection<AudioParameterControlSourceAttributes> ControlSourceAttributes { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new Collection<AudioParameterControlSourceAttributes>(kNumInitialControlSources);
        public AudioViewAttributes ViewAttributes { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public IAudioObject AudioObject { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public int FrameBucket { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        // The RTPCs of the entity's faction the audio view sets (none: not set).
        public AudioRtpcDefinition FriendlyRtpc { get; set; }
        public AudioRtpcDefinition DialogueTeamRtpc { get; set; }
        public AudioRtpcDefinition IsLethalRtpc { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioViewComponent Reserve(AudioViewAttributes attrs)
        {
            AudioViewComponent component = PresPool.Current.AudioViewComponents.BorrowObject();
            component.FrameBucket = (attrs.EntityId.GetHashCode() & int.MaxValue) % kNumFrameBuckets;
            component.ViewAttributes = attrs;
            
            component.CreateComponents(component.Entity);

            return component;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            this.Entity.EventSystem.Broadcast(AudioViewRemovedEvent.GetEvent(this.Entity));
            this.ViewAttributes = null;
            this.AudioObject    = null;
            this.FrameBucket    = 0;

            this.RtpcProviders.Clear();
            this.SwitchProviders.Clear();
            this.ControlSourceAttributes.Clear();
            this.ControlSources.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupComponent(IAudioObject audioObject, Entity<Pres> entity)
        {
            this.AudioObject = audioObject;

            this.FrameBucket = (entity.Id.GetHashCode() & int.MaxValue) % kNumFrameBuckets;

            ControlSourceAttributes.AddUninitializedCapacity(this.ViewAttributes.AudioParameterControlSourceAttributes.Count);

            foreach (var parameterAttrs in this.ViewAttributes.AudioParameterControlSourceAttributes)
            {
                ControlSourceAttributes.Add(parameterAttrs);
            }

            // Create required components
            sParameterAttributesScratchPad.Clear();

            #if UNITY_EDITOR
            sAllParametersScratchPad.Clear();
            #endif

            foreach (var parameterAttrs in this.ViewAttributes.AudioStateModifierAttributes)
            {
                switch (parameterAttrs)
                {
                    case AudioRtpcPlayerProviderAttributes playerRtpcComponent:
                    {
                        if (!playerRtpcComponent.RequiresComponentAddition)
                            break;

                        var comp = entity.Add<AudioRtpcPlayerProviderComponent>(null, reserve: true);
                            AudioRtpcProviderBase.Initialize(comp, playerRtpcComponent, entity, sParameterAttributesScratchPad);
                            entity.Remove(typeof(AudioRtpcPlayerProviderComponent));

                        break;
                    }
                    case AudioRtpcAbilityProviderAttributes abilityRtpcAttributes:
                    {
                        if (!abilityRtpcAttributes.RequiresComponentAddition)
                            break;

                        break;
                    }
                    case AudioRtpcEntityProviderAttributes entityRtpcAttributes:
                    {
                        if (!entityRtpcAttributes.RequiresComponentAddition)
                            break;

                        var comp = entity.Add<AudioRtpcEntityProviderComponent>(null, reserve: true);
                            AudioRtpcProviderBase.Initialize(comp, entityRtpcAttributes, entity, sParameterAttributesScratchPad);
                            entity.Remove(typeof(AudioRtpcEntityProviderComponent));

                        break;
                    }
                    case AudioRtpcWorldProviderAttributes worldRtpcAttributes:
                    {
                        if (!worldRtpcAttributes.RequiresComponentAddition)
                            break;

                        var comp = entity.Add<AudioRtpcWorldProviderComponent>(null, reserve: true);
                            AudioRtpcProviderBase.Initialize(comp, worldRtpcAttributes, entity, sParameterAttributesScratchPad);
                            entity.Remove(typeof(AudioRtpcWorldProviderComponent));

                        break;
                    }
                    case AudioSwitchPlayerProviderAttributes playerSwitchAttributes:
                    {
                        if (!playerSwitchAttributes.RequiresComponentAddition)
                            break;

                        var comp = entity.Add<AudioSwitchPlayerProviderComponent>(null, reserve: true);
                            AudioSwitchProviderBase.Initialize(comp, playerSwitchAttributes, entity, sParameterAttributesScratchPad);
                            entity.Remove(typeof(AudioSwitchPlayerProviderComponent));

                        break;
                    }
                    case AudioSwitchEntityProviderAttributes entitySwitchAttributes:
                    {
                        if (!entitySwitchAttributes.RequiresComponentAddition)
                            break;

                        var comp = entity.Add<AudioSwitchEntityProviderComponent>(null, reserve: true);
                            AudioSwitchProviderBase.Initialize(comp, entitySwitchAttributes, entity, sParameterAttributesScratchPad);
                            entity.Remove(typeof(AudioSwitchEntityProviderComponent));

                        break;
                    }
                }
            }

            foreach (var providerComponent in entity.GetComponentsByInterface<IAudioRtpcProviderComponent>().Where(component => component.Provider != null && !this.RtpcProviders.Contains(component.Provider)))
            {
                this.RtpcProviders.Add(providerComponent.Provider);
                #if UNITY_EDITOR
                sAllParametersScratchPad.Add((AudioParameterProviderBase)providerComponent.Provider);
                #endif
            }
            
            foreach (var providerComponent in entity.GetComponentsByInterface<IAudioSwitchProviderComponent>().Where(component => component.Provider != null && !this.SwitchProviders.Contains(component.Provider)))
            {
                this.SwitchProviders.Add(providerComponent.Provider);
                #if UNITY_EDITOR
                sAllParametersScratchPad.Add((AudioParameterProviderBase)providerComponent.Provider);
                #endif
            }

            #if UNITY_EDITOR
            var visualizer = GameObject.FindObjectOfType<AudioParameterVisualizer>();
            if (visualizer != null)
                visualizer.SetParameters(this.ViewAttributes.Blueprint, sAllParametersScratchPad);
            #endif
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateComponents(Entity<Pres> entity)
        {
            // Build RTPC Components

            if (!this.ViewAttributes.AudioRtpcPlayerAttributes.ID.IsEmpty)
            {
                // Player objects are application-wide singletons
                var comp = entity.Add<AudioRtpcPlayerProviderComponent>(this.ViewAttributes.AudioRtpcPlayerAttributes);
                this.RtpcProviders.Add(comp.Provider);
            }

            if (!this.ViewAttributes.AudioRtpcAbilityProviderAttributes.ID.IsEmpty)
            {
                // Always create a new provider
                var comp = entity.Add<AudioRtpcAbilityProviderComponent>(this.ViewAttributes.AudioRtpcAbilityProviderAttributes);
                this.RtpcProviders.Add(comp.Provider);
            }

            foreach (var attr in this.ViewAttributes.AudioRtpcEntityProviderAttributes)
            {
                var comp = entity.Add<AudioRtpcEntityProviderComponent>(attr);
                this.RtpcProviders.Add(comp.Provider);
            }

            foreach (var attr in this.ViewAttributes.AudioRtpcWorldProviderAttributes)
            {
                var comp = entity.Add<AudioRtpcWorldProviderComponent>(attr);
                this.RtpcProviders.Add(comp.Provider);
            }

            // Build Switch Components

            if (this.ViewAttributes.AudioSwitchPlayerProviderAttributes != null)
            {
                var comp = entity.Add<AudioSwitchPlayerProviderComponent>(this.ViewAttributes.AudioSwitchPlayerProviderAttributes);
                this.SwitchProviders.Add(comp.Provider);
            }

            foreach (var attr in this.ViewAttributes.AudioSwitchEntityProviderAttributes)
            {
                var comp = entity.Add<AudioSwitchEntityProviderComponent>(attr);
                this.SwitchProviders.Add(comp.Provider);
            }

        }
    }
}
