// Stand-in for the Carbon audio layer's stimulus-response system (Carbon.Audio.Unity.StimulusResponse): the service
// records the stimuli posted to it and the responses requested of it; the stimulus-response requests filed under a
// request token (the simulation files them: the host here) are there for its holder to answer. A stimulus window
// holds a request for its time, then posts it. A stimulus gives its responses a context of the values added to it.
// The speech data's base types (conditions, responses, entity and tag providers) are declared here for the data to
// derive from.
using System.Collections.Generic;
using Carbon.Core.Entities;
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
        private readonly Dictionary<int, List<string>> mRequests = new Dictionary<int, List<string>>();

        public List<StimulusRequest> PostedStimuli { get; } = new List<StimulusRequest>();

        // The responses requested: the stimuli's keys, the speaker and the listener.
        public List<(List<string> Keys, EntityHandle Speaker, EntityHandle Listener)> RequestedResponses { get; } = new List<(List<string>, EntityHandle, EntityHandle)>();

        public void PostUnboundStimulus(StimulusRequest stimulus)
        {
            PostedStimuli.Add(stimulus);
        }

        public void FileRequest(StimulusResponseRequestTokenAttachment token, string stimulusKey)
        {
            if (!mRequests.TryGetValue(token.ID, out var keys))
                mRequests[token.ID] = keys = new List<string>();
            keys.Add(stimulusKey);
        }

        public StimulusResponseRequests GetStimulusResponseRequests(StimulusResponseRequestTokenAttachment token)
        {
            return new StimulusResponseRequests(token != null && mRequests.TryGetValue(token.ID, out var keys) ? keys : new List<string>());
        }

        public void RequestResponse(List<string> stimulusKeys, EntityHandle speaker, EntityHandle listener)
        {
            RequestedResponses.Add((stimulusKeys, speaker, listener));
        }
    }

    public readonly struct StimulusResponseRequests
    {
        private readonly List<string> mKeys;

        internal StimulusResponseRequests(List<string> keys)
        {
            mKeys = keys;
        }

        public bool HasRequests { get { return mKeys.Count > 0; } }

        public List<string> GetStimulusResponseKeys() { return mKeys; }
    }

    // The token under which an entity's stimulus-response requests are filed; its clones share them.
    public sealed class StimulusResponseRequestTokenAttachment
    {
        private static int sNextID = 1;

        public StimulusResponseRequestTokenAttachment() : this(sNextID++)
        {
        }

        private StimulusResponseRequestTokenAttachment(int id)
        {
            ID = id;
        }

        public int ID { get; }

        public StimulusResponseRequestTokenAttachment Clone() { return new StimulusResponseRequestTokenAttachment(ID); }
    }

    public interface IContext
    {
        AudioTagValue Get(WwiseShortID key);
        bool TryGet<T>(out T value);
    }

    // The values a stimulus gives its responses: entities, targets and tags.
    public sealed class StimulusContext : IContext
    {
        private readonly List<object> mValues = new List<object>();

        public static StimulusContext Reserve() { return new StimulusContext(); }

        public void Add<T>(T value) { mValues.Add(value); }

        public void Release() { mValues.Clear(); }

        public AudioTagValue Get(WwiseShortID key)
        {
            foreach (var value in mValues)
            {
                if (value is AudioTagValue tag && tag.ID == key)
                    return tag;
            }
            return default;
        }

        public bool TryGet<T>(out T value)
        {
            foreach (var item in mValues)
            {
                if (item is T found)
                {
                    value = found;
                    return true;
                }
            }
            value = default;
            return false;
        }
    }

    public sealed class Stimulus
    {
        private readonly StimulusContext mContext;

        public Stimulus(StimulusRequest request, StimulusContext context)
        {
            Request = request;
            mContext = context;
        }

        public StimulusRequest Request { get; }

        // Every slot reads the one context here.
        public IContext GetContext(ContextSlot slot) { return mContext; }
    }

    public enum ContextSlot
    {
        Instigator,
        Event,
        Channel,
        Stimulus
    }

    public interface ICondition
    {
        bool IsTrueFor(Stimulus stimulus);
    }

    public interface IResponse
    {
        void OnFinished(StimulusRequest request, StimulusResponseService srs);
        int PriorityFor(StimulusRequest request);
        void RespondTo(StimulusRequest request, StimulusResponseService srs);
    }

    public interface IFactory<T>
    {
        T Create();
    }

    public abstract class ConditionAttributesBase : Carbon.Attributes.ObjectBase, IFactory<ICondition>
    {
        public abstract ICondition Create();
    }
}

namespace Carbon.Audio
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class RestrictedAudioTagViewAttribute : System.Attribute
    {
        public enum RestrictionType
        {
            Prefix,
            IsSubTagOf,
            IsNotSubTagOf
        }

        public RestrictedAudioTagViewAttribute(RestrictionType restriction, string tagKey)
        {
        }
    }
}
