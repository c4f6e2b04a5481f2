using System.Runtime.CompilerServices;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Components;

namespace Carbon.Presentation.Unity
{
    public static partial class SightViewInitializer
    {
        // The entity's attributes of the given type, from the element or from the rest of its blueprint.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T GetAttributes<T>(EntityBlueprintElement attributes, bool required) where T : class
        {
            attributes.TryGetAttributesAs(out T found);
            Assert.Fatal(!required || found != null, $"Sight View Initializer Requires {typeof(T).Name}");
            return found;
        }
    }
}
