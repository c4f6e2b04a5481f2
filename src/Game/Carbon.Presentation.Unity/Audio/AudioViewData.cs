using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A view bound to a place in the world.
    /// </summary>
    public interface IBindableView
    {
        Vector3 Position { get; }
    }

    /// <summary>
    /// The audio's view data of an entity: how far its audio parameters attenuate it (0: muted), and where it is.
    /// </summary>
    public sealed class AudioViewData : ViewData, IBindableView
    {
        public float CurrentAudioParameterAttenuation = 1f;

        public Entity<Pres> Entity { get; set; }

        public Vector3 Position => Entity.GetPosition();
    }
}
