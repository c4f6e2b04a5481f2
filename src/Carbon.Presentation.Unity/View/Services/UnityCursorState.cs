/*
 * Immutable cursor description that pairs a streamable texture descriptor with a hotspot given as
 * fractions of the texture's width and height. Equality and hashing combine both fields.
 */
using System;
using System.Collections.Generic;
using Carbon.Attributes;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public struct UnityCursorState : IEquatable<UnityCursorState>
    {
        /// <summary>
        /// Holds a default texture descriptor and a zero hotspot. This is the state
        /// UnityCursorService applies on SetUp and on reset.
        /// </summary>
        public static readonly UnityCursorState Default =
            new UnityCursorState(default(StreamableAssetDescriptor), Vector2.zero);

        public readonly StreamableAssetDescriptor Texture;
        public readonly Vector2 HotspotPercent;

        public UnityCursorState(StreamableAssetDescriptor texture, Vector2 hotspotPercent)
        {
            Texture = texture;
            HotspotPercent = hotspotPercent;
        }

        public bool Equals(UnityCursorState other)
        {
            return EqualityComparer<StreamableAssetDescriptor>.Default.Equals(Texture, other.Texture)
                   && HotspotPercent.Equals(other.HotspotPercent);
        }

        public override bool Equals(object obj)
        {
            return obj is UnityCursorState other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the texture hash by 397 before the XOR keeps two equal field hashes
                // from cancelling each other out.
                return (EqualityComparer<StreamableAssetDescriptor>.Default.GetHashCode(Texture) * 397)
                       ^ HotspotPercent.GetHashCode();
            }
        }
    }
}
