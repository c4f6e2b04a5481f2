/*
 * Owns the session's music and ambience presentation entities and ties their lifetime to game
 * start and game over events. SetUp registers listeners on the bound event system, so that service
 * must be bound first. GameStartEvent calls StartGame, which builds each missing entity from its
 * GlobalAudioAttributes blueprint through the entity maker. GameOverEvent calls StopGame, which
 * tears both entities down and clears them. PostEvent and StopEvent send Wwise events to the audio
 * service with the music entity as the target, and most Unbind methods clear their field only when
 * handed the instance they hold.
 */
using UnityEngine;

using Carbon.Core.Events;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Simulation;

using Carbon.Core.Services;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity
{
    public class SessionAudioService : ISetUp, IUse<IAudioService>, IUse<IEventSystem>, IUse<EntityMap<Sim, Pres>>, IUse<ICommandScheduler>, IUse<GlobalAudioAttributes>, IUse<AudioViewController>, IUse<IEntityMaker<Pres, PresCreationPayload>>, IUse<ISimController>
    {
        /// <summary>
        /// This is null until StartGame creates it and again after StopGame, so outside a running
        /// game PostEvent and StopEvent hand the audio service a null entity.
        /// </summary>
        Entity<Pres> mMusicEntity;


        // Services
        IAudioService mAudioService = null;
        IEventSystem mEventSystem = null;
        EntityMap<Sim, Pres> mEntityMapper;
        ICommandScheduler mCommandScheduler;
        GlobalAudioAttributes mGlobalAudioAttributes;
        AudioViewController mAudioViewController;
        IEntityMaker<Pres, PresCreationPayload> mEntityMaker;
        public Entity<Pres> AmbienceEntity { get; private set; }
        public Entity<Pres> MusicEntity => mMusicEntity;
        IEventReceiver mSimEventSystem;


        /// <summary>
        /// Does nothing while no audio service is bound; otherwise it posts the event on the music
        /// entity, never on the ambience entity.
        /// </summary>
        public void PostEvent(WwiseShortID eventID)
        {
            if (mAudioService == null)
                return;

            mAudioService.PostEvent(eventID, mMusicEntity);
        }

        public void StopEvent(WwiseShortID eventID)
        {
            if (mAudioService == null)
                return;

            mAudioService.StopEvent(eventID, mMusicEntity);
        }


        /// <summary>
        /// Repeated calls create nothing new: an entity that already exists is disabled and
        /// re-enabled in place. An entity whose creation failed earlier because its blueprint was
        /// null is tried again. The attributes and the entity maker must both be bound, as both are
        /// dereferenced here.
        /// </summary>
        public void StartGame()
        {
            // Music Entity
            {
                if (mMusicEntity == null)
                    mMusicEntity = SetupEntity(mGlobalAudioAttributes.MusicEntityBlueprint, "Music");
                else
                {
                    // Cycling the entity off and then on reuses it rather than building a second
                    // one over it.
                    mMusicEntity.SetEnabled(false);
                    mMusicEntity.SetEnabled(true);
                }
            }

            // Ambience entity
            if (AmbienceEntity == null)
                AmbienceEntity = SetupEntity(mGlobalAudioAttributes.AmbienceEntityBlueprint, "Ambience");
            else
            {
                AmbienceEntity.SetEnabled(false);
                AmbienceEntity.SetEnabled(true);
            }
        }
        /// <summary>
        /// When the blueprint is missing, this logs the blueprintType label and returns null; the
        /// caller stores that null, so the entity stays absent until a later StartGame. Otherwise
        /// the entity maker builds the entity with the same PresCreationPayload(true, false)
        /// arguments the NIS and speech services use.
        /// </summary>
        Entity<Pres> SetupEntity(EntityBlueprint blueprint, string blueprintType)
        {
            if (blueprint == null)
            {
                Debug.LogError($"SessionAudioService blueprint is null for {blueprintType}!");
                return null;
            }

            return mEntityMaker.SetUpEntity(blueprint, new PresCreationPayload(true, false));
        }
        /// <summary>
        /// Each entity is torn down only if present and its field is cleared afterwards, so a
        /// second call does nothing, for example GameOverEvent followed by TearDown.
        /// </summary>
        public void StopGame()
        {
            if (mMusicEntity != null)
            {
                mEntityMaker.TearDownEntity(mMusicEntity);
                mMusicEntity = null;
            }

            if (AmbienceEntity != null)
            {
                mEntityMaker.TearDownEntity(AmbienceEntity);
                AmbienceEntity = null;
            }
        }

        #region Event Builders

        void OnGameStartEvent(GameStartEvent ev)
        {
            StartGame();
        }

        void OnGameOverEvent(GameOverEvent ev)
        {
            StopGame();
        }
        #endregion


        // Services
        void ISetUp.SetUp()
        {
            // mEventSystem must already be bound here, as it is dereferenced without a check.
            mEventSystem.AddListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.AddListener<GameOverEvent>(OnGameOverEvent);
        }

        void ISetUp.TearDown()
        {
            mEventSystem.RemoveListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.RemoveListener<GameOverEvent>(OnGameOverEvent);

            // Releases any entities still alive when the service goes away without a
            // GameOverEvent.
            StopGame();
        }

        void IUse<IAudioService>.Bind(IAudioService service)
        {
            mAudioService = service;
        }
        /// <summary>
        /// Clears the field only if the instance being unbound is the one held, so unbinding an old
        /// service after a new one was bound keeps the new one.
        /// </summary>
        void IUse<IAudioService>.Unbind(IAudioService service)
        {
            if (mAudioService == service)
            {
                mAudioService = null;
            }
        }
        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mEventSystem = service;
        }
        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            if (mEventSystem == service)
            {
                mEventSystem = null;
            }
        }
        void IUse<EntityMap<Sim, Pres>>.Bind(EntityMap<Sim, Pres> service)
        {
            mEntityMapper = service;
        }
        void IUse<EntityMap<Sim, Pres>>.Unbind(EntityMap<Sim, Pres> service)
        {
            if (mEntityMapper == service)
            {
                mEntityMapper = null;
            }
        }
        void IUse<ICommandScheduler>.Bind(ICommandScheduler service)
        {
            mCommandScheduler = service;
        }
        void IUse<ICommandScheduler>.Unbind(ICommandScheduler service)
        {
            if (mCommandScheduler == service)
            {
                mCommandScheduler = null;
            }
        }
        void IUse<GlobalAudioAttributes>.Bind(GlobalAudioAttributes service)
        {
            mGlobalAudioAttributes = service;
        }
        void IUse<GlobalAudioAttributes>.Unbind(GlobalAudioAttributes service)
        {
            if (mGlobalAudioAttributes == service)
            {
                mGlobalAudioAttributes = null;
            }
        }
        void IUse<AudioViewController>.Bind(AudioViewController service)
        {
            mAudioViewController = service;
        }
        void IUse<AudioViewController>.Unbind(AudioViewController service)
        {
            if (mAudioViewController == service)
            {
                mAudioViewController = null;
            }
        }
        void IUse<IEntityMaker<Pres, PresCreationPayload>>.Bind(IEntityMaker<Pres, PresCreationPayload> service)
        {
            mEntityMaker = service;
        }
        void IUse<IEntityMaker<Pres, PresCreationPayload>>.Unbind(IEntityMaker<Pres, PresCreationPayload> service)
        {
            if (mEntityMaker == service)
            {
                mEntityMaker = null;
            }
        }
        void IUse<ISimController>.Bind(ISimController service)
        {
            mSimEventSystem = service.EventSystem;
        }
        void IUse<ISimController>.Unbind(ISimController service)
        {
            mSimEventSystem = null;
        }
    }
}
