/*
 * Blueprint initializer that gives an entity a SpeechViewComponent when the element carries
 * non-null SpeechViewAttributes, and otherwise returns without change. Each call reserves a fresh
 * component, which also creates a new SpeechObject GameObject, and AddOrUpdateComponent puts it on
 * the entity.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.Data;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity {
    public static class SpeechViewInitializer {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes,
                                       EntityBlueprint entityBlueprint) {
            if (!attributes.TryGetAttributesAs(out SpeechViewAttributes viewAttributes) ||
                viewAttributes == null) {
                return;
            }

            entity.AddOrUpdateComponent(SpeechViewComponent.Reserve(viewAttributes));
        }
    }
}
