/*
 * Gives presentation entities pooled components that each hold one audio parameter provider. When
 * the entity's attributes are set, the generic base takes the first provider of its type from
 * those attributes and sets it up for the entity; when the component goes back to the pool, the
 * provider is dropped. The sealed classes give each kind (four RTPC, two switch) its own component
 * type. The two interfaces let callers read an RTPC or switch provider without naming the concrete
 * component.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public interface IAudioRtpcProviderComponent
    {
        AudioRtpcProviderBase Provider { get; }
    }

    public interface IAudioSwitchProviderComponent
    {
        AudioSwitchProviderBase Provider { get; }
    }

    /// <summary>
    /// A parameter provider of an entity: the first provider of its kind that the attributes it is made from hold, set
    /// up for the entity.
    /// </summary>
    public abstract class AudioParameterProviderComponent<TComponent, TProvider> : PooledComponentBase<Pres, TComponent>, IAttributesComponent
        where TComponent : AudioParameterProviderComponent<TComponent, TProvider>
        where TProvider : AudioParameterProviderBase
    {
        /// <summary>
        /// Null until SetAttributes finds a matching provider, and null again after release.
        /// </summary>
        public TProvider Provider { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IAttributesComponent.SetAttributes(object attributes)
        {
            // Reset first, so attributes with no matching provider leave no provider from before.
            Provider = null;
            // Attributes of another type, null attributes or null Parameters all fall back to an
            // empty array, so the loop does nothing.
            foreach (var parameter in (attributes as IAudioParameterProviderAttributes)?.Parameters ?? new Carbon.Attributes.Reference<AudioParameterProviderBase>[0])
            {
                // Only the first parameter of type TProvider is used: with [switch, rtpc A, rtpc
                // B], an RTPC component takes A and never sets up B.
                if (parameter.Value is TProvider provider)
                {
                    Provider = provider;
                    provider.SetupComponent(Entity);
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Cleared so a reused component does not keep its last entity's provider.
            Provider = null;
        }
    }

    public sealed class AudioRtpcPlayerProviderComponent : AudioParameterProviderComponent<AudioRtpcPlayerProviderComponent, AudioRtpcProviderBase>, IAudioRtpcProviderComponent
    {
    }

    public sealed class AudioRtpcAbilityProviderComponent : AudioParameterProviderComponent<AudioRtpcAbilityProviderComponent, AudioRtpcProviderBase>, IAudioRtpcProviderComponent
    {
    }

    public sealed class AudioRtpcEntityProviderComponent : AudioParameterProviderComponent<AudioRtpcEntityProviderComponent, AudioRtpcProviderBase>, IAudioRtpcProviderComponent
    {
    }

    public sealed class AudioRtpcWorldProviderComponent : AudioParameterProviderComponent<AudioRtpcWorldProviderComponent, AudioRtpcProviderBase>, IAudioRtpcProviderComponent
    {
    }

    public sealed class AudioSwitchPlayerProviderComponent : AudioParameterProviderComponent<AudioSwitchPlayerProviderComponent, AudioSwitchProviderBase>, IAudioSwitchProviderComponent
    {
    }

    public sealed class AudioSwitchEntityProviderComponent : AudioParameterProviderComponent<AudioSwitchEntityProviderComponent, AudioSwitchProviderBase>, IAudioSwitchProviderComponent
    {
    }
}
