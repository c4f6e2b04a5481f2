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

        public readonly Collection<BoundFXAttribute> ActiveFX = new Collection<BoundFXAttribute>(kExpectedPassiveFXCount);
        public FXViewAttributes Attributes { get; private set; }
        
        public int CurrentFXIndex;

        public const int kExpectedPassiveFXCount = 5;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PassiveFXComponent Reserve(FXViewAttributes attributes)
        {
            PassiveFXComponent component = Reserve();
            component.Attributes = attributes;
            return component;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            ActiveFX.Clear();
            CurrentFXIndex = kDefaultPassiveFXIndex;
            Attributes = default;
        }
    }
}
