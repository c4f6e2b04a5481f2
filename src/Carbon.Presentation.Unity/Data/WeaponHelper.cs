using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity.Data
{
    /// <summary>
    /// An entity's weapons: its child entities with a weapon view.
    /// </summary>
    public static class WeaponHelper
    {
        // The first weapon of the entity (none: the null entity).
        public static Entity<Pres> GetLeadingWeapon(Entity<Pres> entity)
        {
            // Children in enumeration order; the first with a weapon view is the lead weapon.
            foreach (Entity<Pres> child in entity.Children)
            {
                if (child.HasComponent<WeaponViewComponent>())
                {
                    return child;
                }
            }

            return Entity<Pres>.Null;
        }
    }
}
