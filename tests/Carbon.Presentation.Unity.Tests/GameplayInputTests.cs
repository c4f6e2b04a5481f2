/*
 * Sets the mouse position through Device, runs frames, then reads the gameplay service's world
 * point, hovered entity and UI state. The last test broadcasts ability targeting events and checks
 * the service's mode and the cursor kept in the pointer's event data.
 */
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Device = UnityEngine.Input;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class GameplayInputTests : PresentationTest
    {
        private GameplayInputService Gameplay
        {
            get { return Get<GameplayInputService>(); }
        }

        [Fact]
        public void ThePointerFindsTheWorldPointAndTheEntityUnderIt()
        {
            var entity = Spawn(out _, new InteractionViewAttributes());
            SceneTransform(entity).position = new Vector3(0f, 1f, 0f);
            // A 2-unit box on an entity at height 1; the hit expected below is at height 1 and z
            // -1, half the box's size from the entity.
            SceneTransform(entity).GetComponentInChildren<BoxCollider>().size = new Vector3(2f, 2f, 2f);

            Device.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
            RunFrames(2);
            var worldPosition = Gameplay.GetCurrentWorldPosition();
            Assert.Equal(1f, worldPosition.y, 2);
            Assert.Equal(-1f, worldPosition.z, 2);
            Assert.Equal(entity, Gameplay.DetermineHoveredEntity(Entity<Pres>.Null));

            // Lower on the screen the ray misses the box, so the world point drops to height 0 and
            // no entity is hovered.
            Device.SetMousePosition(new Vector3(Screen.width / 2f, 100f, 0f));
            RunFrame();
            Assert.Equal(0f, Gameplay.GetCurrentWorldPosition().y, 2);
            Assert.True(Gameplay.DetermineHoveredEntity(Entity<Pres>.Null).IsNull);
            Assert.False(Gameplay.IsOverUI);
        }

        [Fact]
        public void TheTacticalMapIsUIAndBlockingMenusAreMenus()
        {
            Device.SetMousePosition(new Vector3(1600f, 100f, 0f));
            RunFrames(2);
            Assert.True(Gameplay.IsOverUI);

            var menu = new object();
            // The blocking object is the key: setting false for the same object leaves no menu
            // open.
            Gameplay.SetMenuBlockingObject(menu, true);
            Assert.True(Gameplay.InMenu);
            Gameplay.SetMenuBlockingObject(menu, false);
            Assert.False(Gameplay.InMenu);
        }

        [Fact]
        public void AbilityTargetingShowsItsCursorUntilItEnds()
        {
            var commander = Bootstrap.EntitySystem.CreateEntity();
            var ability = new AbilityAttributes();
            var pointer = Bootstrap.PresEventSystem.EventData(InputService.kKeyboardMouseCursorID);
            pointer.mAbilityTargetingClientData.CursorType = eMouseCursor.Targeting;

            // Entering targeting copies the cursor type set above into the pointer's cursor and
            // turns on global visibility; the exit event returns the cursor to Default.
            Bootstrap.PresEventSystem.Broadcast(AbilityTargetingEnteredEvent.GetEvent(commander, ability, null));
            Assert.True(Gameplay.InAbilityTargetingMode);
            Assert.Equal(eMouseCursor.Targeting, pointer.Cursor);
            Assert.True(Get<ISimController>().Visibility.GlobalVisibility);

            Bootstrap.PresEventSystem.Broadcast(AbilityTargetingExitedEvent.GetEvent(commander, ability, null));
            Assert.False(Gameplay.InAbilityTargetingMode);
            Assert.Equal(eMouseCursor.Default, pointer.Cursor);
        }
    }
}
