/*
 * Loads the control source definitions from the file the audio settings name, and queries or frees
 * the control sources active in the pool: by the playing event they belong to, by two debug
 * checks, and by the entity audio object they follow.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Unity
{
    public partial class AudioParameterControlSourceService
    {
        // The control sources the audio events make, from the definitions file the audio settings name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Collection<AudioParameterControlSourceDefinition> LoadControlSourceDefinitions()
        {
            // Stored before the read, so the field holds the settings' path even if reading fails.
            mControlSourceFilename = mAudioServiceSettings.ControlSourceDefinitionsPath;
            var definitions = new Collection<AudioParameterControlSourceDefinition>();
            // Each value the reader returns holds one group of definitions, and every group is
            // appended to one flat collection; no entries give an empty collection.
            foreach (var eventDefinitions in mControlSourceReader.Read(mControlSourceFilename).Values)
            {
                definitions.Append(eventDefinitions);
            }
            return definitions;
        }

        // Removes the control sources of the playing event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FreeAllForPlayID(WwiseShortID playingID)
        {
            foreach (var controlSource in mControlSourcePool.GetActiveObjects())
            {
                // Every active source with a matching playing id is removed; if none matches, the
                // pool is left unchanged.
                if (controlSource.PlayingID == playingID)
                {
                    RemoveControlSource(controlSource);
                }
            }
        }

        public bool DebugProNullParameterIsNull
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mControlSourcePool.GetActiveObjects().Exists(controlSource => controlSource.ProNullParameter == null);
        }

        public bool DebugIsAmbient
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mControlSourcePool.GetActiveObjects().Exists(controlSource => controlSource.IsAmbient);
        }

        // The active control sources that follow an entity's audio object, and by the object's instance.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllControlSourcesOnEntities(Collection<AudioParameterControlSource> controlSources, Dictionary<int, AudioParameterControlSource> byAudioObject)
        {
            // Both outputs are cleared first, so callers can reuse them and nothing from an
            // earlier call is left behind.
            controlSources.Clear();
            byAudioObject.Clear();
            foreach (var controlSource in mControlSourcePool.GetActiveObjects())
            {
                if (controlSource.AudioObject != null)
                {
                    controlSources.Add(controlSource);
                    // Keyed by the hash code of the audio game object; two sources on the same
                    // object leave only the later one in the map, while the list keeps both.
                    byAudioObject[controlSource.AudioObject.AudioGameObject.GetHashCode()] = controlSource;
                }
            }
        }
    }
}
