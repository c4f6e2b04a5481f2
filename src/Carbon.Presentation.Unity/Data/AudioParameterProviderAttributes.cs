using Carbon.Attributes;

namespace Carbon.Presentation.Unity.Data
{
    /// <summary>
    /// Attributes that give an entity a parameter provider component: the providers they hold, and whether the
    /// component is added to the entity for the time it is set up only.
    /// </summary>
    public interface IAudioParameterProviderAttributes
    {
        bool RequiresComponentAddition { get; }
        Suid ID { get; }
        Reference<AudioParameterProviderBase>[] Parameters { get; }
    }

    public interface AudioRtpcPlayerProviderAttributes : IAudioParameterProviderAttributes
    {
    }

    public interface AudioRtpcAbilityProviderAttributes : IAudioParameterProviderAttributes
    {
    }

    public interface AudioRtpcEntityProviderAttributes : IAudioParameterProviderAttributes
    {
    }

    public interface AudioRtpcWorldProviderAttributes : IAudioParameterProviderAttributes
    {
    }

    public interface AudioSwitchPlayerProviderAttributes : IAudioParameterProviderAttributes
    {
    }

    public interface AudioSwitchEntityProviderAttributes : IAudioParameterProviderAttributes
    {
    }
}
