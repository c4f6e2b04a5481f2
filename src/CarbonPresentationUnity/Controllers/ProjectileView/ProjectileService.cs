using Carbon.Core.Entities;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The presentation's manager of projectiles: it finds the web or laser view of a projectile entity.
    /// </summary>
    public sealed class ProjectileService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetView(Entity<Pres> entity, out ProjectileWebView view)
        {
            var projectile = entity.GetComponent<ProjectileViewComponent>();
            view = projectile != null ? projectile.Projectile.GetComponent<ProjectileWebView>() : null;
            return view != null;
        }
    }
}
