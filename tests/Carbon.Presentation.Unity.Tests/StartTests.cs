/*
 * Checks that startup ticks input once a frame, one mouse move each here, and that once the
 * bootstrap object is destroyed, a direct registry update no longer reaches it.
 */
using Carbon.Core.Services;
using UnityEngine;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class StartTests : PresentationTest
    {
        [Fact]
        public void TheStartComesUpTicksItsServicesEachFrameAndTearsThemDown()
        {
            var moves = 0;
            Input.MouseMove += position => ++moves;

            RunFrame();
            RunFrame();
            Assert.Equal(2, moves);

            var updateRegistry = Get<UpdateRegistry>();
            Object.Destroy(Bootstrap.gameObject);
            updateRegistry.Update();
            Assert.Equal(2, moves);
        }
    }
}
