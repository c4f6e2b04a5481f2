/*
 * Feeds an audio parameter with one of an entity's rotation angles, chosen by the Rotation setting
 * and read from the entity's presenter each time a value is requested.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    internal class AudioRotationRtpcProvider : AudioRtpcProviderBase
    {
        /// <summary>
        /// Member order matters: Pitch, Yaw and Roll cast to 0, 1 and 2, the indices ProvideValue
        /// uses into the Euler angles.
        /// </summary>
        public enum RotationType
        {
            Pitch,
            Yaw,
            Roll,
        }

        RotationType m_Rotation = RotationType.Pitch;

        [PropertyMetadata(true, "Rotation", "Audio", Description = "Which rotation to route to the Rtpc")]
        public RotationType Rotation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Rotation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Rotation = value;
            }
        }

        /// <summary>
        /// For Yaw the cast gives 1, so the value is eulerAngles.y; a fourth enum member would
        /// index past the three angles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float ProvideValue(Carbon.Core.Entities.Entity<Pres> presEntity, AudioViewController audioViewController)
        {
            // Pitch, yaw and roll are the rotations about x, y and z.
            return presEntity.Presenter().rotation.eulerAngles[(int)m_Rotation];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupComponent(Carbon.Core.Entities.Entity<Pres> entityPres)
        {
        }
    }
}
