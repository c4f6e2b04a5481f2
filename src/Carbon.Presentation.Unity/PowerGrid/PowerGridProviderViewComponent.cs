/*
 * A pooled presentation component that holds a power grid provider's radius, decal colour and
 * decal texture. Reserve takes an instance from the pool and fills in all three values.
 * OnPoolObjectReleased resets them, so a reused instance starts from default values.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class PowerGridProviderViewComponent : PooledComponentBase<Pres, PowerGridProviderViewComponent>
    {
        private int mRadius;
        private Color mDecalColour;
        private Texture2D mGridDecalTexture;

        public int Radius { [MethodImpl(MethodImplOptions.NoInlining)] get => mRadius; [MethodImpl(MethodImplOptions.NoInlining)] private set => mRadius = value; }
        public Color DecalColour { [MethodImpl(MethodImplOptions.NoInlining)] get => mDecalColour; [MethodImpl(MethodImplOptions.NoInlining)] private set => mDecalColour = value; }
        public Texture2D GridDecalTexture { [MethodImpl(MethodImplOptions.NoInlining)] get => mGridDecalTexture; [MethodImpl(MethodImplOptions.NoInlining)] private set => mGridDecalTexture = value; }

        /// <summary>
        /// The setters are private, so within this class the values are set only through Reserve
        /// and reset on release.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PowerGridProviderViewComponent Reserve(int radius, Color decalColour, Texture2D gridDecalTexture)
        {
            PowerGridProviderViewComponent visualiser = GetFromPool();

            visualiser.Radius = radius;
            visualiser.DecalColour = decalColour;
            visualiser.GridDecalTexture = gridDecalTexture;

            return visualiser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            Radius = 0;
            DecalColour = default(Color);
            GridDecalTexture = null;
        }
    }
}
