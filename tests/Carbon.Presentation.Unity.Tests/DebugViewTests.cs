/*
 * Drives the debug views through the GUI stubs. One frame draws four textures, and the first sits
 * at (96, 54) with width 1728. Clicking the profiler view's buttons then starts and ends logging
 * for a profiler registered with the logger service.
 */
using System;
using Carbon.Core.Utility.Profiler;
using UnityEngine;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class DebugViewTests : PresentationTest
    {
        [Fact]
        public void TheDebugViewsDrawAndTheProfilerViewStartsAndEndsLogging()
        {
            var profiler = new CarbonProfilerBase("Frame");
            var logging = Get<CarbonProfilerLoggerService>();
            logging.AddProfiler(profiler);

            RunFrame();
            Assert.Equal(4, GUI.DrawnTextures.Count);
            var top = GUI.DrawnTextures[0].Key;
            Assert.Equal(96f, top.x, 3);
            Assert.Equal(54f, top.y, 3);
            Assert.Equal(1728f, top.width, 3);

            // The button label breaks across lines, so the click text must contain
            // Environment.NewLine.
            GUILayout.Click($"Log{Environment.NewLine}All");
            RunFrame();
            Assert.True(logging.IsLogging(profiler));

            // An extra frame runs so the view redraws with its End Logging All button before that
            // button is clicked.
            RunFrame();
            Assert.Contains("End Logging All", GUILayout.Drawn);
            GUILayout.Click("End Logging All");
            RunFrame();
            Assert.False(logging.IsLogging(profiler));
        }
    }
}
