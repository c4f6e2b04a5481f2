/*
 * Checks how speech reaches the audio service. Requests, cancels, speech tags, speech files and
 * triggered actions from either event system end up as entries in AudioService.Speech, keyed by
 * the presentation entity that speaks. Further tests cover the ops speaker that is made at game
 * start and removed at game over. They also cover listeners near a speaker, which become busy and
 * then react, are interrupted when they are victims close by, or pass a stimulus request to the
 * speaker.
 */
using System.Collections.Generic;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class SpeechTests : PresentationTest
    {
        private static readonly AudioTagCollection kGreeting = AudioTagCollection.Create(WwiseShortID.Create("Greeting"));

        /// <summary>
        /// Shorthand for the audio service whose Speech map the tests read.
        /// </summary>
        private AudioService Device
        {
            get { return Get<AudioService>(); }
        }

        private Entity<Pres> SpawnSpeaker(out Entity<Sim> simSpeaker)
        {
            return Spawn(out simSpeaker, new AudioViewAttributes(), new SpeechViewAttributes());
        }

        /// <summary>
        /// A bare faction entity, marked as a victim when asked; listeners take it as their owning
        /// faction.
        /// </summary>
        private Entity<Pres> Faction(bool isVictim)
        {
            var faction = Bootstrap.EntitySystem.CreateEntity();
            if (isVictim)
                faction.AddComponent(VictimComponent.Reserve());
            return faction;
        }

        [Fact]
        public void ASpeechRequestReachesTheDeviceForItsSpeakerAndACancelOrItsAudioViewGoingStopsIt()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            Bootstrap.PresEventSystem.Broadcast(SpeechRequestEvent.GetEvent(speaker, kGreeting));
            // The request stores the same tag collection, not a copy, under the speaker.
            Assert.Same(kGreeting, Device.Speech[speaker].EventTags);

            // The cancel names the speaker by its simulation ID and removes its entry.
            Bootstrap.SimToPresEventSystem.Broadcast(CancelSpeechEvent.GetEvent(simSpeaker));
            Assert.False(Device.Speech.ContainsKey(speaker));

            Bootstrap.PresEventSystem.Broadcast(SpeechRequestEvent.GetEvent(speaker, kGreeting));
            // Destroying the speaker also removes a pending request, leaving the map empty.
            Bootstrap.EntitySystem.DestroyEntity(speaker);
            Assert.Empty(Device.Speech);
        }

        [Fact]
        public void ASetSpeechTagEventSetsTheTagOnTheMappedSpeakerAndItsSwitchProviderRoutesIt()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            var speechObject = speaker.GetComponent<SpeechViewComponent>().SpeechObject;
            var provider = new AudioSpeechTagSwitchProvider { Tag = new AudioTag(WwiseShortID.Create("Mood")) };
            // Before any tag is set, the provider answers with its own tag's ID.
            Assert.Equal(WwiseShortID.Create("Mood"), provider.ProvideValue(speaker, Get<AudioViewController>()));

            // The event's string becomes a short ID on the speech object, and the provider then
            // returns that ID instead.
            Bootstrap.SimToPresEventSystem.Broadcast(SetSpeechTagEvent.GetEvent(simSpeaker, "Mood_Angry"));
            Assert.Equal(WwiseShortID.Create("Mood_Angry"), speechObject.SpeechTag);
            Assert.Equal(WwiseShortID.Create("Mood_Angry"), provider.ProvideValue(speaker, Get<AudioViewController>()));

            Bootstrap.EntitySystem.DestroyEntity(speaker);
            // == null relies on Unity's equality, which treats the destroyed speech object as
            // null.
            Assert.True(speechObject == null);
        }

        [Fact]
        public void TheGameStartMakesTheOpsSpeakerAndTheGameOverRemovesIt()
        {
            var session = Get<SessionSpeechService>();
            // Both events are posted, so each takes effect only after the following frame.
            Bootstrap.PresEventSystem.PostEvent(new GameStartEvent());
            RunFrame();
            var ops = session.OpsEntity;
            Assert.True(ops.IsAlive);
            Assert.NotNull(ops.GetComponent<SpeechViewComponent>().SpeechObject);

            Bootstrap.PresEventSystem.PostEvent(new GameOverEvent());
            RunFrame();
            Assert.False(ops.IsAlive);
            Assert.True(session.OpsEntity.IsNull);
        }

        [Fact]
        public void ATriggeredSpeechActionSpeaksOnTheSpeakerOrForAPlayerFactionOnItsCharacter()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            var audioSpace = Spawn(out var simAudioSpace);
            audioSpace.AddComponent(new ReceiverComponent());
            var greeting = WwiseEventTag.Create("Greeting");

            // With no owning faction on the audio space, the speech plays on the speaker itself.
            Bootstrap.SimToPresEventSystem.Broadcast(TriggerSpeechActionEvent.GetEvent(simSpeaker, simAudioSpace, "Greeting"));
            Assert.Equal(new[] { greeting }, Device.Speech[speaker].EventTags);

            var playerFaction = Faction(false);
            playerFaction.AddComponent(PlayerFactionComponent.Reserve());
            // When the audio space belongs to a player faction, the speech goes to the speaker's
            // player character instead.
            audioSpace.SetWriteReadableAttribute(PresAttributes.OwningFaction, playerFaction);
            var character = Spawn(out _);
            speaker.SetWriteReadableAttribute(PresAttributes.PlayerCharacter, character);
            Bootstrap.SimToPresEventSystem.Broadcast(TriggerSpeechActionEvent.GetEvent(simSpeaker, simAudioSpace, "Greeting"));
            Assert.Equal(new[] { greeting }, Device.Speech[character].EventTags);

            var player = Spawn(out _);
            var focused = Spawn(out _);
            player.SetWriteReadableAttribute(PresAttributes.PlayerCharacter, focused);
            // With the speaker's own character cleared, the speech goes to the character of the
            // player entity in the player map.
            Bootstrap.EntityMap.PlayerMap.PlayerEntity = player;
            speaker.SetWriteReadableAttribute(PresAttributes.PlayerCharacter, Entity<Pres>.Null);
            Bootstrap.SimToPresEventSystem.Broadcast(TriggerSpeechActionEvent.GetEvent(simSpeaker, simAudioSpace, "Greeting"));
            Assert.Equal(new[] { greeting }, Device.Speech[focused].EventTags);
        }

        [Fact]
        public void ASpeechFileIsRequestedFromTheSimulationAndFromTheAudioViewController()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            var file = WwiseShortID.Create("Line_042");
            Bootstrap.SimToPresEventSystem.Broadcast(TriggerSpeechFileIDEvent.GetEvent(simSpeaker, file));
            // A file request from the simulation stores criteria of the file ID type that hold the
            // requested file.
            Assert.Equal(file, ((SpeechService.SpeechFildIDRequestCriteria)Device.Speech[speaker]).FileID);

            Bootstrap.PresEventSystem.Broadcast(SpeechFileIDRequestEvent.GetEvent(speaker, kGreeting, WwiseShortID.Create("Line_043")));
            // A request from the presentation side replaces the speaker's entry with the new file
            // and keeps the given tags object.
            var criteria = (SpeechService.SpeechFildIDRequestCriteria)Device.Speech[speaker];
            Assert.Equal(WwiseShortID.Create("Line_043"), criteria.FileID);
            Assert.Same(kGreeting, criteria.EventTags);
        }

        [Fact]
        public void AListenerHearingSpeechBecomesBusyAndReactsOrIfAVictimCloseByIsInterrupted()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            var reacted = new List<Entity<Pres>>();
            var interrupted = new List<Entity<Pres>>();
            Bootstrap.PresEventSystem.AddHandler<ReceiverReactEvent>(ev => reacted.Add(ev.Receiver));
            Bootstrap.PresEventSystem.AddHandler<ReceiverInterruptEvent>(ev => interrupted.Add(ev.Receiver));

            // Each listener hears through camera proxy visibility, and its attention holds the
            // speaker's simulation ID and a victim threshold of 0.5.
            Entity<Pres> Listener(Entity<Pres> faction, Vector3 position)
            {
                var listener = Spawn(out _);
                SceneTransform(listener).position = position;
                listener.AddComponent(new ReceiverComponent());
                listener.AddComponent(SpeechReceivingComponent.Reserve());
                var obstruction = AudioObstructionComponent.Reserve();
                obstruction.HasCameraProxyVisibility = true;
                listener.AddComponent(obstruction);
                var attention = SpeechAttentionComponent.Reserve();
                attention.SpeakingEntity = simSpeaker;
                attention.SpeechVictimThreshold = 0.5f;
                listener.AddComponent(attention);
                listener.SetWriteReadableAttribute(PresAttributes.OwningFaction, faction);
                return listener;
            }

            // The listeners sit at distances 5, 5, 25 and 50 from the origin.
            var bystander = Listener(Faction(false), new Vector3(5f, 0f, 0f));
            var victim = Listener(Faction(true), new Vector3(0f, 0f, 5f));
            var farVictim = Listener(Faction(true), new Vector3(0f, 0f, 25f));
            var outOfEarshot = Listener(Faction(false), new Vector3(50f, 0f, 0f));
            RunFrames(2);

            // The bystander at 5 and the victim at 25 react, in creation order; the victim at 5 is
            // interrupted instead and becomes busy, and the listener at 50 stays free.
            Assert.Equal(new[] { bystander, farVictim }, reacted);
            Assert.Equal(new[] { victim }, interrupted);
            Assert.True(victim.GetComponent<SpeechReceivingComponent>().IsBusy);
            Assert.False(outOfEarshot.GetComponent<SpeechReceivingComponent>().IsBusy);
            // A further frame adds no second reaction from the listeners that already heard.
            RunFrame();
            Assert.Equal(2, reacted.Count);
        }

        [Fact]
        public void AListenerWithStimulusRequestsHasTheSpeakerRespond()
        {
            var speaker = SpawnSpeaker(out var simSpeaker);
            var listener = Spawn(out _);
            listener.AddComponent(new ReceiverComponent());
            listener.AddComponent(SpeechReceivingComponent.Reserve());
            var obstruction = AudioObstructionComponent.Reserve();
            obstruction.HasCameraProxyVisibility = true;
            listener.AddComponent(obstruction);
            var attention = SpeechAttentionComponent.Reserve();
            attention.SpeakingEntity = simSpeaker;
            attention.StimulusResponseRequestToken = new StimulusResponseRequestTokenAttachment();
            listener.AddComponent(attention);
            listener.SetWriteReadableAttribute(PresAttributes.OwningFaction, Faction(false));
            // The stimulus key is filed on the listener's token; after a frame the service holds
            // one response naming that key, the speaker and the listener, and the listener is
            // busy.
            Get<StimulusResponseService>().FileRequest(attention.StimulusResponseRequestToken, "Stimulus_Greeting");
            RunFrame();

            var response = Assert.Single(Get<StimulusResponseService>().RequestedResponses);
            Assert.Equal(new[] { "Stimulus_Greeting" }, response.Keys);
            Assert.Equal(speaker, (Entity<Pres>)response.Speaker);
            Assert.Equal(listener, (Entity<Pres>)response.Listener);
            Assert.True(listener.GetComponent<SpeechReceivingComponent>().IsBusy);
        }
    }
}
