/*
 * Pooled component that tracks passive FX for one set of FXViewAttributes. Reserve records the
 * attributes, wraps them in a one-element AllAttributes array, and maps them to CurrentFXIndex,
 * which is −1 on a fresh or released instance. The three collections are readonly and are cleared
 * rather than reallocated on release, so a pooled instance reuses their storage.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    public sealed class PassiveFXComponent : PooledComponentBase<Pres, PassiveFXComponent>
    {
        public const int kDefaultPassiveFXIndex = -1;

        /// <summary>
        /// Both collections are created with room for kExpectedPassiveFXCount (5) entries.
        /// </summary>
        public readonly Collection<BoundFXAttribute> ActiveFX = new Collection<BoundFXAttribute>(kExpectedPassiveFXCount);
        public readonly Collection<PassiveFXElement> PassiveFXElements = new Collection<PassiveFXElement>(kExpectedPassiveFXCount);
        public readonly Dictionary<FXViewAttributes, int> BindingIndices = new Dictionary<FXViewAttributes, int>();
        public FXViewAttributes Attributes { get; private set; }
        public FXViewAttributes[] AllAttributes { get; private set; }
        
        public int CurrentFXIndex = kDefaultPassiveFXIndex;

        public const int kExpectedPassiveFXCount = 5;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PassiveFXComponent Reserve(FXViewAttributes attributes)
        {
            PassiveFXComponent component = Reserve();
            component.Attributes = attributes;
            component.AllAttributes = new[] { attributes };
            // The stored index is the current one, −1 unless CurrentFXIndex was changed before
            // Reserve returned.
            component.BindingIndices[attributes] = component.CurrentFXIndex;
            return component;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Collection<PassiveFXElement> GetPassiveFXElements(FXViewAttributes attributes)
        {
            // The attributes argument is not read; the single shared collection is returned for
            // any key.
            return PassiveFXElements;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Clears contents and resets the index to −1 so the next Reserve starts from the
            // default state.
            ActiveFX.Clear();
            CurrentFXIndex = kDefaultPassiveFXIndex;
            Attributes = default;
            PassiveFXElements.Clear();
            BindingIndices.Clear();
            AllAttributes = default;
        }
    }
}
