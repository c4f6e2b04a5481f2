/*
 * Reads an entity's threat level from the runtime attributes of an AudioViewComponent. It prefers
 * the entity's leading weapon when there is one and returns 0 when no view component is found.
 */
namespace Carbon.Presentation.Unity.Data
{
    using Carbon.Core.Entities;
    using Carbon.Simulation;

    public class ThreatLevelHelpers
    {
        public static int GetThreatValue(Entity<Pres> entity)
        {
            Entity<Pres> weapon = WeaponHelper.GetLeadingWeapon(entity);
            var threatLevel = 0;

            // If the weapon is valid but has no AudioViewComponent, the result stays 0. The
            // entity's own component is not checked in that case.
            if (weapon.IsValid)
            {
                AudioViewComponent weaponViewComponent = weapon.GetComponent<Pres, AudioViewComponent>(ComponentBase<Pres, AudioViewComponent>.ComponentID);
                if (weaponViewComponent != null)
                {
                    threatLevel = weaponViewComponent.ViewAttributes.RuntimeAttributes.ThreatLevel;
                }
            }
            else
            {
                // This runs only when there is no valid leading weapon.
                AudioViewComponent viewComponent = entity.GetComponent<Pres, AudioViewComponent>(ComponentBase<Pres, AudioViewComponent>.ComponentID);
                
                if (viewComponent != null)
                {
                    threatLevel = viewComponent.ViewAttributes.RuntimeAttributes.ThreatLevel;
                }
            }
            
            return threatLevel;
        }
    }
}
