/*
 * Owns the session's NIS presentation entity and ties it to game start and game over events,
 * following the same pattern as SessionAudioService. SetUp registers GameStartEvent and
 * GameOverEvent listeners on the bound event system. StartGame creates the entity from the NIS
 * blueprint in GlobalAudioAttributes or re-enables it if it exists, and StopGame and TearDown tear
 * it down. PostEvent and StopEvent target Wwise events at the NIS entity through the audio
 * service, while StopAll acts on the audio service as a whole.
 */
using UnityEngine;

using Carbon.Core.Events;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Simulation;
using Carbon.Presentation.Speech;

using Carbon.Core.Entities;
using Carbon.Core.Services;

namespace Carbon.Presentation.Unity
{
    public class SessionNISService : ISetUp, IUse<IAudioService>, IUse<IEventSystem>, IUse<EntityMap<Sim, Pres>>, IUse<ICommandScheduler>, IUse<GlobalAudioAttributes>, IUse<AudioViewController>, IUse<IEntityMaker<Pres, PresCreationPayload>>, IUse<ISimController>
    {
        /// <summary>
        /// StartGame sets this and StopGame clears it; while it is null, PostEvent and StopEvent
        /// pass null as the target.
        /// </summary>
        Entity<Pres> mNISEntity;
        public void PostEvent(WwiseShortID eventID)
        {
            if (mAudioService == null)
                return;

            mAudioService.PostEvent(eventID, mNISEntity);
        }

        public void StopEvent(WwiseShortID eventID)
        {
            if (mAudioService == null)
                return;

            mAudioService.StopEvent(eventID, mNISEntity);
        }
        /// <summary>
        /// Unlike PostEvent and StopEvent, this passes no entity, so the stop is not limited to the
        /// NIS entity. It does nothing while no audio service is bound.
        /// </summary>
        public void StopAll()
        {
            if (mAudioService == null)
                return;

            // Stop all events that have a stop action
            mAudioService.StopAllWithAction(WwiseActionAttributes.WiseActionType.Stop);
        }

        // Init
        IAudioService mAudioService = null;
        IEventSystem mEventSystem = null;
        EntityMap<Sim, Pres> mEntityMapper;
        ICommandScheduler mCommandScheduler;
        GlobalAudioAttributes mGlobalAudioAttributes;
        AudioViewController mAudioViewController;
        IEntityMaker<Pres, PresCreationPayload> mEntityMaker;
        IEventReceiver mSimEventSystem;


        /// <summary>
        /// The blueprint reference goes straight to the entity maker, with no null test or log as
        /// in SessionAudioService. mGlobalAudioAttributes and mEntityMaker must both be bound.
        /// </summary>
        public void StartGame()
        {
            if (mNISEntity == null)
                mNISEntity = mEntityMaker.SetUpEntity(mGlobalAudioAttributes.NISEntityBlueprint, new PresCreationPayload(true, false));
            else
            {
                // An existing entity is cycled disabled then enabled in place instead of being
                // rebuilt.
                mNISEntity.SetEnabled(false);
                mNISEntity.SetEnabled(true);
            }
        }
        public void StopGame()
        {
            // The null test means that calling this twice, as GameOverEvent followed by TearDown
            // does, tears the entity down only once.
            if (mNISEntity != null)
            {
                mEntityMaker.TearDownEntity(mNISEntity);
                mNISEntity = null;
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
            // mEventSystem must be bound before SetUp, as it is used without a check.
            mEventSystem.AddListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.AddListener<GameOverEvent>(OnGameOverEvent);
        }

        void ISetUp.TearDown()
        {
            mEventSystem.RemoveListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.RemoveListener<GameOverEvent>(OnGameOverEvent);

            StopGame();
        }
        void IUse<IAudioService>.Bind(IAudioService service) 
        {
            mAudioService = service;
        }
        /// <summary>
        /// Clears the field only when the same instance is unbound, so a replacement bound in the
        /// meantime is kept.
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
        /// <summary>
        /// Clears the stored event receiver whatever instance is passed in, unlike the other Unbind
        /// methods.
        /// </summary>
        void IUse<ISimController>.Unbind(ISimController service)
        {
            mSimEventSystem = null;
        }
    }
}
