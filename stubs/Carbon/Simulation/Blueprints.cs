// Stand-in for the simulation's world marker and blueprints (Carbon.Simulation): a blueprint is the list of
// elements that an entity is made from, and why it was spawned. An element is either an attribute class of its own
// or holds attribute values by attribute type; an element finds its blueprint's other elements by type.
using System.Collections.Generic;

namespace Carbon.Simulation
{
    public sealed class Sim
    {
        private readonly bool mIsClient;

        // A client's simulation follows the server's; the presentation runs beside the server's by default.
        public Sim(bool isClient = false)
        {
            mIsClient = isClient;
        }

        public bool IsClientSim()
        {
            return mIsClient;
        }

        // The commander that owns a simulation entity.
        public sealed class Commander
        {
            public Data.CommanderRef Ref;
        }
    }

    public enum AttributeTypes
    {
        ModelView,
        AbilityPowerNetworkProvider,
        TeamRampColour
    }

    public enum AbilityPowerNetworkAttributes
    {
        Radius,
        FactionIndex
    }

    public static class GameplayConstants
    {
        public const int kInvalidModelID = 1;
    }

    public enum EntityBlueprintType
    {
        Default,
        SpawnRequested,
        Killed
    }

    public enum SpawnReason
    {
        None,
        Infection,
        Resurrection
    }

    // An attribute value of a blueprint element; a structured value holds sub-values by index.
    public sealed class AttributeValue
    {
        private readonly object mValue;
        private readonly AttributeValue[] mValues;

        public AttributeValue(object value)
        {
            mValue = value;
        }

        public AttributeValue(params AttributeValue[] values)
        {
            mValues = values;
        }

        public int AsInt { get { return (int)mValue; } }
        public T As<T>() { return (T)mValue; }
        public AttributeValue this[int index] { get { return mValues[index]; } }
    }

    public class EntityBlueprintElement
    {
        private readonly Dictionary<AttributeTypes, AttributeValue> mValues = new Dictionary<AttributeTypes, AttributeValue>();

        internal EntityBlueprint Blueprint { get; set; }

        public bool Has(AttributeTypes attribute) { return mValues.ContainsKey(attribute); }

        public AttributeValue this[AttributeTypes attribute]
        {
            get { return mValues[attribute]; }
            set { mValues[attribute] = value; }
        }

        public bool TryGetAttributesAs<T>(out T attributes) where T : class
        {
            attributes = this as T;
            if (attributes == null && Blueprint != null)
            {
                foreach (var element in Blueprint.Elements)
                {
                    if ((attributes = element as T) != null)
                        break;
                }
            }
            return attributes != null;
        }
    }

    public class EntityBlueprint
    {
        private readonly List<EntityBlueprintElement> mElements = new List<EntityBlueprintElement>();

        public string Name { get; set; }
        public string Identifier { get { return Name; } }
        public EntityBlueprintType Type { get; set; }

        // The simulation entity that stands for the blueprint's view.
        public Core.Entities.EntityId ViewBlueprintID { get; set; }

        // The blueprint's elements, as component blueprints.
        public EntityBlueprint Components { get { return this; } }
        public T GetComponentBlueprint<T>() where T : EntityBlueprintElement { return GetElement<T>(); }
        public SpawnReason Reason { get; set; }

        public IReadOnlyList<EntityBlueprintElement> Elements
        {
            get { return mElements; }
        }

        public bool TryGet<T>(out T element) where T : EntityBlueprintElement
        {
            element = GetElement<T>();
            return element != null;
        }

        public T GetElement<T>() where T : EntityBlueprintElement
        {
            foreach (var element in mElements)
            {
                if (element is T found)
                    return found;
            }
            return null;
        }

        public EntityBlueprint Add(EntityBlueprintElement element)
        {
            element.Blueprint = this;
            mElements.Add(element);
            return this;
        }
    }
}
