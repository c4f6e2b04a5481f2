// Stand-in for the simulation's world marker and blueprints (Carbon.Simulation): a blueprint is the list of
// elements (attribute sets) that an entity is made from.
using System.Collections.Generic;

namespace Carbon.Simulation
{
    public sealed class Sim
    {
    }

    public class EntityBlueprintElement
    {
    }

    public class EntityBlueprint
    {
        public string Name { get; set; }
        public List<EntityBlueprintElement> Elements { get; } = new List<EntityBlueprintElement>();
    }
}
