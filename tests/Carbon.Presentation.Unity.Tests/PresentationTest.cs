using System;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Carbon.Presentation.Unity.Tests
{
    /// <summary>
    /// Loads the example's scene, which starts the presentation, and shuts the scene down after the test.
    /// </summary>
    public abstract class PresentationTest : IDisposable
    {
        protected const float kFrameTime = 0.1f;

        protected readonly Scene mScene = Scene.Load();

        protected PresentationBootstrap Bootstrap
        {
            get { return mScene.Bootstrap; }
        }

        protected InputService Input
        {
            get { return Bootstrap.Services.Get<InputService>(); }
        }

        protected T Get<T>()
        {
            return Bootstrap.Services.Get<T>();
        }

        protected static void RunFrame()
        {
            PlayerLoop.RunFrame(kFrameTime);
        }

        protected static void RunFrames(int count)
        {
            for (var i = 0; i < count; ++i)
                RunFrame();
        }

        public void Dispose()
        {
            PlayerLoop.Shutdown();
        }
    }
}
