/*
 * Blueprint initializer that acts only when the element's attributes are DamageViewAttributes. In
 * that case it adds or replaces three pooled components on the entity: a DamageViewComponent
 * holding those attributes, a CharacterDataView and a PresModel; any other attribute type leaves
 * the entity unchanged.
 */
using Carbon.Core.Entities;
using System.Runtime.CompilerServices;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public static class DamageViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes,
            EntityBlueprint entityBlueprint)
        {
            if (attributes.TryGetAttributesAs(out Data.DamageViewAttributes viewAttributes))
            {
                entity.AddOrUpdateComponent(DamageViewComponent.Reserve(viewAttributes));
                entity.AddOrUpdateComponent(CharacterDataView.Reserve());
                entity.AddOrUpdateComponent(PresModel.Reserve());
            }
        }
    }
}
