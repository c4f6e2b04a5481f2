using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Keeps track of entities in the camera frustum
    /// </summary>
    internal class EntitiesInCameraFrustumTracker {
        /// <summary>
        /// Current membership. The two lists below hold only this frame's changes. They are emptied
        /// by ClearChangedEntities and never pruned, so an entity added and then removed in one
        /// frame shows up in both.
        /// </summary>
        private readonly SELRENEXHashSet<Entity<Pres>> mEntitiesInFrustum = new SELRENEXHashSet<Entity<Pres>>();
        private readonly Collection<Entity<Pres>> mEntitiesAddedThisFrame = new Collection<Entity<Pres>>();
        private readonly Collection<Entity<Pres>> mEntitiesRemovedThisFrame = new Collection<Entity<Pres>>();

        /// <summary>
        /// The entities in the frustum
        /// </summary>
        public SELRENEXHashSet<Entity<Pres>> EntitiesInFrustum {
            [MethodImpl(Optimization.Inline)]
            get => this.mEntitiesInFrustum;
        }

        /// <summary>
        /// Indicates if there were any changes this frame
        /// </summary>
        public bool ChangedThisFrame {
            [MethodImpl(Optimization.Inline)]
            get => this.mEntitiesAddedThisFrame.Count > 0 || this.mEntitiesRemovedThisFrame.Count > 0;
        }

        /// <summary>
        /// Adds an entity.  If the entity already exists, nothing will happen
        /// </summary>
        /// <param name="entity">The entity to add</param>
        /// <returns>True if the entity was added or false if an entity did not need to be added.  False could also indicate the <paramref name="entity"/> must be null</returns>
        [MethodImpl(Optimization.Inline)]
        public bool TryAdd(Entity<Pres> entity) {
            // Checking Contains here keeps Add's assertion from firing. A null entity is turned
            // away before it reaches the set.
            if (entity.IsNull || this.mEntitiesInFrustum.Contains(entity)) {
                return false;
            }

            this.Add(entity);
            return true;
        }

        /// <summary>
        /// Removes an entity.  If the entity is not found, nothing will happen
        /// </summary>
        /// <param name="entity">The entity to remove</param>
        /// <returns>True if the entity was removed or false otherwise.  False could also indicate the <paramref name="entity"/> must be null</returns>
        [MethodImpl(Optimization.Inline)]
        public bool TryRemove(Entity<Pres> entity) {
            // Checking Contains here keeps Remove's assertion from firing on an entity that is not
            // tracked.
            if (entity.IsNull || !this.mEntitiesInFrustum.Contains(entity)) {
                return false;
            }
            this.Remove(entity);
            return true;
        }

        /// <summary>
        /// Adds an entity. Will not check if the entity has already been added, you must do this yourself.
        /// </summary>
        /// <param name="entity">The entity to add, must not be null nor have been previously added</param>
        [MethodImpl(Optimization.Inline)]
        public void Add(Entity<Pres> entity) {
            Argument.MustNotBeNullEntity(entity, nameof(entity));
            Assert.That(!this.mEntitiesInFrustum.Contains(entity));

            // The set and the added list change together, which is what makes ChangedThisFrame
            // report true.
            this.mEntitiesInFrustum.Add(entity);
            this.mEntitiesAddedThisFrame.Add(entity);
        }

        /// <summary>
        /// Removes an entity.  Will not check if the entity exists, you must do this yourself.
        /// </summary>
        /// <param name="entity">The entity to remove, must not be null or have previously been removed</param>
        [MethodImpl(Optimization.Inline)]
        public void Remove(Entity<Pres> entity) {
            Argument.MustNotBeNullEntity(entity, nameof(entity));
            Assert.That(this.mEntitiesInFrustum.Contains(entity));

            // If the entity was added this frame, it stays in the added list as well.
            this.mEntitiesInFrustum.Remove(entity);
            this.mEntitiesRemovedThisFrame.Add(entity);
        }

        /// <summary>
        /// Tells all added entities that they're now out of the frustum, and clears the entity tracker
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public void RemoveAllInFrustum() {
            // The set is read by index. The Contains check stops an entity that was already
            // removed this frame from being reported twice. The added list is left untouched.
            for (uint i=0; i<this.mEntitiesInFrustum.Count; ++i) {
                Entity<Pres> entity = this.mEntitiesInFrustum[i];
                if (!this.mEntitiesRemovedThisFrame.Contains(entity)) {
                    this.mEntitiesRemovedThisFrame.Add(entity);
                }
            }
            // The set is cleared only after the loop, because the loop reads from it.
            this.mEntitiesInFrustum.Clear();
        }

        /// <summary>
        /// Clears any entities added this frame and removed this frame
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public void ClearChangedEntities() {
            // Only the per-frame lists are emptied. Membership is kept, so ChangedThisFrame
            // becomes false while Contains still answers as before.
            this.mEntitiesAddedThisFrame.Clear();
            this.mEntitiesRemovedThisFrame.Clear();
        }

        /// <summary>
        /// Clears the tracker by removing all added entities and any internediate information
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public void Clear() {
            // Unlike RemoveAllInFrustum, this records no removals, so the entities are never
            // reported as leaving.
            this.ClearChangedEntities();
            this.mEntitiesInFrustum.Clear();
        }

        /// <summary>
        /// Indicates if an entity is being tracked
        /// </summary>
        /// <param name="entity">The entity to check for, may be null</param>
        /// <returns>True if the entity is tracked, false if the entity is null or is not tracked</returns>
        [MethodImpl(Optimization.Inline)]
        public bool Contains(Entity<Pres> entity) {
            return this.mEntitiesInFrustum.Contains(entity);
        }

        /// <summary>
        /// Retrieves an event containing any changes to add/remove detected by the tracker
        /// </summary>
        /// <returns>A description of changes in the camera frustum</returns>
        [MethodImpl(Optimization.Inline)]
        public EntitiesInCameraFrustumChangedEvent GetEntitiesInCameraFrustumChangedEvent() {
            // Built from the set and both per-frame lists, so request it before
            // ClearChangedEntities empties them.
            return EntitiesInCameraFrustumChangedEvent.GetEvent(this.mEntitiesInFrustum, this.mEntitiesAddedThisFrame, this.mEntitiesRemovedThisFrame);
        }

        /// <summary>
        /// Retrieves an event containing any changes to add/remove detected by the tracker
        /// </summary>
        /// <returns>A description of changes in the camera frustum</returns>
        [MethodImpl(Optimization.Inline)]
        public IdentifiedEntitiesInCameraFrustumChangedEvent GetIdentifiedEntitiesInCameraFrustumChangedEvent() {
            // Takes the same three inputs as the event above, in the same order.
            return IdentifiedEntitiesInCameraFrustumChangedEvent.GetEvent(this.mEntitiesInFrustum, this.mEntitiesAddedThisFrame, this.mEntitiesRemovedThisFrame);
        }
    }
}
