using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// An entity's presentation model: the local commander it is shown to.
    /// </summary>
    public sealed class PresModel : PooledComponentBase<Pres, PresModel>
    {
        /// <summary>
        /// When invalid, FX aimed at entities skip the local commander readability check.
        /// </summary>
        public Entity<Pres> LocalCommanderEntity;
    }
}
