// Stand-in for the Carbon audio layer over Wwise (Carbon.Audio, Carbon.Audio.Unity): the audio service is a device
// that records what the presentation asks of it. It makes an audio object per entity (a component that the
// presentation registers under the entity's transform); posting an event on an object starts a playing id on it,
// which stays until it is stopped; the callback handed in with a post hears that it was requested and started, and
// that it ended or was released. An object keeps the RTPC values, switches and sound banks set on it. A speaker's
// speech line (its request's criteria) stays until it is cancelled or replaced; a speech object keeps the speech tag
// set on it. Ids are the 32-bit FNV-1 hashes of the lower-cased names, as Wwise's short ids are.
using System;
using System.Collections.Generic;
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Audio
{
    public readonly struct WwiseShortID : IEquatable<WwiseShortID>
    {
        public readonly uint Value;

        public WwiseShortID(uint value)
        {
            Value = value;
        }

        public static WwiseShortID Null { get { return default; } }
        public static WwiseShortID Invalid { get { return default; } }

        public static WwiseShortID Create(string name) { return HashString(name); }

        public static WwiseShortID HashString(string name)
        {
            var hash = 2166136261u;
            foreach (var c in name.ToLowerInvariant())
                hash = (hash * 16777619u) ^ (byte)c;
            return new WwiseShortID(hash);
        }

        public bool BitsEquals(WwiseShortID other) { return Value == other.Value; }

        public static implicit operator WwiseShortID(uint value) { return new WwiseShortID(value); }
        public static implicit operator WwiseShortID(WwiseObjectIDWrapper wrapper) { return new WwiseShortID(wrapper.ID); }
        public static bool operator ==(WwiseShortID a, WwiseShortID b) { return a.Value == b.Value; }
        public static bool operator !=(WwiseShortID a, WwiseShortID b) { return a.Value != b.Value; }

        public bool Equals(WwiseShortID other) { return Value == other.Value; }
        public override bool Equals(object other) { return other is WwiseShortID id && Equals(id); }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
    }

    // Tags of audio events and objects.
    public class AudioTagCollection : List<WwiseShortID>
    {
        public static AudioTagCollection Create(params WwiseShortID[] tags)
        {
            var collection = new AudioTagCollection();
            collection.AddRange(tags);
            return collection;
        }
    }

    // The tag of an audio event, by its name.
    public static class WwiseEventTag
    {
        public static WwiseShortID Create(string name) { return WwiseShortID.HashString(name); }
    }

    public readonly struct AudioTag
    {
        public readonly WwiseShortID ID;

        public AudioTag(WwiseShortID id)
        {
            ID = id;
        }

        public WwiseShortID HandleID { get { return ID; } }
        public WwiseShortID Value { get { return ID; } }
    }

    // A tag's value as a context holds it.
    public readonly struct AudioTagValue
    {
        public readonly WwiseShortID ID;

        public AudioTagValue(WwiseShortID id)
        {
            ID = id;
        }
    }

    // The tags the sound banks define, by value.
    public sealed class AudioTagDatabase
    {
        public static AudioTagDatabase Instance { get; } = new AudioTagDatabase();

        public AudioTag Retrieve(AudioTagValue value) { return new AudioTag(value.ID); }
    }

    // The state of the sound banks' switches.
    public class AudioDatabaseAdapter
    {
        private readonly Dictionary<WwiseShortID, WwiseShortID> mSwitchStates = new Dictionary<WwiseShortID, WwiseShortID>();

        public void SetAudioSwitchState(WwiseShortID switchGroup, WwiseShortID state) { mSwitchStates[switchGroup] = state; }

        public WwiseShortID GetAudioSwitchState(WwiseShortID switchGroup)
        {
            mSwitchStates.TryGetValue(switchGroup, out var state);
            return state;
        }
    }
}

namespace Carbon.Audio.Unity
{
    public interface IAudioEventCallback
    {
    }

    public interface IRequestedAudioEventCallback
    {
        void OnEventRequested(WwiseShortID eventID);
        void OnEventDenied();
    }

    public interface IActiveAudioEventCallback
    {
        void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID);
        void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID);
    }

    public interface IReleasableAudioEventCallback
    {
        void OnEventReleased();
    }

    public static class IAudioServiceUtility
    {
        public static bool IsValidHandle(IAudioEventCallback handle)
        {
            return handle != null;
        }
    }

    public readonly struct AudioTransformData
    {
        public readonly Vector3 Position;

        public AudioTransformData(Vector3 position)
        {
            Position = position;
        }
    }

    public sealed class AudioSwitchContainer
    {
        public bool IsFactionContainer { get; set; }
    }

    public sealed class AudioObjectAttributes
    {
        public string OverrideFriendlyName { get; set; }
    }

    public interface IAudioObject
    {
        Vector3 Position { get; }
        GameObject AudioGameObject { get; }
        bool IsVisible { get; set; }
        AudioSwitchContainer SwitchContainer { get; }
        WwiseShortID SwitchValue { get; }
        WwiseShortID[] PlayingIDs { get; }
        AudioObjectAttributes Attributes { get; }
        string FriendlyName { get; set; }
        string Profile { get; set; }
        void SetSwitch(WwiseShortID switchGroup, WwiseShortID switchValue);
        void SetRTPC(WwiseShortID rtpc, float value);
        void Register(Transform parent);
    }

    // An entity's audio object: it sits under the transform it is registered to.
    public sealed class AudioObject : MonoBehaviour, IAudioObject
    {
        internal readonly Dictionary<WwiseShortID, WwiseShortID> mPlayingEvents = new Dictionary<WwiseShortID, WwiseShortID>();
        internal readonly Dictionary<WwiseShortID, IAudioEventCallback> mCallbacks = new Dictionary<WwiseShortID, IAudioEventCallback>();

        public Vector3 Position { get { return transform.position; } }
        public GameObject AudioGameObject { get { return gameObject; } }
        public bool IsVisible { get; set; }
        public AudioSwitchContainer SwitchContainer { get; } = new AudioSwitchContainer();
        public WwiseShortID SwitchValue { get; private set; }
        public WwiseShortID[] PlayingIDs { get { return new List<WwiseShortID>(mPlayingEvents.Keys).ToArray(); } }
        public AudioObjectAttributes Attributes { get; } = new AudioObjectAttributes();
        public string FriendlyName { get; set; }
        public string Profile { get; set; }
        public Dictionary<WwiseShortID, float> RTPCs { get; } = new Dictionary<WwiseShortID, float>();
        public Dictionary<WwiseShortID, WwiseShortID> Switches { get; } = new Dictionary<WwiseShortID, WwiseShortID>();
        public HashSet<WwiseShortID> SoundBanks { get; } = new HashSet<WwiseShortID>();

        // The events playing on the object, by playing id.
        public IReadOnlyDictionary<WwiseShortID, WwiseShortID> PlayingEvents { get { return mPlayingEvents; } }

        public void SetSwitch(WwiseShortID switchGroup, WwiseShortID switchValue)
        {
            Switches[switchGroup] = switchValue;
            SwitchValue = switchValue;
        }

        public void SetRTPC(WwiseShortID rtpc, float value) { RTPCs[rtpc] = value; }

        public void Register(Transform parent) { transform.SetParent(parent, false); }
    }

    public struct AudioEventCategoryInfo
    {
        public int NumberOfRegisteredEvents;
        public IAudioObject[] AudioObjects;
    }

    public sealed class AudioInfoGetterBuilder
    {
        private readonly AudioService mService;

        internal AudioInfoGetterBuilder(AudioService service)
        {
            mService = service;
        }

        public IAudioService.AudioEventCategoryInfoGetter BuildGetter() { return mService.GetCategoryInfo; }
    }

    public sealed class WwiseActionAttributes
    {
        public enum WiseActionType
        {
            Play,
            Stop
        }
    }

    public interface IAudioService
    {
        // The objects playing the events of a category (an event id, here).
        delegate void AudioEventCategoryInfoGetter(WwiseShortID categoryID, out AudioEventCategoryInfo info);

        AudioDatabaseAdapter CurrentDatabaseAdapter { get; }
        IAudioObject CreateAudioObject(EntityHandle entity);
        void Destroy(IAudioObject audioObject);
        void PostEvent(WwiseShortID eventID, EntityHandle entity);
        void PostEvent(WwiseShortID eventID, AudioTransformData transform, IAudioEventCallback callback, string debugName);
        void PostEntityEvent(WwiseShortID eventID, EntityHandle entity, IAudioEventCallback callback);
        void StopEvent(WwiseShortID eventID, EntityHandle entity);
        void StopEvent(WwiseShortID eventID, IAudioObject audioObject);
        void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject);
        void StopAll(IAudioObject audioObject);
        void StopAllWithAction(WwiseActionAttributes.WiseActionType action);
        void ReleaseAudioHandle(IAudioEventCallback callback, IAudioObject audioObject);
        void SubscribeToSoundBank(WwiseShortID soundBank, IAudioObject audioObject);
        AudioInfoGetterBuilder CreateInfoGetter();
        SpeechService.SpeechRequestResult RequestSpeech(SpeechService.SpeechRequestCriteriaBase criteria, EntityHandle speaker, SpeechService speechService);
        void CancelSpeech(EntityHandle speaker);
    }

    // Picks the lines speakers speak; a speaker speaking a line performs its stimulus response.
    public sealed class SpeechService
    {
        internal readonly HashSet<EntityHandle> mSpeakers = new HashSet<EntityHandle>();

        public abstract class SpeechRequestCriteriaBase
        {
            protected SpeechRequestCriteriaBase(AudioTagCollection eventTags)
            {
                EventTags = eventTags;
            }

            public AudioTagCollection EventTags { get; }
            public IAudioEventCallback Callback { get; set; }
        }

        // A line chosen by its event's tags and the speech file's.
        public sealed class SpeechRequestCriteria : SpeechRequestCriteriaBase
        {
            public SpeechRequestCriteria(AudioTagCollection eventTags, AudioTagCollection fileTags) : base(eventTags)
            {
                FileTags = fileTags;
            }

            public AudioTagCollection FileTags { get; }
        }

        // A line given by its speech file.
        public sealed class SpeechFildIDRequestCriteria : SpeechRequestCriteriaBase
        {
            public SpeechFildIDRequestCriteria(AudioTagCollection eventTags, WwiseShortID fileID) : base(eventTags)
            {
                FileID = fileID;
            }

            public WwiseShortID FileID { get; }
        }

        public readonly struct SpeechRequestResult
        {
            public SpeechRequestResult(bool success)
            {
                Success = success;
            }

            public bool Success { get; }
        }

        public bool IsEntityPerformingStimulusResponse(EntityHandle entity)
        {
            return mSpeakers.Contains(entity);
        }
    }

    public sealed class AudioService : IAudioService
    {
        private readonly Dictionary<EntityHandle, AudioObject> mEntityObjects = new Dictionary<EntityHandle, AudioObject>();
        private readonly AudioObject mOneShotObject;
        private readonly Dictionary<EntityHandle, SpeechService> mSpeechServices = new Dictionary<EntityHandle, SpeechService>();
        private uint mNextPlayingID = 1;

        public AudioService()
        {
            mOneShotObject = new GameObject("OneShots", typeof(AudioObject)) { hideFlags = HideFlags.HideInHierarchy }.GetComponent<AudioObject>();
        }

        public AudioDatabaseAdapter CurrentDatabaseAdapter { get; } = new AudioDatabaseAdapter();

        // The one-shot events posted at positions, in order.
        public List<KeyValuePair<WwiseShortID, Vector3>> OneShots { get; } = new List<KeyValuePair<WwiseShortID, Vector3>>();

        public IAudioObject CreateAudioObject(EntityHandle entity)
        {
            var audioObject = new GameObject("AudioObject", typeof(AudioObject)).GetComponent<AudioObject>();
            mEntityObjects[entity] = audioObject;
            return audioObject;
        }

        public AudioObject GetAudioObject(EntityHandle entity)
        {
            mEntityObjects.TryGetValue(entity, out var audioObject);
            return audioObject;
        }

        public void Destroy(IAudioObject audioObject)
        {
            StopAll(audioObject);
            foreach (var pair in new List<KeyValuePair<EntityHandle, AudioObject>>(mEntityObjects))
            {
                if (ReferenceEquals(pair.Value, audioObject))
                    mEntityObjects.Remove(pair.Key);
            }
            UnityEngine.Object.Destroy(audioObject.AudioGameObject);
        }

        public void PostEvent(WwiseShortID eventID, EntityHandle entity) { Post(eventID, GetAudioObject(entity), null); }

        public void PostEvent(WwiseShortID eventID, AudioTransformData transform, IAudioEventCallback callback, string debugName)
        {
            OneShots.Add(new KeyValuePair<WwiseShortID, Vector3>(eventID, transform.Position));
            Post(eventID, mOneShotObject, callback);
        }

        public void PostEntityEvent(WwiseShortID eventID, EntityHandle entity, IAudioEventCallback callback)
        {
            Post(eventID, GetAudioObject(entity), callback);
        }

        public void StopEvent(WwiseShortID eventID, EntityHandle entity) { StopEvent(eventID, GetAudioObject(entity)); }

        public void StopEvent(WwiseShortID eventID, IAudioObject audioObject)
        {
            if (audioObject is AudioObject target)
            {
                foreach (var playing in new List<KeyValuePair<WwiseShortID, WwiseShortID>>(target.mPlayingEvents))
                {
                    if (playing.Value == eventID)
                        End(target, playing.Key);
                }
            }
        }

        public void StopPlayingID(WwiseShortID playingID, IAudioObject audioObject)
        {
            if (audioObject is AudioObject target && target.mPlayingEvents.ContainsKey(playingID))
                End(target, playingID);
        }

        public void StopAll(IAudioObject audioObject)
        {
            if (audioObject is AudioObject target)
            {
                foreach (var playingID in new List<WwiseShortID>(target.mPlayingEvents.Keys))
                    End(target, playingID);
            }
        }

        public void StopAllWithAction(WwiseActionAttributes.WiseActionType action)
        {
            foreach (var audioObject in new List<AudioObject>(mEntityObjects.Values))
                StopAll(audioObject);
        }

        public void ReleaseAudioHandle(IAudioEventCallback callback, IAudioObject audioObject)
        {
            if (!(audioObject is AudioObject target))
                return;
            foreach (var pair in new List<KeyValuePair<WwiseShortID, IAudioEventCallback>>(target.mCallbacks))
            {
                if (ReferenceEquals(pair.Value, callback))
                {
                    target.mCallbacks.Remove(pair.Key);
                    (callback as IReleasableAudioEventCallback)?.OnEventReleased();
                }
            }
        }

        public void SubscribeToSoundBank(WwiseShortID soundBank, IAudioObject audioObject)
        {
            (audioObject as AudioObject)?.SoundBanks.Add(soundBank);
        }

        public AudioInfoGetterBuilder CreateInfoGetter() { return new AudioInfoGetterBuilder(this); }

        // The line each speaker speaks, until it is cancelled.
        public Dictionary<EntityHandle, SpeechService.SpeechRequestCriteriaBase> Speech { get; } = new Dictionary<EntityHandle, SpeechService.SpeechRequestCriteriaBase>();

        // No entity, no line.
        public SpeechService.SpeechRequestResult RequestSpeech(SpeechService.SpeechRequestCriteriaBase criteria, EntityHandle speaker, SpeechService speechService)
        {
            if (speaker.IsNull)
                return new SpeechService.SpeechRequestResult(false);
            CancelSpeech(speaker);
            Speech[speaker] = criteria;
            mSpeechServices[speaker] = speechService;
            speechService.mSpeakers.Add(speaker);
            return new SpeechService.SpeechRequestResult(true);
        }

        public void CancelSpeech(EntityHandle speaker)
        {
            if (mSpeechServices.Remove(speaker, out var speechService))
                speechService.mSpeakers.Remove(speaker);
            Speech.Remove(speaker);
        }

        internal void GetCategoryInfo(WwiseShortID categoryID, out AudioEventCategoryInfo info)
        {
            var objects = new List<IAudioObject>();
            foreach (var audioObject in mEntityObjects.Values)
            {
                if (new List<WwiseShortID>(audioObject.mPlayingEvents.Values).Contains(categoryID))
                    objects.Add(audioObject);
            }
            info = new AudioEventCategoryInfo { NumberOfRegisteredEvents = objects.Count, AudioObjects = objects.ToArray() };
        }

        // An event on no object (the entity has none) is not played.
        private void Post(WwiseShortID eventID, AudioObject target, IAudioEventCallback callback)
        {
            (callback as IRequestedAudioEventCallback)?.OnEventRequested(eventID);
            if (target == null)
            {
                (callback as IRequestedAudioEventCallback)?.OnEventDenied();
                return;
            }
            var playingID = new WwiseShortID(mNextPlayingID++);
            target.mPlayingEvents[playingID] = eventID;
            if (callback != null)
                target.mCallbacks[playingID] = callback;
            (callback as IActiveAudioEventCallback)?.OnEventStarted(eventID, playingID);
        }

        private static void End(AudioObject target, WwiseShortID playingID)
        {
            var eventID = target.mPlayingEvents[playingID];
            target.mPlayingEvents.Remove(playingID);
            if (target.mCallbacks.TryGetValue(playingID, out var callback))
            {
                target.mCallbacks.Remove(playingID);
                (callback as IActiveAudioEventCallback)?.OnEventEnded(eventID, playingID);
            }
        }
    }

    // The Wwise names of the sound banks' events and parameters, by id.
    [Flags]
    public enum HashFolderType
    {
        Events = 1,
        Parameters = 2
    }

    public sealed class WwiseNameService
    {
        public HashFolderType BuiltFolders { get; private set; }

        public void BuildWwiseNameTable(HashFolderType folders)
        {
            BuiltFolders |= folders;
        }
    }

    // Where the audio service finds its data.
    public sealed class AudioServiceSettings
    {
        public string ControlSourceDefinitionsPath { get; set; }
    }

    public static class AudioConstants
    {
        public static class WwiseFields
        {
            public static readonly WwiseShortID PortTag = WwiseShortID.HashString("port");
        }
    }

    // The game's audio events.
    public static class HexAudioEvents
    {
        public static readonly WwiseShortID EntityDamaged = WwiseShortID.HashString("entity_damaged");
        public static readonly WwiseShortID EntityFireStart = WwiseShortID.HashString("entity_fire_start");
        public static readonly WwiseShortID UI_MAIN_SCREEN_ATTACK_NOTIFICATION = WwiseShortID.HashString("ui_main_screen_attack_notification");
    }

    // The stimulus-response receiver of an entity: how strongly it reacts, as an RTPC value.
    public sealed class ReceiverComponent
    {
        public sealed class Rtpc
        {
            public float Value { get; set; }
        }

        public Rtpc ReactionLevelRtpc { get; } = new Rtpc();
        public bool IsInterrupted { get; set; }
    }
}

namespace Carbon.Audio.Unity
{
    // The audio layer's map of audio tags to the RTPCs they drive.
    public sealed class TagMapAttributes : Carbon.Attributes.ObjectBase
    {
    }
}

namespace Carbon.Audio.Unity.Data
{
    // A speaker's voice in the scene: it keeps the speech tag set on it. Its lines play through the audio service, so it
    // has no playing ids of its own and nothing of its own to stop.
    public sealed class SpeechObject : MonoBehaviour
    {
        public WwiseShortID SpeechTag { get; private set; }
        public WwiseShortID[] PlayingIDs { get; } = new WwiseShortID[0];

        public void SetSpeechTag(WwiseShortID tag) { SpeechTag = tag; }

        public void StopSpeech() { }
    }
}
