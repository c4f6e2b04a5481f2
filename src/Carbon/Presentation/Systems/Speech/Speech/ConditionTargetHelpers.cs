/*
 * Lets speech conditions pull a target and a world position from a stimulus context slot.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Simulation;
using Carbon.Core.Entities;
using UnityEngine;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity;

namespace Carbon.Presentation.Speech
{
    public static class ConditionTargetHelpers
    {
        // Use instead of directly asking the context
        // to make it easy to change in the future.
        public static Target<Pres> GetTarget(IContext context)
        {
            Target<Pres> target;
            // An explicit Target in the context wins. Failing that, an entity is wrapped as a
            // target, and if neither is present the result is Target.None.
            if (context.TryGet(out target))
            {
                return target;
            }

            Entity<Pres> entity;
            if (context.TryGet(out entity))
            {
                return Target<Pres>.Create(entity);
            }

            return Target<Pres>.None;
        }

        public static Target<Pres> GetTarget(
            Stimulus stimulus,
            ContextSlot slot)
        {
            return GetTarget(stimulus.GetContext(slot));
        }

        public static bool TryGetTargetPosition(
            Target<Pres> target,
            out Vector3 position)
        {
            // Entity targets can fail when the entity has no resolvable position. Position targets
            // always succeed after conversion from simulation to presentation space.
            if (target.UseTargetEntity)
            {
                return TransformHelper.TryGetPosition3D(target.TargetEntity, out position);
            }

            position = target.TargetPosition.SimVector3ToPresVector3();
            return true;
        }
    }
}
