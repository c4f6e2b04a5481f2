// Stand-in for the simulation's sight checking (Carbon.Simulation): the base of the sight services. It keeps the
// observers the simulation adds (commanders whose entities see the map), their components by entity id, their
// vantage points, and what each commander may see. Buildings are seen like any other entity.
using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Services;
using Carbon.Simulation.Data;

namespace Carbon.Simulation
{
    // What an observer sees with: a fan of sight around it from a vantage point.
    public sealed class SightObserverData
    {
        public bool Enabled { get; set; } = true;
        public float FanAngle { get; set; } = 360f;
        public float FanRadius { get; set; }
        public float FlashViewRadiusIncrease { get; set; }
        public int VantageId { get; set; }
    }

    public interface IBuildable
    {
    }

    public static class IBuildingExtensions
    {
        public static bool ObserverCanSeeBuildable(CommanderRef observer, Vector2 observerPosition, IBuildable buildable, CommanderInformation information)
        {
            return true;
        }
    }

    public sealed class CommanderInformation
    {
        private readonly HashSet<EntityId> mPlayerControlled = new HashSet<EntityId>();

        public void SetPlayerControlled(CommanderRef commander)
        {
            mPlayerControlled.Add(commander.ID);
        }

        public bool IsPlayerControlled(CommanderRef commander)
        {
            return mPlayerControlled.Contains(commander.ID);
        }

        public bool CheckObserverCanSeeVisibleActor(CommanderRef observer, CommanderRef[] visibleTo)
        {
            return visibleTo != null && System.Array.Exists(visibleTo, commander => commander.ID == observer.ID);
        }
    }

    public struct Vantage
    {
        public Real VantageHeight;
        public Vector2 VantagePosition;
    }

    public sealed class VantageUpdateService
    {
        private readonly Dictionary<int, Vantage> mVantages = new Dictionary<int, Vantage>();

        public void SetVantage(int vantageId, Vantage vantage)
        {
            mVantages[vantageId] = vantage;
        }

        public Vantage GetVantage(int vantageId)
        {
            mVantages.TryGetValue(vantageId, out var vantage);
            return vantage;
        }
    }

    public sealed class ComponentRepository<T>
    {
        private readonly EntitySystem<T> mEntitySystem;

        internal ComponentRepository(EntitySystem<T> entitySystem)
        {
            mEntitySystem = entitySystem;
        }

        public C Get<C>(int entityId)
        {
            return mEntitySystem.GetEntity(new EntityId(entityId)).GetComponent<C>();
        }
    }

    public static class SimulationConfigData
    {
        public enum Flags
        {
            EnableFanOrientingDisabling
        }
    }

    public static class SimulationConfig
    {
        private static readonly HashSet<SimulationConfigData.Flags> sFlags = new HashSet<SimulationConfigData.Flags>();

        public static bool IsFlag(SimulationConfigData.Flags flag)
        {
            return sFlags.Contains(flag);
        }
    }

    public abstract class SightCheckerBase<T> : IUse<EntitySystem<T>>
    {
        public const float kObserverRadiusToColliderCircleMultiplier = 1f;

        private readonly List<CommanderRef> mObservers = new List<CommanderRef>();
        private EntitySystem<T> mEntitySystem;

        protected bool mAreVisibilityRulesEnabled;
        protected readonly CommanderInformation mCommanderInformation = new CommanderInformation();
        protected readonly VantageUpdateService mVantageUpdateService = new VantageUpdateService();
        protected readonly Dictionary<EntityId, CommanderRef> mCommanderToObserverMap = new Dictionary<EntityId, CommanderRef>();
        protected ComponentRepository<T> mCompRepository;

        protected int ObserverCount
        {
            get { return mObservers.Count; }
        }

        protected Entity<T> GetObserver(int index)
        {
            return mEntitySystem.GetEntity(mObservers[index].ID);
        }

        protected void ObserverAdded(CommanderRef observer)
        {
            mObservers.Add(observer);
        }

        protected void ObserverRemoved(CommanderRef observer)
        {
            mObservers.Remove(observer);
        }

        // Fans are oriented only where the simulation's config says so.
        protected bool ShouldCheckOrientation(Entity<T> entity)
        {
            return false;
        }

        public abstract bool EntityCanSeePosition(Entity<T> entity, Vector2 position);
        public abstract bool EntityCanSeeCircle(Entity<T> entity, Circle circle);
        public abstract bool EntityCanDetectStealthAtCircle(Entity<T> entity, Circle circle);

        void IUse<EntitySystem<T>>.Bind(EntitySystem<T> service)
        {
            mEntitySystem = service;
            mCompRepository = new ComponentRepository<T>(service);
        }

        void IUse<EntitySystem<T>>.Unbind(EntitySystem<T> service)
        {
            mEntitySystem = null;
            mCompRepository = null;
        }
    }
}
