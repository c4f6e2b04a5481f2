/*
 * Keeps every live control source, grouped by channel id into a channel that pairs a list with a
 * spatial grid over the map's grid rect. Sources are borrowed from one pool, initialised, and
 * filed into their channel; a channel is taken from a second pool the first time its id is seen.
 * Each frame UpdateControlSourcePositions advances every definition, drops sources that are no
 * longer Active, and re-buckets the rest. Receivers then query the grid for the nearest source in
 * range. The channel builder reads mGridRect, so the map must be bound before the first channel is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Grid;
using Carbon.Core.Map;
using Carbon.Core.Pooling;
using Carbon.Core.Services;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public partial class AudioParameterControlSourceService :
        ISetUp,
        IUse<IAudioService>,
        IUse<AudioServiceSettings>,
        IUse<IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>>>,
        IUse<RTSGameMap>

    {
        const int kControlSourcePoolCapacity = 2048;
        const int kActiveControlSourceChannelsCapacity = 32;
        /// <summary>
        /// Initial list capacity of each channel, and the limit asserted when searching a channel
        /// by audio object.
        /// </summary>
        const int kPerChannelActiveControlSourcesCapacity = 128;
        /// <summary>
        /// Element capacity per grid cell; channel Init allocates cell count times this many slots.
        /// </summary>
        const int kChannelSpatialGridCellCapacity = 8;

        string mControlSourceFilename;
        readonly ObjectPool<AudioParameterControlSource> mControlSourcePool = new ObjectPool<AudioParameterControlSource>(kControlSourcePoolCapacity);
        ObjectPool<ControlSourceChannel> mControlSourceChannelPool = new ObjectPool<ControlSourceChannel>(kActiveControlSourceChannelsCapacity);
        /// <summary>
        /// An entry is added when a channel gets its first source, and entries are removed only by
        /// TearDown, so a channel emptied of sources stays mapped.
        /// </summary>
        Dictionary<WwiseShortID, ControlSourceChannel> mControlSourceChannels;
        Collection<AudioParameterControlSource> mControlSourceScratchpad;
        readonly AudioParameterControlSource[] mControlSourceArrayScratchpad;

        /// <summary>
        /// Built in SetUp from the loaded definitions and set back to null by TearDown.
        /// </summary>
        public AudioDatabase<Collection<AudioParameterControlSourceDefinition>> EventControlSourcesDB = null;
        IAudioService mAudioService;
        AudioServiceSettings mAudioServiceSettings;
        IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>> mControlSourceReader;
        /// <summary>
        /// Copied from RTSGameMap on bind; every channel grid is sized from it.
        /// </summary>
        GridRect mGridRect;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Collection<AudioParameterControlSource> GetControlSources(Collection<AudioParameterControlSource> activeControlSources)
        {
            var controlSources = activeControlSources;
            controlSources.AddUninitializedCapacity(this.mControlSourcePool.ActiveCount);
            this.mControlSourcePool.GetActiveObjects(controlSources);
            return controlSources;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioParameterControlSource CreateAndAddControlSource(AudioParameterControlSourceDefinition controlSourceDefinition, IAudioObject audioObject)
        {
            // Init must run before AddControlSource, since the channel comes from
            // Definition.ChannelAudioID and the grid rect from the position and ControlRadius.
            var controlSource = this.mControlSourcePool.BorrowObject();
            controlSource.Init(audioObject, controlSourceDefinition);
            this.AddControlSource(controlSource);
            return controlSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioParameterControlSource CreateAndAddControlSource(AudioParameterControlSourceDefinition controlSourceDefinition, Vector3 position)
        {
            // Same order as the audio-object overload, but the source stays at the given fixed
            // position.
            var controlSource = this.mControlSourcePool.BorrowObject();
            controlSource.Init(position, controlSourceDefinition);
            this.AddControlSource(controlSource);
            return controlSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateControlSourcePositions()
        {
            // NextControlValue runs before the state check, so a source about to be dropped still
            // advances once this pass.
            foreach (var controlSource in this.mControlSourcePool.GetActiveObjects())
            {
                controlSource.Definition.NextControlValue();

                var channelID = controlSource.Definition.ChannelAudioID;
                // The indexer throws if the id is unmapped. Every source reaches the pool through
                // AddControlSource, which maps its channel first.
                var channel = this.mControlSourceChannels[channelID];
                    
                // Covers both Inactive (expired) and Released sources. Removal returns the source
                // to the pool and takes it out of the list and the grid.
                if (controlSource.State != AudioParameterControlSource.ActiveState.Active)
                {
                    this.RemoveControlSourceFromChannel(channel, controlSource);
                    continue; 
                }

                // Moves the source in the grid only when its new rect is not inside the stored
                // one.
                channel.SpatialGrid.UpdateControlSource(controlSource);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FindControlSourcesResult FindControlSourcesWithinRangeOfReceiver(Entity<Pres> receiverEntity, AudioParameterControlSourceReceiver receiver, Collection<AudioParameterControlSource> nearbySources)
        {
            if (this.mControlSourceChannels.TryGetValue(receiver.ParameterIn, out var channel))
            {
                // The receiver's fixed-point position is turned into a Unity vector through
                // FixedVector so it can be compared with float source positions.
                Vector3 receiverPos = (Vector3)(FixedVector)receiverEntity.Transform.Position;

                // The grid gives candidates from cells around the position. The radius test below
                // keeps only those whose radius reaches the receiver.
                var results = channel.SpatialGrid.GetPotentialNeighbors(this.mGridRect, receiverPos, null);

                AudioParameterControlSource closestControlSource = null;
                // If the channel yields no candidates, this stays +Infinity and Nearest stays
                // null.
                float distanceToClosest = float.PositiveInfinity;
                
                foreach(var candidateControlSource in results)
                {
                    var candidatePos                       = candidateControlSource.GetActivePosition();
                    var distanceToCandidateControlSourceV2 = (new Vector2(candidatePos.x, candidatePos.z) - new Vector2(receiverPos.x, receiverPos.z));
                    var distanceToCandidateControlSource   = distanceToCandidateControlSourceV2.magnitude;
                    var actualDistanceToCandidateSource    = distanceToCandidateControlSource - candidateControlSource.Definition.ControlRadius.ToFloat();

                    if (actualDistanceToCandidateSource < distanceToClosest)
                    {
                        closestControlSource = candidateControlSource;
                        distanceToClosest = actualDistanceToCandidateSource;
                    }

                    // Strict test, so a receiver exactly on the radius edge is not counted as
                    // nearby.
                    if (distanceToCandidateControlSource < candidateControlSource.Definition.ControlRadius.ToFloat())
                    {
                        nearbySources.Add(candidateControlSource);
                    }
                }

                // Also ranks any entries the caller's collection held before this call. Entries
                // added above already passed the same strict comparison, so they cannot change the
                // winner.
                foreach (var candidateControlSource in nearbySources)
                {
                    var candidatePos                       = candidateControlSource.GetActivePosition();
                    var distanceToCandidateControlSourceV2 = (new Vector2(candidatePos.x, candidatePos.z) - new Vector2(receiverPos.x, receiverPos.z));
                    var distanceToCandidateControlSource   = distanceToCandidateControlSourceV2.magnitude;
                    var actualDistanceToCandidateSource    = distanceToCandidateControlSource - candidateControlSource.Definition.ControlRadius.ToFloat();

                    if (actualDistanceToCandidateSource < distanceToClosest)
                    {
                        closestControlSource = candidateControlSource;
                        distanceToClosest = actualDistanceToCandidateSource;
                    }
                }

                return new FindControlSourcesResult()
                {
                    Nearest = closestControlSource,
                    DistanceToNearest = distanceToClosest,
                };
            }

            // Unknown channel: Nearest is null and the distance is 0, not the +Infinity given when
            // a known channel has no candidates.
            return new FindControlSourcesResult()
            {
                Nearest = null,
                DistanceToNearest = default,
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeactivateExpiredControlSourcesInChannel(WwiseShortID channelID, Collection<AudioParameterControlSource> sources)
        {
            foreach (var controlSource in sources)
            {
                if (controlSource.State != AudioParameterControlSource.ActiveState.Active)
                    continue;

                if (controlSource.Definition.Duration >= 0f && (Carbon.Core.Numerics.GameTime.ElapsedFrames - controlSource.StartTime) * Time.deltaTime >= controlSource.Definition.Duration)
                    controlSource.State = AudioParameterControlSource.ActiveState.Inactive;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ControlSourceChannel ControlSourceChannelBuilder()
        {
            return new ControlSourceChannel(AudioParameterControlSourceSpatialGrid.Create(this.mGridRect, kChannelSpatialGridCellCapacity));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlSource(AudioParameterControlSource controlSource)
        {
            var channelID = controlSource.Definition.ChannelAudioID;

            if (!this.mControlSourceChannels.TryGetValue(controlSource.Definition.ChannelAudioID, out var channel))
            {
                channel = this.mControlSourceChannelPool.BorrowObject();
                // The borrowed channel's grid is initialised and allocated before the first source
                // is filed into it.
                channel.Init();

                this.mControlSourceChannels[channelID] = channel;
            }

            // Both steps are needed: the list serves lookups by audio object, and the grid serves
            // range queries and records SpatialGridRect for removal.
            channel.ActiveControlSources.Add(controlSource);
            channel.SpatialGrid.AddControlSource(controlSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveControlSourcesFromChannel(WwiseShortID channelID, Collection<AudioParameterControlSource> controlSources)
        {
            if (!this.mControlSourceChannels.TryGetValue(channelID, out var channel))
                return;

            foreach(var controlSource in controlSources)
            {
                this.RemoveControlSourceFromChannel(channel, controlSource);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveControlSource(AudioParameterControlSource controlSource)
        {
            var channelID = controlSource.Definition.ChannelAudioID;

            if (this.mControlSourceChannels.ContainsKey(channelID))
            {
                var channel = this.mControlSourceChannels[channelID];
                this.RemoveControlSourceFromChannel(channel, controlSource);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveControlSource(WwiseShortID channelID, IAudioObject audioObject)
        {
            if (!this.mControlSourceChannels.TryGetValue(channelID, out var channel))
                return;

            var controlSources = channel.ActiveControlSources;
            Debug.Assert(controlSources.Count <= kPerChannelActiveControlSourcesCapacity);

            for (int i = 0; i < controlSources.Count; ++i)
            {
                var controlSource = controlSources[i];
                if (controlSource.AudioObject != null && controlSource.AudioObject.Equals(audioObject))
                {
                    Debug.Assert(controlSource.Definition.ChannelAudioID.BitsEquals(channelID));
                    this.RemoveControlSourceFromChannel(channel, controlSource);
                    // Returning at once also avoids indexing on into the list that was just
                    // shortened.
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveControlSourceFromChannel(ControlSourceChannel channel, AudioParameterControlSource controlSource)
        {
            channel.ActiveControlSources.Remove(controlSource);
            this.mControlSourcePool.ReleaseAndRemove(controlSource);
            channel.SpatialGrid.RemoveControlSource(controlSource, controlSource.SpatialGridRect);
        }

#region Service Setup and Dependency binding

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
            var controlSourceDefinitionsCommon = this.LoadControlSourceDefinitions();

            Collection<AudioParameterControlSourceDefinition> processor(Collection<AudioParameterControlSourceDefinition> from)
            {
                foreach(var definition in from)
                {
                    definition.OnLoad();
                }

                return from;
            };

            this.EventControlSourcesDB = new AudioDatabase<Collection<AudioParameterControlSourceDefinition>>(controlSourceDefinitionsCommon, processor);

            this.mControlSourceChannels  = new Dictionary<WwiseShortID, ControlSourceChannel>();
            this.mControlSourceChannelPool.Init();
            this.mControlSourceChannelPool.SetUp(this.ControlSourceChannelBuilder, null, null);
            this.mControlSourcePool.Init();
            this.mControlSourcePool.SetUp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown()
        {
            this.mControlSourcePool.TearDown();
            this.mControlSourceChannelPool.TearDown();
            this.mControlSourceChannels.Clear();

            this.EventControlSourcesDB = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Bind(IAudioService service)
        {
            this.mAudioService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Unbind(IAudioService service)
        {
            this.mAudioService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioServiceSettings>.Bind(AudioServiceSettings service)
        {
            this.mAudioServiceSettings = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioServiceSettings>.Unbind(AudioServiceSettings service)
        {
            this.mAudioServiceSettings = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>>>.Bind(IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>> service)
        {
            this.mControlSourceReader = service;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>>>.Unbind(IAudioDatabaseReader<Collection<AudioParameterControlSourceDefinition>> service)
        {
            this.mControlSourceReader = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<RTSGameMap>.Bind(RTSGameMap service)
        {
            this.mGridRect = service.GridRect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<RTSGameMap>.Unbind(RTSGameMap service)
        {
            this.mGridRect = default;
        }

#endregion

        /// <summary>
        /// Nearest is null with DistanceToNearest 0 when the receiver's channel is unknown, and
        /// with +Infinity when the channel gave no candidates.
        /// </summary>
        public struct FindControlSourcesResult
        {
            public AudioParameterControlSource Nearest;
            public float DistanceToNearest;
        }

        /// <summary>
        /// Made by ControlSourceChannelBuilder. Its list and grid references stay fixed for the
        /// object's life across pool reuse.
        /// </summary>
        private class ControlSourceChannel : IReleasable
        {
            public readonly Collection<AudioParameterControlSource> ActiveControlSources;
            public readonly AudioParameterControlSourceSpatialGrid SpatialGrid;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ControlSourceChannel(AudioParameterControlSourceSpatialGrid spatialGrid)
            {
                this.ActiveControlSources = new Collection<AudioParameterControlSource>(kPerChannelActiveControlSourcesCapacity);
                this.SpatialGrid = spatialGrid;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Init()
            {
                this.SpatialGrid.Init();

                // Math.Max keeps at least one cell. Example: a 7 by 7 grid gives 49 cells and 392
                // slots, and a zero-area grid still gets 8.
                int cellCount = Math.Max(1, (int)(this.SpatialGrid.Width * this.SpatialGrid.Length));
                this.SpatialGrid.Allocate(cellCount * kChannelSpatialGridCellCapacity);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Release()
            {
                // Only the grid is released; ActiveControlSources is not cleared here.
                this.SpatialGrid.Release();
            }
        }
    }
}
