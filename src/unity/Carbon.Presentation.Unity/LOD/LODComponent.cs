/*
 * Pooled presentation component holding an LOD group token; when it returns to the pool the token
 * is hidden, reset, stripped of its LOD-changed callback and dropped, so a reused component starts
 * with none.
 */
using Carbon.Core.Unity;
using Carbon.Simulation;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public sealed class LODComponent : PooledComponentBase<Pres, LODComponent>
    {
        public LODGroupController.LODGroupToken LODToken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            if (LODToken != null)
            {
                LODToken.Visible = false;
                LODToken.Reset();
                LODToken.LODChangedCallback = null;
                LODToken = null;
            }
        }
    }
}
