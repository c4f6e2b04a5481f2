/*
 * Gives a presentation entity its projectile view. It requires ProjectileAttributes as the passed
 * element and ProjectileViewAttributes in the blueprint. It reserves a ProjectileViewComponent
 * with both and attaches it to the entity. It then arranges for the component to be released when
 * its owner is destroyed and points the weapon proxy at it.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine.Assertions;

namespace Carbon.Presentation.Unity
{
    public static class ProjectileViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint)
        {
            // An element of the wrong type becomes null through the as cast, and the assert below
            // catches it.
            var projectileAttributes = attributes as ProjectileAttributes;
            Assert.IsNotNull(projectileAttributes, "Entity blueprint does not contain component with key " + nameof(ProjectileAttributes));

            var projectileViewAttributes = entityBlueprint.GetElement<ProjectileViewAttributes>();
            Assert.IsNotNull(projectileViewAttributes, "Entity blueprint does not contain component with key " + nameof(ProjectileViewAttributes));

            var viewComponent = ProjectileViewComponent.Reserve(projectileAttributes, projectileViewAttributes);
            entity.AddComponent(viewComponent);

            viewComponent.Owner.OnDestroyed += delegate ()
            {
                viewComponent.Release();
            };

            viewComponent.WeaponProxy.Projectile = viewComponent;
        }
    }
}
