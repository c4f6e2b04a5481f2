/*
 * Builds a stimulus response from authored SpeechResponseAttributes and, when the
 * stimulus-response service picks it, starts a speech line. CreateFromAttributes copies the
 * speaker provider, the stimulus ID, the event tags, the conditions and the tag bindings.
 * RespondTo then reserves a pooled SpeechResponseCallback holding an event group for this
 * response, posts the first event tag, logs sender and target, and spawns the response. OnFinished
 * destroys the response by request index. The speech and event services arrive through the IUse
 * Bind calls, and RespondTo dereferences the speech service, so it must be bound first.
 */
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Logging;
using Carbon.Presentation.Speech;
using Carbon.Assertion;
using System;

namespace Carbon.Presentation.Speech
{
    //
    // Concrete response callback for responding to stimulus.
    // 
    public class SpeechResponse : IResponse, IDependentSubsystem, IUse<SpeechService>, IUse<IEventSystem>
    {
        const int kExpectedMaxConditions = 16;
        const int kExpectedMaxTagBindings = 8;
        const int kExpectedMaxTags = 16;

        private SpeechService mSpeechService;
        private IEventSystem mEventSystem;

        // Informational name in order to track down source of certain message sends
        public Name Name { get; set; }

        public WwiseShortID RespondsToStimulus { get; set; }

        /// <summary>
        /// Never null after CreateFromAttributes; it is an empty collection when no conditions are
        /// authored.
        /// </summary>
        public Collection<ICondition> Conditions { get; private set; }

        public AudioTagCollection EventTags { get; private set; }

        /// <summary>
        /// Stays at its default value when no OnFinishedStimulus tag is authored.
        /// </summary>
        public WwiseShortID OnFinishedStimulusID { get; private set; }

        /// <summary>
        /// Resolves the speaking entity from a stimulus; ResponseHelpers.GetSender reads it through
        /// Get.
        /// </summary>
        public IPresEntityProvider Speaker { get; set;  }

        /// <summary>
        /// Created on the first CreateBindingsFromAttributes call and appended to by later calls.
        /// </summary>
        public TagBindings TagBindings { get; private set; }

        /// <summary>
        /// Turns each binding attribute into a TagBinding and appends it, in order, to
        /// response.TagBindings. The collection is created only if absent, and is sized to that
        /// first batch. Nothing is deduplicated, so a tag present in both unique and shared
        /// bindings yields two entries.
        /// </summary>
        public static void CreateBindingsFromAttributes(Collection<TagBindingAttributes> bindings, SpeechResponse response)
        {
            response.TagBindings = response.TagBindings ?? new TagBindings(bindings.Count);

            // Create bindings for all unique bindings
            for (int i = 0; i < bindings.Count; ++i)
            {
                TagBindingAttributes attributes = bindings[i];

                ContextSlot slot = attributes.Slot;
                WwiseShortID tagKey = attributes.Tag.WwiseID;

                // An authored provider reference wins. Otherwise a ContextTagProvider keyed on the
                // same tag ID reads the tag from the event context.
                ITagProvider provider = attributes.TagProvider.IsValid ?
                    attributes.TagProvider.Create
                    :
                    new ContextTagProvider() { TagKey = tagKey };

                TagBinding binding = new TagBinding(tagKey, slot, provider);
                response.TagBindings.Add(binding);
            }
        }

        /// <summary>
        /// Unique bindings are added before shared ones, and shared collections follow their list
        /// order. EventTags must be authored, because the assert below checks it and RespondTo
        /// reads its first entry.
        /// </summary>
        public static SpeechResponse CreateFromAttributes(SpeechResponseAttributes attributes)
        {
            SpeechResponse response = new SpeechResponse();

            if (attributes.EventTags != null)
            {
                response.EventTags = attributes.EventTags;
            }

            response.RespondsToStimulus = attributes.RespondsToStimulus.WwiseID;
            response.Speaker = attributes.FindSpeaker.Create;

            // Copy conditions
            Collection<ICondition> conditions = new Collection<ICondition>();

            // With no authored conditions, the empty collection made above is kept. Otherwise each
            // reference is created into an ICondition, and a null result trips the assert.
            if (attributes.Conditions != null && attributes.Conditions.Count > 0)
            {
                conditions = new Collection<ICondition>(attributes.Conditions.Count);

                for (int i = 0; i < attributes.Conditions.Count; ++i)
                {
                    Reference<Carbon.Audio.Unity.StimulusResponse.ConditionAttributesBase> conditionRef = attributes.Conditions[i];

                    ICondition condition = conditionRef.Create;
                    Assert.IsNotNull(condition);

                    conditions.Add(condition);
                }
            }

            response.Conditions = conditions;
            Assert.IsNotNull(response.Conditions);

            // Create tags
            Assert.IsNotNull(response.EventTags);

            if (attributes.UniqueBindings != null)
            {
                CreateBindingsFromAttributes(attributes.UniqueBindings.Bindings, response);
            }

            if (attributes.SharedBindings != null)
            {
                for (int i = 0; i < attributes.SharedBindings.Count; ++i)
                {
                    CreateBindingsFromAttributes(attributes.SharedBindings[i].Material.Bindings, response);
                }
            }

            if (attributes.OnFinishedStimulus != null)
            {
                response.OnFinishedStimulusID = attributes.OnFinishedStimulus.WwiseID;
            }

            return response;
        }

        public void OnFinished(StimulusRequest request, StimulusResponseService srs)
        {
            // Deleting the response completely.
            srs.DestroyResponse(request.Index);
        }

        /// <summary>
        /// This response reports the highest possible int priority for every request.
        /// </summary>
        public int PriorityFor(StimulusRequest request)
        {
            return int.MaxValue;
        }

        public void RespondTo(StimulusRequest request, StimulusResponseService srs)
        {
            // The stimulus for the event context comes from srs.Stimuli at the request index; the
            // log below reads request.ActiveStimuli at that same index.
            Stimulus activeStimulus = srs.Stimuli[request.Index];

            // Create callback and event group
            SpeechResponseCallback speechResponseCallback = SpeechResponseCallback.Reserve(
                mSpeechService.AudioOutput.DefaultDevice.HandleObject, 
                new SpeechResponseEventGroup(
                        EventTags, 
                        new Collection<SpeechResponse>(new SpeechResponse[] { this }),
                        new EventContext(activeStimulus, request.Event, request.Channel)
                    ));

            // Post event
            PostEvent(Carbon.Audio.AudioTagDatabase.Instance.Retrieve(EventTags[0].WwiseID), activeStimulus, srs, speechResponseCallback);

            //Log
            Stimulus stimulus = request.ActiveStimuli.Data[request.Index];
            // Sender and target come from the stimulus's Actor and Target. When either entity is
            // invalid, its name is logged as %NONE%.
            Carbon.Core.Entities.Entity<Carbon.Presentation.Unity.Data.Pres> sender = stimulus.Actor.Value.Entity;
            Carbon.Core.Entities.Entity<Carbon.Presentation.Unity.Data.Pres> target = stimulus.Target.Value.Entity;

            string senderName = sender.Valid ? sender.Object.DebugObjectName : "%NONE%";
            string targetName = target.Valid ? target.Object.DebugObjectName : "%NONE%";

            Carbon.Core.Console.Color senderColor = sender.Valid ? sender.Object.InspectorColor : default(Carbon.Core.Console.Color);
            // Alpha is set to 255 after the pick, so the default color used for an invalid entity
            // also gets full alpha.
            senderColor.a = 255;

            Carbon.Core.Console.Color targetColor = target.Valid ? target.Object.InspectorColor : default(Carbon.Core.Console.Color);
            targetColor.a = 255;

            DebugLog.LogFormat((int)SpeechCategory.Feedback, Carbon.Logging.LogType.SpeechFeedback, "{0} is responding to a stimulus directed towards {1}.", 
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(senderColor, senderName),
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(targetColor, targetName));

            // Spawn response
            srs.SpawnResponse(request.Stimulus, this, request, true);
        }

        private void PostEvent(AudioTag eventTag, Stimulus activeStimulus, StimulusResponseService srs, SpeechResponseCallback speechResponseCallback)
        {
        }

        #region IUse

        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mEventSystem = service;
        }

        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            mEventSystem = null;
        }

        /// <summary>
        /// Bind and Unbind only store or clear the service; RespondTo dereferences mSpeechService.
        /// </summary>
        void IUse<SpeechService>.Bind(SpeechService service)
        {
            mSpeechService = service;
        }

        void IUse<SpeechService>.Unbind(SpeechService service)
        {
            mSpeechService = null;
        }

        /// <summary>
        /// Registers the two services this class binds through IUse, IEventSystem and
        /// SpeechService, with the service context.
        /// </summary>
        void IDependentSubsystem.AddSubsystemDependents(ServiceContext context)
        {
            context.Add<IEventSystem>();
            context.Add<SpeechService>();
        }

        #endregion
    }

}
