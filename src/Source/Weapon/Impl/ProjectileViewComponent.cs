/*
 * Presentation-side projectile component that also carries view attributes. The two-argument
 * Reserve gets a pooled component through the base Reserve and then adds the view attributes. On
 * release to the pool, the view attributes are cleared before the base release runs.
 */
using System.Runtime.CompilerServices;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine.Assertions;

namespace Carbon.Presentation.Unity
{
    public sealed class ProjectileViewComponent : ProjectileComponentBase<Pres, ProjectileViewComponent, WeaponViewProxy>
    {
        private Presentation.Unity.Data.ProjectileViewAttributes mViewAttributes;

        public Presentation.Unity.Data.ProjectileViewAttributes ViewAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mViewAttributes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mViewAttributes = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProjectileViewComponent Reserve(ProjectileAttributes attributes, Presentation.Unity.Data.ProjectileViewAttributes viewAttributes)
        {
            ProjectileViewComponent projectileViewComponent = ProjectileViewComponent.Reserve(attributes);
            projectileViewComponent.ViewAttributes = viewAttributes;
            return projectileViewComponent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Cleared so a reused component does not keep the previous projectile's view
            // attributes.
            this.ViewAttributes = null;
            base.OnPoolObjectReleased();
        }
    }
}
