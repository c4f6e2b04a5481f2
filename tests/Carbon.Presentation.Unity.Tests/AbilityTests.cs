using System.Linq;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Pathfinding;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Device = UnityEngine.Input;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class AbilityTests : PresentationTest
    {
        // A requirement that a caster engaging an enemy fails.
        private sealed class NotEngaging : RequirementBase
        {
            public override bool IsMet<T>(Entity<T> entity) { return !entity.HasComponent<EngagingComponent>(); }
        }

        private Entity<Pres> SpawnUnit(out Entity<Sim> simUnit, params AbilityObjectBase[] abilities)
        {
            var collection = new AbilityCollectionAttributes();
            foreach (var ability in abilities)
                collection.Abilities.Add(ability);
            var unit = Spawn(out simUnit, collection);
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityCollectionComponentAttachedEvent.GetEvent(simUnit));
            return unit;
        }

        private static AbilityCollection<AbilityView> Views(Entity<Pres> unit)
        {
            return unit.GetComponent<AbilityViewCollectionComponent>().AbilityViews;
        }

        private static AbilityResponse Respond(AbilityAttributes ability, string triggerEvent)
        {
            var response = new AbilityResponse();
            ability.TriggerEvents[triggerEvent] = new TriggerEvent();
            ability.TriggerEvents[triggerEvent].Responses.Add(response);
            return response;
        }

        [Fact]
        public void AUnitWithTwoAbilitiesGetsTwoViewsAndAToggleGetsItsPair()
        {
            var attack = new AbilityAttributes();
            var heal = new AbilityAttributes();
            var unit = SpawnUnit(out var simUnit, attack, heal);
            Assert.Equal(new[] { attack, heal }, Views(unit).Select(view => view.Attributes));
            Assert.Single(attack.Views);

            var siege = new AbilityAttributes();
            var mobile = new AbilityAttributes();
            var tank = SpawnUnit(out _, new ToggleAbilityAttributes { ToAbilityAttributes = siege, FromAbilityAttributes = mobile, CurrentAbilityAttributes = mobile });
            Assert.Equal(new[] { siege, mobile }, Views(tank).Select(view => view.Attributes));
            Assert.Same(Views(tank)[1], Views(tank)[0].ToggleToAbility);
            Assert.Same(Views(tank)[0], Views(tank)[1].ToggleToAbility);

            var repair = new AbilityAttributes();
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityCreatedEvent.GetEvent(repair, simUnit.ID));
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityRemovedEvent.GetEvent(attack, simUnit.ID));
            Assert.Equal(new[] { heal, repair }, Views(unit).Select(view => view.Attributes));
        }

        [Fact]
        public void StateTransitionsSetTheViewsStateCooldownAndAutocast()
        {
            var attack = new AbilityAttributes();
            var unit = SpawnUnit(out var simUnit, attack);
            var view = Views(unit)[0];

            void Transition(AbilityState state)
            {
                var from = attack.CurrentState;
                attack.CurrentState = state;
                Bootstrap.SimToPresEventSystem.Broadcast(GroupAbilityStateTransitionEvent.GetEvent(simUnit, attack, from));
            }

            Transition(new CooldownState { Duration = 5 });
            Assert.Equal(AbilityViewState.Unavailable, view.ViewState);
            Assert.Equal(5f, view.CurrentCooldownDuration);
            Transition(new ReadyState());
            Assert.Equal(AbilityViewState.Ready, view.ViewState);
            Assert.Equal(0f, view.CurrentCooldownDuration);

            attack.BlockReasons.Add(AbilityBlockReason.BLOCKED_INSUFFICIENT_HP);
            Transition(new BlockedState { Priority = AbilityBlockedPriority.Required });
            Assert.Equal(AbilityViewState.NotReadyHP, view.ViewState);
            attack.BlockReasons.Clear();
            Transition(new ReadyState());
            attack.BlockReasons.Add(AbilityBlockReason.BLOCKED_UI);
            Transition(new BlockedState { Priority = AbilityBlockedPriority.Optional });
            Assert.Equal(AbilityViewState.Ready, view.ViewState);

            attack.AutocastActive = true;
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityAutocastToggledEvent.GetEvent(simUnit, attack));
            Assert.True(view.AutocastActive);
        }

        [Fact]
        public void CastLifetimeSuspensionAndOrderEventsRunTheAbilitysResponses()
        {
            var attack = new AbilityAttributes();
            var onCast = Respond(attack, "ON_COMMAND_CAST");
            var onAdd = Respond(attack, "ON_ADD");
            var onInactive = Respond(attack, "ON_INACTIVE");
            var onOrder = Respond(attack, "Cast");
            var unit = SpawnUnit(out var simUnit, attack);

            Bootstrap.SimToPresEventSystem.Broadcast(AbilityCastedEvent.GetEvent(simUnit, attack));
            Assert.Equal(new[] { ((EntityHandle)unit, false) }, onCast.Executions);

            Bootstrap.SimToPresEventSystem.Broadcast(EntityLifetimeStageEvent<Pres>.GetEvent(unit, unit.ID, EntityLifetimeStage.BUILT));
            Assert.Equal(new[] { ((EntityHandle)unit, true) }, onAdd.Executions);
            Bootstrap.SimToPresEventSystem.Broadcast(EntitySuspensionStateChangedEvent<Pres>.GetEvent(unit, true));
            Assert.Single(onInactive.Executions);

            var order = new OrderStatus { DispatchFunction = CommandFunction.Cast, CommandConfig = new RawCasterConfig(OrderQueueOption.Clear, attack) };
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityOrderTransitionEvent.GetEvent(simUnit, OrderState.Queued, order));
            Assert.Single(onOrder.Executions);
            Bootstrap.SimToPresEventSystem.Broadcast(AbilityOrderTransitionEvent.GetEvent(simUnit, OrderState.Finished, order));
            Assert.Single(onOrder.Executions);
        }

        [Fact]
        public void ACasterFailingItsRequirementsIsFilteredOutItsViewShowsBlockedAndTheCommanderIsAlerted()
        {
            var attack = new AbilityAttributes { Requirements = new Reference<RequirementBase>[] { new NotEngaging() } };
            var onBlocked = Respond(attack, AbilityPresResponses.kCommandFilteredByBlocked);
            var blocked = SpawnUnit(out _, attack);
            blocked.AddComponent(EngagingComponent.Reserve());
            var ready = SpawnUnit(out _, attack);
            var commander = Spawn(out _);
            commander.AddComponent(new GeneralComponent { EventBroadcaster = Bootstrap.PresEventSystem });
            var alerts = new System.Collections.Generic.List<string>();
            Bootstrap.PresEventSystem.AddHandler<OnScreenAlertEvents>(ev => alerts.Add(ev.Title));

            var casters = new Collection<Entity<Pres>> { blocked, ready };
            var result = AbilityPresHelpers.FilterNonReadyCastersForAbility(attack, casters, commander, mScene.GameAttributes);
            Assert.Equal(FailureID.Blocked, result.ID);
            Assert.Equal(new[] { ready }, casters);
            Assert.Equal(AbilityViewState.Blocked, Views(blocked)[0].ViewState);
            Assert.Equal(new[] { "AbilityRequirementsCheckResult.Blocked" }, alerts);
            Assert.NotEmpty(onBlocked.Executions);
        }

        [Fact]
        public void ATargetIsFoundFromTheRaycastHitsTileOrObjectIfTheCommanderMayTargetIt()
        {
            var commander = Spawn(out _);
            var ownership = new Ownership();
            ownership.SelfAndAlliedMask.Teams.Add(1);
            commander.AddComponent(ownership);
            Entity<Pres> Unit(int team)
            {
                var unit = Spawn(out _, new InteractionViewAttributes());
                unit.AddComponent(SelectType.Entity);
                unit.AddComponent(new Ownership());
                unit.AddComponent(new Selectable());
                Bootstrap.EntitySystem.SetTeam(unit, team);
                return unit;
            }

            var ally = Unit(1);
            var collider = SceneTransform(ally).GetComponentInChildren<BoxCollider>().gameObject;
            Assert.True(AbilityPresHelpers.TryGetValidTargetEntityBasedOnRaycastHit(new Vector3(50f, 0f, 50f), collider, commander, out var target));
            Assert.Equal(ally, target.Entity);

            var enemy = Unit(2);
            Get<Carbon.Core.Map.RTSGameMap>().TileMap.SetTileContent(new Carbon.Core.Grid.GridCellID(3, 4), enemy);
            Assert.False(AbilityPresHelpers.TryGetValidTargetEntityBasedOnRaycastHit(new Vector3(3.5f, 0f, 4.5f), SceneTransform(enemy).GetComponentInChildren<BoxCollider>().gameObject, commander, out _));
            ownership.SelfAndAlliedMask.Teams.Add(2);
            Assert.True(AbilityPresHelpers.TryGetValidTargetEntityBasedOnRaycastHit(new Vector3(3.5f, 0f, 4.5f), new GameObject("Ground"), commander, out target));
            Assert.Equal(enemy, target.Entity);
        }

        private Collection<Entity<Pres>> SpawnCasters(params float[] xs)
        {
            var casters = new Collection<Entity<Pres>>();
            foreach (var x in xs)
            {
                var caster = Spawn(out _);
                caster.AddComponent(new Position(new Vector3(x, 0f, 0f), PositionType.XZ));
                casters.Add(caster);
            }
            return casters;
        }

        [Fact]
        public void AGroundAbilityIsCastByTheClosestCasterWithTheQueueOptionOfTheModifierKeys()
        {
            var casters = SpawnCasters(10f, 2f, 6f);
            var cast = new System.Collections.Generic.List<OutboundCommandEvents>();
            Bootstrap.PresEventSystem.AddHandler<OutboundCommandEvents>(ev => cast.Add(ev));

            var strike = new AbilityAttributes { CasterSelectionType = AbilityCasterSelectionType.Closest };
            Assert.True(AbilityPresHelpers.TryExecuteNoTargetAbility(strike, casters, Vector3.zero, Bootstrap.PresEventSystem));
            Assert.Equal(new EntityHandle[] { casters[0] }, cast[0].Entities);
            Assert.Equal(CommandFunction.Cast, cast[0].Function);

            Assert.Equal(OrderQueueOption.Clear, AbilityPresHelpers.GetAbilityQueueOption(Input));
            Device.SetKey(KeyCode.LeftShift, true);
            RunFrame();
            Assert.Equal(OrderQueueOption.Insert, AbilityPresHelpers.GetAbilityQueueOption(Input));
        }

        [Fact]
        public void AnInRangeAbilityOnAnEntityGoesToTheClosestCasterAndTheCastersInItsRange()
        {
            var casters = SpawnCasters(10f, 2f, 6f);
            var closest = casters[1];
            var inRange = new InRange<Pres>();
            inRange.Entities.Entities.AddRange(new EntityHandle[] { casters[0], casters[2] });
            closest.AddComponent(inRange);
            var enemy = Spawn(out _);
            var target = new Target<Pres>(new Position(Vector3.zero, PositionType.XZ), enemy, SelectType.Entity, new Ownership());

            var strike = new AbilityAttributes { CasterSelectionType = AbilityCasterSelectionType.InRange };
            var expected = new[] { casters[0], casters[2], closest };
            AbilityPresHelpers.FilterCastersByCasterSelectionType(strike, casters, target, Vector3.zero);
            Assert.Equal(expected, casters);
        }

        [Fact]
        public void ATargetIsInEdgeToEdgeRangeByTheRadiiOfBothTheCasterAndTheTarget()
        {
            var caster = Spawn(out _, new ShapeAttributes { ShapeRadius = 2f });
            var enemy = Spawn(out _, new ShapeAttributes { ShapeRadius = 2f });
            SceneTransform(enemy).position = new Vector3(10f, 0f, 0f);

            Assert.True(DistancePresChecks.EdgeToEdge.InRange2D(caster, Target<Pres>.Create(enemy), 6f));
            Assert.False(DistancePresChecks.EdgeToEdge.InRange2D(caster, Target<Pres>.Create(enemy), 5.5f));
        }

        [Fact]
        public void APositionIsBlockedWhereTheCollisionMapBlocksItsLayerOrOffTheMap()
        {
            var map = Get<Carbon.Core.Map.RTSGameMap>();
            map.CollisionMap[new Carbon.Core.Grid.GridCellID(5, 5)] = (byte)CollisionType.Units;
            var at = new Carbon.Core.Numerics.Q64.Vector2(Real.UnsafeFromFloat(5.5f), Real.UnsafeFromFloat(5.5f));
            Assert.True(AbilityPresHelpers.PositionIsBlocked(at, new Carbon.Core.Grid.GridRect(4, 4, 3, 3), PathfindingGridLayer.Props));
            Assert.False(AbilityPresHelpers.PositionIsBlocked(at, new Carbon.Core.Grid.GridRect(4, 4, 3, 3), PathfindingGridLayer.DeploySpots));
            Assert.False(AbilityPresHelpers.PositionIsBlocked(at, new Carbon.Core.Grid.GridRect(6, 6, 3, 3), PathfindingGridLayer.Props));
            Assert.True(AbilityPresHelpers.PositionIsBlocked(at, new Carbon.Core.Grid.GridRect(98, 0, 4, 1), PathfindingGridLayer.Props));
        }
    }
}
