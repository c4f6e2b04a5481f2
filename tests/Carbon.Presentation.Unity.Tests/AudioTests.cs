using System.Linq;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class AudioTests : PresentationTest
    {
        private static readonly WwiseShortID kEngineLoop = WwiseShortID.HashString("Play_Engine_Loop");
        private static readonly WwiseShortID kCombatIntensity = WwiseShortID.HashString("Combat_Intensity");

        private AudioService Audio
        {
            get { return Get<AudioService>(); }
        }

        private Entity<Pres> SpawnTank(params EntityBlueprintElement[] more)
        {
            return SpawnWith(new AudioBuiltInRtpcProvider { ParameterOut = new WwiseObjectIDWrapper(7) }, more);
        }

        // An entity with an audio view whose parameter block holds the provider.
        private Entity<Pres> SpawnWith(AudioParameterProviderBase provider, params EntityBlueprintElement[] more)
        {
            var elements = new EntityBlueprintElement[] { new AudioParameterAttributes { Parameters = new Reference<AudioParameterProviderBase>[] { provider } }, new AudioViewAttributes() };
            return Spawn(out _, elements.Concat(more).ToArray());
        }

        private static AudioObject ObjectOf(Entity<Pres> entity)
        {
            return (AudioObject)entity.AudioObject();
        }

        [Fact]
        public void AnAudioViewEntityGetsItsObjectAndItsRtpcIsSetEachFrame()
        {
            var element = new EntityBlueprintElement();
            element[AttributeTypes.ModelView] = new AttributeValue(GameplayConstants.kInvalidModelID);
            var tank = SpawnTank(element);
            var audioView = tank.GetComponent<AudioViewComponent>();
            Assert.IsType<AudioBuiltInRtpcProvider>(Assert.Single(audioView.RtpcProviders));
            var receiver = new ReceiverComponent();
            receiver.ReactionLevelRtpc.Value = 0.7f;
            tank.AddComponent(receiver);

            RunFrames(4);
            var audioObject = (AudioObject)audioView.AudioObject;
            Assert.Same(SceneTransform(tank), audioObject.transform.parent);
            Assert.True(audioObject.IsVisible);
            var reactionLevel = Get<AudioViewController>().ReactionLevel.RtpcId;
            Assert.Equal(0.7f, audioObject.RTPCs[reactionLevel]);
            receiver.ReactionLevelRtpc.Value = 0.2f;
            RunFrames(4);
            Assert.Equal(0.2f, audioObject.RTPCs[reactionLevel]);

            Bootstrap.EntitySystem.DestroyEntity(tank);
            Assert.True(audioObject == null);
        }

        [Fact]
        public void AnAudioViewsFactionRtpcsAreSetFromTheComponentsThatCarryThemAndLeftWithoutThem()
        {
            var tank = SpawnTank();
            var audioView = tank.GetComponent<AudioViewComponent>();
            audioView.FriendlyRtpc = new AudioRtpcDefinition("Friendly");
            audioView.DialogueTeamRtpc = new AudioRtpcDefinition("Dialogue_Team");
            audioView.IsLethalRtpc = new AudioRtpcDefinition("Is_Lethal");
            RunFrames(4);
            Assert.False(ObjectOf(tank).RTPCs.ContainsKey(audioView.FriendlyRtpc.RtpcId));

            var faction = Bootstrap.EntitySystem.CreateEntity();
            faction.AddComponent(new FactionTeamContainerComponent { FactionDialogueRtpc = new AudioRtpcValue { Value = 2f } });
            tank.SetWriteReadableAttribute(PresAttributes.OwningFaction, faction);
            tank.AddComponent(new FactionContainerComponent { FriendlyRtpc = new AudioRtpcValue { Value = 1f } });
            RunFrames(4);
            Assert.Equal(1f, ObjectOf(tank).RTPCs[audioView.FriendlyRtpc.RtpcId]);
            Assert.Equal(2f, ObjectOf(tank).RTPCs[audioView.DialogueTeamRtpc.RtpcId]);
            Assert.False(ObjectOf(tank).RTPCs.ContainsKey(audioView.IsLethalRtpc.RtpcId));
        }

        [Fact]
        public void AnAudioViewGoingStopsTheLoopsOfItsEntitysWeaponsToo()
        {
            var tank = SpawnTank();
            tank.AddComponent(new AttacksComponent());
            var turret = SpawnTank();
            turret.AddComponent(new WeaponViewComponent());
            SceneTransform(turret).SetParent(SceneTransform(tank));
            RunFrame();
            Get<AudioViewController>().TryRequestSFX(turret, kEngineLoop);
            var turretObject = ObjectOf(turret);
            Assert.Single(turretObject.PlayingEvents);

            Bootstrap.EntitySystem.DestroyEntity(tank);
            Assert.Empty(turretObject.PlayingEvents);
        }

        [Fact]
        public void TheProvidersOfABlueprintSetTheirRtpcOrSwitchOnItsObjectEachFrame()
        {
            var yaw = new WwiseObjectIDWrapper(1);
            var count = new WwiseObjectIDWrapper(2);
            var mood = new WwiseObjectIDWrapper(3);
            var turret = SpawnWith(new AudioRotationRtpcProvider { ParameterOut = yaw, Rotation = AudioRotationRtpcProvider.RotationType.Yaw });
            var counter = SpawnWith(new TagCountRtpcProvider { ParameterOut = count, Tags = AudioTagCollection.Create(kEngineLoop) });
            var speaker = SpawnWith(new AudioSpeechTagSwitchProvider { ParameterOut = mood, Tag = new AudioTag(WwiseShortID.Create("Mood")) }, new SpeechViewAttributes());
            SceneTransform(turret).rotation = Quaternion.Euler(0f, 90f, 0f);
            Get<AudioViewController>().TryRequestSFX(counter, kEngineLoop);

            RunFrames(4);
            Assert.Equal(90f, ObjectOf(turret).RTPCs[yaw], 3);
            Assert.Equal(1f, ObjectOf(counter).RTPCs[count]);
            Assert.Equal(WwiseShortID.Create("Mood"), ObjectOf(speaker).Switches[mood]);
            SceneTransform(turret).rotation = Quaternion.Euler(0f, 45f, 0f);
            RunFrames(4);
            Assert.Equal(45f, ObjectOf(turret).RTPCs[yaw], 3);
        }

        [Fact]
        public void AReceiverProviderSetsTheCountOfOrDistanceToTheControlSourcesAroundIt()
        {
            var controlSources = Get<AudioParameterControlSourceService>();
            var combat = controlSources.EventControlSourcesDB.Data.First(definition => definition.MaxDistance == 30f);
            controlSources.CreateAndAddControlSource(combat, new Vector3(10f, 0f, 0f));
            controlSources.CreateAndAddControlSource(combat, new Vector3(-20f, 0f, 0f));
            var receiver = new AudioParameterControlSourceReceiver { ParameterIn = new WwiseObjectIDWrapper(kCombatIntensity.Value), ParameterOut = new WwiseObjectIDWrapper(1), Type = AudioParameterControlSourceReceiver.ReceiverType.Count };
            var listener = SpawnWith(receiver);

            RunFrames(4);
            Assert.Equal(2f, ObjectOf(listener).RTPCs[receiver.ParameterOut]);
            receiver.Type = AudioParameterControlSourceReceiver.ReceiverType.Nearest;
            RunFrames(4);
            Assert.Equal(10f - 30f, ObjectOf(listener).RTPCs[receiver.ParameterOut], 3);
        }

        [Fact]
        public void ARequestedSFXPlaysOnTheEntitysObjectUntilItIsStopped()
        {
            var tank = SpawnTank();
            RunFrame();
            var controller = Get<AudioViewController>();
            var handle = new AudioEventHandle();
            handle.BindToNewEntity(tank, controller);

            handle.Play(kEngineLoop, controller);
            Assert.True(handle.IsPlaying);
            var audioObject = (AudioObject)tank.GetComponent<AudioViewComponent>().AudioObject;
            Assert.Equal(kEngineLoop, Assert.Single(audioObject.PlayingEvents).Value);

            controller.TryStopSFX(tank, kEngineLoop);
            Assert.Empty(audioObject.PlayingEvents);
            Assert.False(handle.IsPlayingOrRequested);
        }

        [Fact]
        public void AnEntityWithAnAudioViewCanPlaySFXWhereItIsAndItsTriggeredSFXPlaysOnIt()
        {
            var tank = SpawnTank();
            SceneTransform(tank).position = new Vector3(3f, 0f, 4f);
            Assert.Equal(new Vector3(3f, 0f, 4f), ((IBindableView)tank.ViewData).Position);
            var controller = Get<AudioViewController>();
            Assert.True(controller.CanEntityPlaySFX(tank));

            controller.TryPlayTriggeredSFX(tank, new TriggeredSFXAttribute { Event = new WwiseObjectIDWrapper(kEngineLoop.Value) }, null);
            Assert.Equal(kEngineLoop, Assert.Single(ObjectOf(tank).PlayingEvents).Value);
        }

        [Fact]
        public void SFXOnAnEntityWithoutAudioAndOneShotsWithoutAHandleArePlayedNowhere()
        {
            var controller = Get<AudioViewController>();
            var handle = new AudioEventHandle();
            controller.TryRequestSFX(Spawn(out _), kEngineLoop, handle);
            Assert.False(handle.IsPlayingOrRequested);

            controller.TryRequestOneShotSFX(kEngineLoop, Vector3.one, null);
            Assert.Empty(Audio.OneShots);
        }

        [Fact]
        public void AReceiverFindsTheNearestControlSourceOfItsChannelInRange()
        {
            var controlSources = Get<AudioParameterControlSourceService>();
            var definitions = controlSources.EventControlSourcesDB.Data;
            Assert.Equal(3, definitions.Count);
            var combat = definitions.First(definition => definition.ChannelAudioID == kCombatIntensity && definition.MaxDistance == 30f);
            var far = controlSources.CreateAndAddControlSource(combat, new Vector3(20f, 0f, 0f));
            var near = controlSources.CreateAndAddControlSource(combat, new Vector3(-8f, 0f, 0f));
            var listener = Spawn(out _);
            SceneTransform(listener).position = new Vector3(-2f, 0f, 0f);

            var inRange = new Collection<AudioParameterControlSource>();
            var found = controlSources.FindControlSourcesWithinRangeOfReceiver(listener, new AudioParameterControlSourceReceiver { ParameterIn = new WwiseObjectIDWrapper(kCombatIntensity.Value) }, inRange);
            Assert.Same(near, found.Nearest);
            Assert.Equal(6f - 30f, found.DistanceToNearest, 3);
            Assert.Equal(new[] { far, near }, inRange);
        }

        [Fact]
        public void ControlSourcesFollowTheirObjectAndExpireAfterTheirDuration()
        {
            var controlSources = Get<AudioParameterControlSourceService>();
            var definition = controlSources.EventControlSourcesDB.Data.First(d => d.Duration == 3f);
            var tank = SpawnTank();
            RunFrame();
            var source = controlSources.CreateAndAddControlSource(definition, tank.GetComponent<AudioViewComponent>().AudioObject);
            SceneTransform(tank).position = new Vector3(40f, 0f, 0f);
            RunFrame();
            var listener = Spawn(out _);
            SceneTransform(listener).position = new Vector3(45f, 0f, 0f);
            var receiver = new AudioParameterControlSourceReceiver { ParameterIn = new WwiseObjectIDWrapper(kCombatIntensity.Value) };
            Assert.Same(source, controlSources.FindControlSourcesWithinRangeOfReceiver(listener, receiver, new Collection<AudioParameterControlSource>()).Nearest);

            RunFrames(30);
            Assert.Equal(AudioParameterControlSource.ActiveState.Released, source.State);
            Assert.Null(controlSources.FindControlSourcesWithinRangeOfReceiver(listener, receiver, new Collection<AudioParameterControlSource>()).Nearest);
        }

        [Fact]
        public void ControlSourcesExpireOneByOneAmbientOrSharingAnObject()
        {
            var controlSources = Get<AudioParameterControlSourceService>();
            var definitions = controlSources.EventControlSourcesDB.Data;
            var audioObject = SpawnTank().AudioObject();
            var lasting = controlSources.CreateAndAddControlSource(definitions.First(definition => definition.Duration == 5f), audioObject);
            controlSources.CreateAndAddControlSource(definitions.First(definition => definition.Duration == 3f), audioObject);
            controlSources.CreateAndAddControlSource(definitions.First(definition => definition.Duration == 3f), Vector3.zero);

            RunFrames(40);
            Assert.Equal(new[] { lasting }, controlSources.GetControlSources(new Collection<AudioParameterControlSource>()));
        }

        [Fact]
        public void TheControlSourceDebuggerListsAndDrawsTheSourcesOnEntities()
        {
            var tank = SpawnTank();
            RunFrame();
            var audioObject = tank.GetComponent<AudioViewComponent>().AudioObject;
            var controlSources = Get<AudioParameterControlSourceService>();
            controlSources.CreateAndAddControlSource(controlSources.EventControlSourcesDB.Data[2], audioObject);

            GUILayout.Click("Open Control Source List");
            GUILayout.Click("Open Control Source Windows");
            GUILayout.Click("Draw Circles at CS Locations");
            RunFrames(2);
            Assert.Contains(audioObject.AudioGameObject.name, GUILayout.Drawn);
            Assert.Single(Get<Carbon.Core.Unity.UnityDebugDraw>().DrawnDisks);
        }

        [Fact]
        public void TheGameStartMakesTheSessionsAudioEntitiesAndTheGameOverRemovesThem()
        {
            var session = Get<SessionAudioService>();
            Bootstrap.PresEventSystem.PostEvent(new GameStartEvent());
            RunFrame();
            var music = session.MusicEntity;
            Assert.True(music.IsAlive);
            Assert.True(music.GetComponent<AudioViewComponent>().ViewAttributes.UseMusicAudioObject);
            Assert.True(session.AmbienceEntity.IsAlive);
            session.PostEvent(kEngineLoop);
            Assert.Single(((AudioObject)music.GetComponent<AudioViewComponent>().AudioObject).PlayingEvents);

            Bootstrap.PresEventSystem.PostEvent(new GameOverEvent());
            RunFrame();
            Assert.False(music.IsAlive);
            Assert.True(session.MusicEntity.IsNull);
        }

        [Fact]
        public void TheMusicStimulusIsPostedAtItsRate()
        {
            mScene.GlobalAudio.MusicStimulusUpdateRate = Carbon.Core.Numerics.Q64.Real.Two;
            RunFrames(45);
            var posted = Get<StimulusResponseService>().PostedStimuli;
            Assert.Equal(2, posted.Count);
            Assert.All(posted, stimulus => Assert.Equal(SessionMusicProcessor.sMusicUpdateStimulus, stimulus.Stimulus));
        }
    }
}
