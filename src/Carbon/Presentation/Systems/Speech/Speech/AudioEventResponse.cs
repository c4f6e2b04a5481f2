/*
 * Plays a Wwise audio event on a chosen speaker entity in answer to a stimulus.
 * CreateFromAttributes builds an instance from its attribute data: the speaker provider, the
 * stimulus ID, the event ID and the conditions. The stimulus-response system calls PriorityFor to
 * score the response and RespondTo to run it. Both calls reserve a StimulusContext, resolve the
 * speaker and add it to that context, then release the context in a finally block. The audio view
 * controller must be bound before RespondTo runs.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Services;
using Carbon.Presentation.Unity;

namespace Carbon.Presentation.Speech
{
    public class AudioEventResponse : IResponse, IDependentSubsystem, IUse<AudioViewController>, IUse<Audio.Unity.SpeechService>
    {
        private const int kExpectedMaxConditions = 16;

        public Name Name { get; set; }

        public WwiseShortID RespondsToStimulus { get; set; }

        public Collection<ICondition> Conditions { get; private set; }

        public IPresEntityProvider Speaker { get; set; }

        public WwiseShortID AudioEvent { get; private set; }

        // services
        private AudioViewController mAudioViewController;
        private Audio.Unity.SpeechService mSpeechService;

        public AudioEventResponse()
        {
            // The constant is passed to the collection's constructor. CreateFromAttributes then
            // adds one entry per usable condition reference.
            Conditions = new Collection<ICondition>(kExpectedMaxConditions);
        }

        public static AudioEventResponse CreateFromAttributes(AudioEventResponseAttributes attributes)
        {
            var obj = new AudioEventResponse();

            obj.Name = new Name(attributes.Name);
            obj.RespondsToStimulus = attributes.RespondsToStimulus.Value;
            // The editor wrapper is cast straight to the short ID that TryRequestSFX is given.
            obj.AudioEvent = (WwiseShortID)attributes.AudioEvent;

            // A speaker reference that is not an IFactory<IPresEntityProvider>, including an empty
            // one, falls back to the stimulus instigator itself.
            var provider = attributes.FindSpeaker.ReferenceObject as IFactory<IPresEntityProvider>;
            obj.Speaker = provider != null ?
                provider.Create() :
                new RelativeEntityProvider(slot: ContextSlot.Instigator, relationType: RelativeEntityProvider.RelationType.Self);

            // Condition references whose objects are not condition factories are skipped silently,
            // so Conditions may hold fewer entries than the attributes.
            ConditionHelpers.CreateFromAttributes(attributes.Conditions, obj.Conditions);

            return obj;
        }

        #region Response

        public void OnFinished(StimulusRequest request, StimulusResponseService srs)
        {
            // do nothing.
        }

        public int PriorityFor(StimulusRequest request)
        {
            // The context is reserved per call and released in finally, so it goes back even if
            // the provider or a condition throws.
            var context = StimulusContext.Reserve();

            try
            {
                var stim = new Stimulus(request, context);
                var providedEntity = Speaker.Get(stim);

                // The speaker is added before conditions run, because the conditions see it
                // through the stimulus that wraps this context.
                context.Add(providedEntity);

                // Returns 0 for an invalid speaker or any false condition, and otherwise 1 plus
                // the condition count. For example, three true conditions give 4 and none give 1.
                return providedEntity.IsValid ? ConditionHelpers.EvaluateConditions(Conditions, stim) : 0;
            }
            finally
            {
                context.Release();
            }
        }

        public void RespondTo(StimulusRequest request, StimulusResponseService srs)
        {
            var context = StimulusContext.Reserve();

            try
            {
                var stim = new Stimulus(request, context);
                var providedEntity = Speaker.Get(stim);

                context.Add(providedEntity);

                // Plays the event on the same entity that PriorityFor scored, resolved again from
                // this request.
                mAudioViewController.TryRequestSFX(providedEntity, AudioEvent);
            }
            finally
            {
                context.Release();
            }
        }

        #endregion
        #region Subsystem

        /// <summary>
        /// Registers the speaker provider and every condition as subsystem dependents of this
        /// response.
        /// </summary>
        void IDependentSubsystem.AddSubsystemDependents(ServiceContext context)
        {
            context.AddSubsystemDependent(Speaker);

            foreach (var condition in Conditions)
            {
                context.AddSubsystemDependent(condition);
            }
        }

        void IUse<AudioViewController>.Bind(AudioViewController service) { mAudioViewController = service; }

        void IUse<AudioViewController>.Unbind(AudioViewController service) { mAudioViewController = null; }

        void IUse<Audio.Unity.SpeechService>.Bind(Audio.Unity.SpeechService service) { mSpeechService = service; }

        void IUse<Audio.Unity.SpeechService>.Unbind(Audio.Unity.SpeechService service) { mSpeechService = null; }

        #endregion
    }
}
