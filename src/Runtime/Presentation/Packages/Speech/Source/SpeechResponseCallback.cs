/*
 * Pooled callback that ties a posted speech event to its event group and audio object, and sends
 * IK targets while a line runs. Reserve takes an instance from a static StackPool, records it in a
 * static list of outstanding callbacks and logs the start of the line. InitializePool must have
 * run first, because Reserve dereferences both statics. OnEventRequested sends an IK target.
 * OnEventDenied and OnEventEnded send another IK target, then release the event group, clear the
 * fields and return the instance to the pool. ReleaseCallbacks reclaims every instance still
 * outstanding in one pass.
 */
using Carbon.Animation.Unity;
using Carbon.Animation.Unity.Data;
using Carbon.Assertion;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core.Collections;
using Carbon.Core.Pooling;
using Carbon.Logging;
using Carbon.Variables;

namespace Carbon.Presentation.Speech
{
    //
    // Callback object passed as a no-std field for the communication between
    // wwise and the speech system.
    //
    public class SpeechResponseCallback : IAudioEventCallback, IRequestedAudioEventCallback, IReleasableAudioEventCallback, IActiveAudioEventCallback
    {
        private const int kDefaultPoolSize = 256;
        private const int kDefaultPoolGrowthAmount = 64;

        /// <summary>
        /// Callbacks handed out by Reserve and not yet returned; ReleaseCallbacks walks this list
        /// to reclaim them.
        /// </summary>
        private static Collection<SpeechResponseCallback> sReservedCallbacks;
        private static StackPool<SpeechResponseCallback> sPool;

        private IAudioObject mAudioObject;
        private SpeechResponseEventGroup mEventGroup;

        /// <summary>
        /// poolCapacity sizes only the reserved list; poolGrowthAmount is passed to the StackPool.
        /// </summary>
        public static void InitializePool(int poolCapacity = kDefaultPoolSize, int poolGrowthAmount = kDefaultPoolGrowthAmount)
        {
            sReservedCallbacks = new Collection<SpeechResponseCallback>(poolCapacity);
            sPool = new StackPool<SpeechResponseCallback>(poolGrowthAmount);
        }

        /// <summary>
        /// Reserve must not be called again until InitializePool runs. ReleaseCallbacks does
        /// nothing while the statics are null.
        /// </summary>
        public static void ShutdownPool()
        {
            sReservedCallbacks = null;
            sPool = null;
        }

        public static SpeechResponseCallback Reserve(IAudioObject audioObject, SpeechResponseEventGroup eventGroup)
        {
            // Instances live in the Session lifetime bucket, and every Return below uses the same
            // bucket.
            SpeechResponseCallback result = sPool.TakeOrConstruct((int)LifetimeBucket.Session);
            result.mAudioObject = audioObject;
            result.mEventGroup = eventGroup;

            sReservedCallbacks.Add(result);

            //Log
            string speakerName = eventGroup.Responses.Data[0].GetSpeaker(eventGroup.EventContext).Object.DebugObjectName;
            Carbon.Core.Console.Color speakerColor = eventGroup.Responses.Data[0].GetSpeaker(eventGroup.EventContext).Object.InspectorColor;
            // Alpha is forced to 255, so the logged name is drawn opaque whatever the alpha of the
            // inspector color.
            speakerColor.a = 255;
            string audioTagName = AudioTagDatabase.Instance.Retrieve(eventGroup.EventTag.WwiseID).Path;

            DebugLog.LogFormat((int)SpeechCategory.Feedback, Carbon.Logging.LogType.SpeechFeedback,
                "{0} started line {1}", 
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, speakerName),
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessItalicString(audioTagName));

            // The animation is logged only when the speaker's debug name is exactly
            // "CurrentSpeaker". animName stays empty if the template has no
            // GreyboxAnimationTemplate component.
            if (speakerName == "CurrentSpeaker" && eventGroup.Responses.Data.Count > 0)
            {
                Carbon.Presentation.Unity.Data.PresTemplate presTemplate = eventGroup.Responses.Data[0].GetSpeaker(eventGroup.EventContext).Entity.Data;

                string animName = "";
                if (presTemplate.TryGetComponent(out Carbon.Presentation.Greybox.Data.GreyboxAnimationTemplate template))
                    animName = template.DefaultStateName;

                DebugLog.LogFormat((int)SpeechCategory.Feedback, Carbon.Logging.LogType.SpeechFeedback,
                    "{0} is animated by <color={1}>{2}</color>",
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, speakerName),
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, presTemplate.name),
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, animName)
                    );
            }

            return result;
        }

        /// <summary>
        /// When the event is requested, this points the IK of the first response's References[0]
        /// entity at its References[1] entity.
        /// </summary>
        public void OnEventRequested(WwiseShortID eventID)
        {
            Message.Send(
                mEventGroup.Responses.Data[0].References[0].Entity, Carbon.Presentation.Greybox.SetIKTarget.Receiver,
                new Carbon.Presentation.Unity.IK.ObjectPresentationIKTarget(mEventGroup.Responses.Data[0].References[1].Entity));
        }

        /// <summary>
        /// Sends the same IK target as OnEventRequested, but with an extra 2.0f argument, then runs
        /// the same cleanup as OnEventEnded.
        /// </summary>
        public void OnEventDenied()
        {
            Message.Send(
                mEventGroup.Responses.Data[0].References[0].Entity, Carbon.Presentation.Greybox.SetIKTarget.Receiver,
                new Carbon.Presentation.Unity.IK.ObjectPresentationIKTarget(mEventGroup.Responses.Data[0].References[1].Entity, 2.0f));

            // Cleanup: a denied line is over at once, as an ended one is
            sReservedCallbacks.Remove(this);
            mEventGroup.Release();
            mAudioObject = null;
            mEventGroup = null;

            sPool.Return(this, (int)LifetimeBucket.Session);
        }

        public void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID)
        {

        }

        public void OnEventReleased()
        {

        }

        /// <summary>
        /// Logs the finished line, mirroring the start log in Reserve. It then sends the same IK
        /// target as OnEventDenied and returns this instance to the pool.
        /// </summary>
        public void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID)
        {
            //Log
            string speakerName = mEventGroup.Responses.Data[0].GetSpeaker(mEventGroup.EventContext).Object.DebugObjectName;
            Carbon.Core.Console.Color speakerColor = mEventGroup.Responses.Data[0].GetSpeaker(mEventGroup.EventContext).Object.InspectorColor;
            speakerColor.a = 255;
            string audioTagName = AudioTagDatabase.Instance.Retrieve(mEventGroup.EventTag.WwiseID).Path;

            DebugLog.LogFormat((int)SpeechCategory.Feedback, Carbon.Logging.LogType.SpeechFeedback,
                "{0} <color=red>finished</color> line {1}",
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, speakerName),
                Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessItalicString(audioTagName)); 

            if(speakerName == "CurrentSpeaker" && mEventGroup.Responses.Data.Count > 0)
            {
                Carbon.Presentation.Unity.Data.PresTemplate presTemplate = mEventGroup.Responses.Data[0].GetSpeaker(mEventGroup.EventContext).Entity.Data;

                string animName = "";
                if (presTemplate.TryGetComponent(out Carbon.Presentation.Greybox.Data.GreyboxAnimationTemplate template))
                    animName = template.DefaultStateName;

                DebugLog.LogFormat((int)SpeechCategory.Feedback, Carbon.Logging.LogType.SpeechFeedback,
                    "{0} is no longer animated by <color={1}>{2}</color>",
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, speakerName),
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, presTemplate.name), 
                    Carbon.Core.Console.TextPropertiesFormatProcessor.ProcessColorAndString(speakerColor, animName)
                    );
            }

            Message.Send(
                mEventGroup.Responses.Data[0].References[0].Entity, Carbon.Presentation.Greybox.SetIKTarget.Receiver,
                new Carbon.Presentation.Unity.IK.ObjectPresentationIKTarget(mEventGroup.Responses.Data[0].References[1].Entity, 2.0f));

            // Cleanup
            sReservedCallbacks.Remove(this);
            // The removal from sReservedCallbacks just above comes before the pool return, so
            // ReleaseCallbacks cannot return this instance a second time. The fields are then
            // cleared, so a pooled instance holds no group or audio object until Reserve sets them
            // again.
            mEventGroup.Release();
            mAudioObject = null;
            mEventGroup = null;

            sPool.Return(this, (int)LifetimeBucket.Session);
        }

        /// <summary>
        /// Reclaims every outstanding callback. For example, three reserved and one ended leaves
        /// two to detach from their audio objects, release and return. The list is cleared after
        /// the loop, so it is not changed while it is being enumerated.
        /// </summary>
        public static void ReleaseCallbacks(IAudioService audioService)
        {
            if(sReservedCallbacks != null)
            {
                foreach (SpeechResponseCallback speechResponseCallback in sReservedCallbacks)
                {
                    speechResponseCallback.mAudioObject.DetachCallback(speechResponseCallback);
                    speechResponseCallback.mEventGroup.Release();
                    sPool.Return(speechResponseCallback, (int)LifetimeBucket.Session);
                }

                sReservedCallbacks.Clear();
            }
        }
    }
}
