/*
 * Tracks one pooled control source: its definition, either a moving audio object or a fixed
 * position, the frame it started on, the grid rectangle it occupies, and its lifecycle state.
 * Either Init overload stamps the start frame and makes it Active. Release marks it Released and
 * drops its definition and audio object, so a pooled instance keeps neither. Equality is by
 * identity, and GetActivePosition prefers the audio object's live position over the stored one.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Core.Collections;
using Carbon.Core.Numerics;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Pooling;
using Carbon.Presentation.Unity.Data;
using UnityEngine;
using Rect = Carbon.Core.Numerics.Q64.Rect;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity
{
    public class AudioParameterControlSource : IReleasable, IEquatable<AudioParameterControlSource>
    {
        /// <summary>
        /// Init sets Active and the service's expiry check sets Inactive. Release sets Released,
        /// and the service's update pass removes from its channel any source that is not Active.
        /// </summary>
        public enum ActiveState
        {
            Inactive,
            Active,
            Released,
        }

        /// <summary>
        /// Read only while AudioObject is null. The audio-object Init overload leaves whatever
        /// value an earlier use stored here.
        /// </summary>
        Vector3 mStaticPosition;

        public AudioParameterControlSourceDefinition Definition { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public IAudioObject AudioObject { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Counted in GameTime.ElapsedFrames. The service turns it into seconds as elapsed frames
        /// times Time.deltaTime when checking Duration.
        /// </summary>
        public long StartTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Set by the spatial grid on add or update. Removal from the grid needs this exact rect,
        /// and Release does not clear it.
        /// </summary>
        public Rect SpatialGridRect { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public ActiveState State { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        // The playing event the source was made for (none: Null), whether it stands at a place of its own (it has no
        // audio object), and its parameter (none: null).
        public Carbon.Audio.WwiseShortID PlayingID { get; set; }
        public bool IsAmbient => this.AudioObject == null;
        public Carbon.Audio.WwiseShortID? ProNullParameter => this.Definition.Parameter == Carbon.Audio.WwiseShortID.Null ? (Carbon.Audio.WwiseShortID?)null : this.Definition.Parameter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(IAudioObject audioObject, AudioParameterControlSourceDefinition definition)
        {
            this.AudioObject = audioObject;
            this.Definition = definition;
            this.StartTime = GameTime.ElapsedFrames;
            this.State = ActiveState.Active;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(Vector3 position, AudioParameterControlSourceDefinition definition)
        {
            // Clearing the object makes IsAmbient true and makes GetActivePosition return
            // mStaticPosition. A reused instance could otherwise keep an object from its last use.
            this.AudioObject = null;
            this.mStaticPosition = position;
            this.Definition = definition;
            this.StartTime = GameTime.ElapsedFrames;
            this.State = ActiveState.Active;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
            this.State = ActiveState.Released;
            this.Definition = default;
            this.AudioObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(AudioParameterControlSource other)
        {
            // Identity only: two sources built from the same definition at the same position never
            // compare equal.
            return ReferenceEquals(this, other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 GetActivePosition()
        {
            return this.AudioObject != null ? this.AudioObject.Position : this.mStaticPosition;
        }
    }
}
