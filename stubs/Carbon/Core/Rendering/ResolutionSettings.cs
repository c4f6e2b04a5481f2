// Stand-in for the Carbon engine's resolution settings (Carbon.Core.Rendering): changing the resolution resizes the
// screen and raises ResolutionChanged.
using System;
using UnityEngine;

namespace Carbon.Core.Rendering
{
    public interface IResolutionSettings
    {
        event Action ResolutionChanged;
    }

    public sealed class ResolutionSettings : IResolutionSettings
    {
        public event Action ResolutionChanged;

        public void SetResolution(int width, int height)
        {
            Screen.SetResolution(width, height, true);
            ResolutionChanged?.Invoke();
        }
    }
}
