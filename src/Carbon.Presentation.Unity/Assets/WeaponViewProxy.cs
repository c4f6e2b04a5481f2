using System;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// A view proxy object
    /// </summary>
    public struct WeaponViewProxy : IEquatable<WeaponViewProxy> {
        /// <summary>
        /// An empty proxy
        /// </summary>
        public static readonly WeaponViewProxy None;

        /// <summary>
        /// The attributes of the weapon
        /// </summary>
        public readonly WeaponAttributes Attributes;

        /// <summary>
        /// The weapon holder
        /// </summary>
        public readonly Entity<Pres> WeaponHolder;

        /// <summary>
        /// The attempted unique prefab
        /// </summary>
        public readonly ObjectBase ViewAttributes;

        /// <summary>
        /// The team colour
        /// </summary>
        public readonly int TeamColour;

        /// <summary>
        /// The projectile view fired by the weapon
        /// </summary>
        public ProjectileViewComponent Projectile;
        
        /// <summary>
        /// Creates a proxy from the given parameters
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public WeaponViewProxy(WeaponAttributes attributes, Entity<Pres> weaponHolder, ObjectBase viewAttributes, int teamColour) {
            // Projectile is not set here and starts at its default. It is left out of both
            // equality and the hash.
            this.Attributes = attributes;
            this.WeaponHolder = weaponHolder;
            this.ViewAttributes = viewAttributes;
            this.TeamColour = teamColour;
        }

        /// <summary>
        /// Checks if the two proxies are identical or not
        /// </summary>
        /// <param name="obj">The object to check</param>
        /// <returns>True if the two are equal, false otherwise</returns>
        [MethodImpl(Optimization.Inline)]
        public override bool Equals(object obj) {
            // A boxed proxy compares by its fields. Any other type, including null, is unequal.
            if (obj is WeaponViewProxy) {
                WeaponViewProxy proxy = (WeaponViewProxy)obj;
                return this == proxy;
            }
            return false;
        }

        /// <summary>
        /// Retrieves a hash code suitable for maps
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public override int GetHashCode() {
            // Hashes the same four fields that == compares. A null reference or null holder
            // contributes 0, so a proxy with only TeamColour 3 hashes to 3.
            uint attributesCode = this.Attributes == null ? 0 : (uint)this.Attributes.GetID().GetHashCode();
            uint holderCode = this.WeaponHolder.IsNull == true ? 0 : (uint)this.WeaponHolder.ID.GetHashCode();
            uint viewAttributesCode = this.ViewAttributes == null ? 0 : (uint)this.ViewAttributes.GetID().GetHashCode();
            uint teamColourCode = (uint)this.TeamColour;
            return (int)(attributesCode ^ holderCode ^ viewAttributesCode ^ teamColourCode);
        }

        /// <summary>
        /// Indicates if this proxy is equal to the other proxy
        /// </summary>
        /// <param name="other">The other entity to compare to</param>
        /// <returns>True if the proxies match properties, false otherwise</returns>
        [MethodImpl(Optimization.Inline)]
        public bool Equals(WeaponViewProxy other) {
            return this == other;
        }

        /// <summary>
        /// Compares two view proxies
        /// </summary>
        /// <param name="lhs">The left hand argument</param>
        /// <param name="rhs">The right hand argument</param>
        /// <returns>True if the two match properies, false otherwise</returns>
        [MethodImpl(Optimization.Inline)]
        public static bool operator==(WeaponViewProxy lhs, WeaponViewProxy rhs) {
            // Fields are compared with their own != operators, in order, stopping at the first
            // difference.
            if (lhs.Attributes != rhs.Attributes) {
                return false;
            }
            else if (lhs.WeaponHolder != rhs.WeaponHolder) {
                return false;
            }
            else if (lhs.ViewAttributes != rhs.ViewAttributes) {
                return false;
            }
            else if (lhs.TeamColour != rhs.TeamColour) {
                return false;    
            }
            return true;
        }

        /// <summary>
        /// Compares if two view proxies are NOT equal
        /// </summary>
        /// <param name="lhs">The first proxy</param>
        /// <param name="rhs">The second proxy</param>
        /// <returns>The opposite of ==</returns>
        [MethodImpl(Optimization.Inline)]
        public static bool operator!=(WeaponViewProxy lhs, WeaponViewProxy rhs) {
            return !(lhs == rhs);
        }
    }
}
