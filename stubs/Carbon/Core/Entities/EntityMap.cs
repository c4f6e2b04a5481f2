// Stand-in for the Carbon engine's EntityMap (Carbon.Core.Entities): maps each simulation entity to the
// presentation entity that shows it.
using System.Collections.Generic;

namespace Carbon.Core.Entities
{
    public class EntityMap<TSim, TPres>
    {
        private readonly Dictionary<Entity<TSim>, Entity<TPres>> mMap = new Dictionary<Entity<TSim>, Entity<TPres>>();

        public void Register(Entity<TSim> simEntity, Entity<TPres> presEntity)
        {
            mMap[simEntity] = presEntity;
        }

        public void Unregister(Entity<TSim> simEntity)
        {
            mMap.Remove(simEntity);
        }

        public bool TryGetValue(Entity<TSim> simEntity, out Entity<TPres> presEntity)
        {
            return mMap.TryGetValue(simEntity, out presEntity);
        }

        public Entity<TPres> Map(Entity<TSim> simEntity)
        {
            return mMap.TryGetValue(simEntity, out var presEntity) ? presEntity : Entity<TPres>.Null;
        }
    }
}
