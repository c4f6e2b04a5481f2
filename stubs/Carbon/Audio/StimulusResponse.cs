// Stand-in for the Carbon audio layer's stimulus-response system (Carbon.Audio.Unity.StimulusResponse): the service
// records the stimuli posted to it; a stimulus window holds a request for its time, then posts it. The speech data's
// base types (conditions, entity and tag providers) are declared here for the data to derive from.
using System.Collections.Generic;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Audio.Unity.StimulusResponse
{
    public sealed class StimulusRequest
    {
        public static StimulusRequest None { get; } = new StimulusRequest(WwiseShortID.Null);

        public StimulusRequest(WwiseShortID stimulus)
        {
            Stimulus = stimulus;
        }

        public WwiseShortID Stimulus { get; }
        public bool Released { get; private set; }

        public void Release()
        {
            Released = true;
        }
    }

    public readonly struct StimulusWindow
    {
        public StimulusWindow(StimulusRequest request, Real duration)
        {
            Request = request;
            Remaining = duration;
        }

        public StimulusRequest Request { get; }
        public Real Remaining { get; }
    }

    public static class StimulusWindowHelper
    {
        // A window whose time has run out posts its request and is empty.
        public static StimulusWindow Update(StimulusWindow window, Real deltaTime, StimulusResponseService service)
        {
            var remaining = window.Remaining - deltaTime;
            if (remaining > Real.Zero)
                return new StimulusWindow(window.Request, remaining);
            if (window.Request != StimulusRequest.None)
                service.PostUnboundStimulus(window.Request);
            return new StimulusWindow(StimulusRequest.None, Real.Zero);
        }
    }

    public sealed class StimulusResponseService
    {
        public List<StimulusRequest> PostedStimuli { get; } = new List<StimulusRequest>();

        public void PostUnboundStimulus(StimulusRequest stimulus)
        {
            PostedStimuli.Add(stimulus);
        }
    }

    public sealed class Stimulus
    {
    }

    public interface IContext
    {
    }

    public enum ContextSlot
    {
        Event
    }

    public interface IFactory<T>
    {
        T Create();
    }

    public abstract class ConditionAttributesBase : Carbon.Attributes.ObjectBase
    {
    }
}

namespace Carbon.Audio
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class RestrictedAudioTagViewAttribute : System.Attribute
    {
        public enum RestrictionType
        {
            IsSubTagOf,
            IsNotSubTagOf
        }

        public RestrictedAudioTagViewAttribute(RestrictionType restriction, string tagKey)
        {
        }
    }
}
