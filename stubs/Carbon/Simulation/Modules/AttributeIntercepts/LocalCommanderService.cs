// Stand-in for the simulation's local commander service (Carbon.Simulation.Modules.AttributeIntercepts): the commander
// entity of the player at this machine, once the simulation has made it.
using Carbon.Core.Entities;

namespace Carbon.Simulation.Modules.AttributeIntercepts
{
    public sealed class LocalCommanderService
    {
        public EntityHandle LocalCommanderEntity { get; set; }
        public EntityHandle PlayerEntity { get { return LocalCommanderEntity; } }

        public bool TryGetLocalCommander(out EntityHandle localCommander)
        {
            localCommander = LocalCommanderEntity;
            return !localCommander.IsNull;
        }
    }
}
