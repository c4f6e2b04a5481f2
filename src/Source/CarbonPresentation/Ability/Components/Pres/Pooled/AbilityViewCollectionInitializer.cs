/*
 * Blueprint initializer that attaches an AbilityViewCollectionComponent only to a presentation
 * entity that has an ability collection and no view collection yet, so each such entity ends up
 * with exactly one.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public static class AbilityViewCollectionInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint)
        {
            CheckOrAttachAbilityViewCollectionComponent(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckOrAttachAbilityViewCollectionComponent(Entity<Pres> entity)
        {
            if (!entity.Has<AbilityViewCollectionComponent>() && entity.Has<AbilityCollectionComponent<Pres>>())
            {
                entity.Attach<AbilityViewCollectionComponent>();
            }
        }
    }
}
