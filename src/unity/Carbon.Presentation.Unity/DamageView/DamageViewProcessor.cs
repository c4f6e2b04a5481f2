/*
 * Turns health changes from the simulation into damage effects on presentation entities.
 * TransactionAppliedEventHandler keeps only attribute-applied transactions for entities carrying a
 * DamageViewComponent and a health attribute, turns health before and after the change into damage
 * fractions, and passes them to UpdateDamageTier. That method spawns smoke FX once the damage
 * threshold from GameAttributes is reached and fire FX past the middle of the remaining range,
 * each once per component through its flags, with a one-shot sound per tier and a notification
 * sound at each attached physical FX.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Presentation.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class DamageViewProcessor : PresentationProcessor, IUse<AudioViewController>, IUse<IFXSpawnerService>, IUse<ITeamColors>
    {
        private readonly CarbonFXSpawner mFXSpawner;
        private readonly GameAttributes mGameAttributes;
        private readonly EntityMap<Sim, Pres> mEntityMapper;
        private readonly ICommandScheduler mCommandScheduler;
        private IFXSpawnerService mFxSpawnerService;
        private ITeamColors mTeamColors;
        private AudioViewController mAudioViewController;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DamageViewProcessor(EntityMap<Sim, Pres> entityMapper, GameAttributes gameAttributes, ICommandScheduler commandScheduler, CarbonFXSpawner fxSpawner)
        {
            mEntityMapper = entityMapper;
            mGameAttributes = gameAttributes;
            mCommandScheduler = commandScheduler;
            mFXSpawner = fxSpawner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.AddHandlers(TransactionAppliedEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.RemoveHandlers(TransactionAppliedEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransactionAppliedEventHandler(TransactionAppliedEvent ev)
        {
            // Cast yields null for transactions that are not attribute applications, and those are
            // ignored.
            var attributeAppliedEvent = ev.Cast<AttributeAppliedEvent>();

            if (attributeAppliedEvent == null)
            {
                return;
            }

            var presEntity = mEntityMapper.GetPresEntity(attributeAppliedEvent.SimEntity);

            // Entities without a damage view or a readable health attribute produce no effects.
            if (!presEntity.TryGetComponent(out DamageViewComponent damageView)
                || !presEntity.TryGetReadableAttribute(ModelAttributes.Health, out HealthComponent healthComponent))
            {
                return;
            }

            var lastHealth = healthComponent.Health;
            var lastMaxHealth = healthComponent.MaxHealth;
            // The delta is added to the current health to get health after the transaction; health
            // 80, max 100 and delta -30 give 50, so damage goes from 0.2 to 0.5.
            var healthPostTransaction = healthComponent.Health + attributeAppliedEvent.AdjustedAttributeChangedEvent.Delta;
            var lastDamagePercentage = 1f - lastHealth / lastMaxHealth;
            var currentDamagePercentage = 1f - healthPostTransaction / lastMaxHealth;

            UpdateDamageTier(presEntity, damageView, lastDamagePercentage, currentDamagePercentage,
                mGameAttributes.DamageViewHealthThresholdPercentage.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDamageTier(Entity<Pres> presEntity, DamageViewComponent damageView,
            float lastDamagePercentage, float currentDamagePercentage, float damageThresholdPercentage)
        {
            // Start emitting effects from threshold
            if (currentDamagePercentage < damageThresholdPercentage)
            {
                return;
            }

            var damageTierChanged = false;
            var lowSmokeFXBindings = mGameAttributes.DamageViewLowSmokeColorFXBindings;
            var highSmokeFXBindings = mGameAttributes.DamageViewHighSmokeColorFXBindings;

            // The flag makes smoke spawn only once per component; nothing here clears it, so later
            // healing below the threshold leaves the effects in place.
            if (!damageView.SmokeThresholdReached)
            {
                mFxSpawnerService.TrySpawnBoundFX(presEntity, lowSmokeFXBindings);
                mFxSpawnerService.TrySpawnBoundFX(presEntity, highSmokeFXBindings);

                damageTierChanged = true;
                damageView.SmokeThresholdReached = true;

                // The damage sound plays once, at the entity's position, together with the first
                // smoke spawn.
                mAudioViewController.TryRequestOneShotSFX(Audio.Unity.HexAudioEvents.EntityDamaged, presEntity.GetPosition(), new AudioEventHandle());
            }

            // Emit Fire FX at 50% damage
            var damage = (currentDamagePercentage - damageThresholdPercentage) /
                (1.0f - damageThresholdPercentage);

            // damage rescales the range above the threshold to 0..1, so fire starts halfway
            // between threshold and full damage rather than at 50% total damage: with threshold
            // 0.4, current 0.7 gives 0.5 (no fire) and 0.8 gives 0.667 (fire).
            if (damage > 0.5f && !damageView.FireThresholdReached)
            {
                mFxSpawnerService.TrySpawnBoundFX(presEntity, mGameAttributes.DamageViewFireBasicFXBinding);
                mFxSpawnerService.TrySpawnBoundFX(presEntity, mGameAttributes.DamageViewFireIntenseFXBinding);
                mFxSpawnerService.TrySpawnBoundFX(presEntity, mGameAttributes.DamageViewFireIntensePhysicalAndSmokeFXBinding);

                damageTierChanged = true;
                damageView.FireThresholdReached = true;

                mAudioViewController.TryRequestOneShotSFX(Audio.Unity.HexAudioEvents.EntityFireStart,
                    presEntity.GetPosition(), new AudioEventHandle());
            }

            // Everything below runs only for the transaction that crossed a tier.
            if (!damageTierChanged)
            {
                return;
            }

            // Pick an SFX color based on the thresholds reached
            uint soundRTPC;

            if (!damageView.SmokeThresholdReached)
            {
                soundRTPC = 0;
            }
            else if (!damageView.FireThresholdReached)
            {
                soundRTPC = 1;
            }
            else
            {
                soundRTPC = 2;
            }

            // Apply effect for the pres entity and any attached entities
            var outOfRangeVolume = mGameAttributes.DamageViewOutOfRangeVolume;
            var nearRange = mGameAttributes.NearRange;
            var farRange = mGameAttributes.FarRange;

            // Entities without an attached FX clump, or whose clump has no physical FX list, stop
            // here.
            var physicalFX = presEntity.GetReadableAttribute(PresAttributes.AttachedFXClump)?.PhysicalFXs;

            if (physicalFX == null)
            {
                return;
            }

            foreach (var childFX in physicalFX)
            {
                // Each physical FX names the simulation entity it is attached to; children without
                // a valid presentation entity are skipped.
                var childPresEntity = mEntityMapper.GetPresEntity(childFX.AttachedToEntity);

                if (!childPresEntity.IsValid)
                {
                    continue;
                }

                // One notification sound per valid child, positioned at that child.
                mAudioViewController
                    .TryRequestOneShotSFX(Audio.Unity.HexAudioEvents.UI_MAIN_SCREEN_ATTACK_NOTIFICATION,
                        childPresEntity.GetPosition(), new AudioEventHandle());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Bind(AudioViewController service) => mAudioViewController = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Unbind(AudioViewController service) => mAudioViewController = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ITeamColors>.Bind(ITeamColors service) => mTeamColors = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ITeamColors>.Unbind(ITeamColors service) => mTeamColors = null;

        /// <summary>
        /// UpdateDamageTier calls the FX spawner and audio services without null checks, so both
        /// must stay bound while handlers are attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Bind(IFXSpawnerService service) => mFxSpawnerService = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service) => mFxSpawnerService = null;
    }
}
