/*
 * Owns the session's ops presentation entity, created from
 * GlobalAudioAttributes.OpsEntityBlueprint. The game start and game over handlers, registered in
 * SetUp on the bound event system, do the work themselves. On game start the handler builds the
 * entity through the entity maker, or disables and re-enables it if one exists; on game over it
 * tears the entity down and clears the property. TearDown removes both listeners and tears the
 * entity down as well, and the class uses no audio service.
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
    public class SessionSpeechService : ISetUp, IUse<IEventSystem>, IUse<EntityMap<Sim, Pres>>, IUse<ICommandScheduler>, IUse<GlobalAudioAttributes>, IUse<IEntityMaker<Pres, PresCreationPayload>>, IUse<ISimController>
    {
        /// <summary>
        /// Anyone can read this, but only this class sets it; it is null before the first game
        /// start and after each game over.
        /// </summary>
        public Entity<Pres> OpsEntity { get; private set; }


        // Init
        IEventSystem mEventSystem = null;
        EntityMap<Sim, Pres> mEntityMapper;
        ICommandScheduler mCommandScheduler;
        GlobalAudioAttributes mGlobalAudioAttributes;
        IEntityMaker<Pres, PresCreationPayload> mEntityMaker;
        IEventReceiver mSimEventSystem;

        #region Event Builders
        /// <summary>
        /// The attributes and the entity maker must be bound. A second start without a game over in
        /// between reuses the entity by cycling it off and on.
        /// </summary>
        void OnGameStartEvent(GameStartEvent ev)
        {
            if (OpsEntity == null)
            {
                OpsEntity = mEntityMaker.SetUpEntity(mGlobalAudioAttributes.OpsEntityBlueprint, new PresCreationPayload(true, false));
            }
            else
            {
                OpsEntity.SetEnabled(false);
                OpsEntity.SetEnabled(true);
            }
        }

        /// <summary>
        /// Hands the current OpsEntity, whatever its value, to the entity maker and then clears it,
        /// so the next GameStartEvent builds a fresh entity.
        /// </summary>
        void OnGameOverEvent(GameOverEvent ev)
        {
            mEntityMaker.TearDownEntity(OpsEntity);
            OpsEntity = null;
        }

        #endregion

        // Services
        void ISetUp.SetUp()
        {
            mEventSystem.AddListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.AddListener<GameOverEvent>(OnGameOverEvent);
        }

        void ISetUp.TearDown()
        {
            mEventSystem.RemoveListener<GameStartEvent>(OnGameStartEvent);
            mEventSystem.RemoveListener<GameOverEvent>(OnGameOverEvent);

            // This is the same teardown as on game over, covering a service torn down while a game
            // is running.
            mEntityMaker.TearDownEntity(OpsEntity);
            OpsEntity = null;
        }
        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mEventSystem = service;
        }
        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            // Clears the field only if the held instance is the one being unbound.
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
