using System;
using Carbon.Presentation.Unity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Carbon.Presentation.Unity.Tests
{
    /// <summary>
    /// Starts the presentation as the example does, on a fresh stand-in scene, and shuts the scene down after the test.
    /// </summary>
    public abstract class PresentationTest : IDisposable
    {
        protected const float kFrameTime = 0.1f;
        protected const float kAtRestTimeout = 0.45f;

        protected readonly PresentationBootstrap mBootstrap;

        protected PresentationTest()
        {
            var inputServiceSettings = new InputServiceSettings();
            SerializedFields.Set(inputServiceSettings, "m_AtRestTimeoutInSeconds", kAtRestTimeout);

            var presentation = new GameObject("Presentation");
            presentation.SetActive(false);
            mBootstrap = presentation.AddComponent<PresentationBootstrap>();
            SerializedFields.Set(mBootstrap, "m_InputServiceSettings", inputServiceSettings);
            presentation.SetActive(true);
        }

        protected InputService Input
        {
            get { return mBootstrap.Services.Get<InputService>(); }
        }

        protected static void RunFrame()
        {
            PlayerLoop.RunFrame(kFrameTime);
        }

        public void Dispose()
        {
            PlayerLoop.Shutdown();
        }
    }
}
