/*
 * Draws a debug panel for audio parameter control sources with Unity's immediate-mode GUILayout,
 * and can mark their positions with debug-draw disks. DrawGUI lays out three toggles each GUI
 * pass. The list toggle shows a filter field, two status indicators read from the control source
 * service and a scrolling list of source names. The windows or circles toggle runs a second pass
 * that draws a disk at each matching source. Both passes query the service into one shared
 * scratchpad, skip entries lacking an audio object or game object, and match names
 * case-insensitively against their own filter.
 */
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class DebugAudioParamaterControlSourceService : DebuggerServiceBase, IUse<AudioParameterControlSourceService>, IUse<UnityDebugDraw>, IUse<IAudioService>
    {
        private const string kControlSourceDebuggerName = "Control Source Debugger";
        private const string kDebugWindowName = "Control Source Info";
        private const string kOpenListName = "Open Control Source List";
        private const string kOpenDebugWindowsName = "Open Control Source Windows";
        private const string kTurnOnCirclesName = "Draw Circles at CS Locations";
        private const string kNullAmbientName = "Null, is Ambient";
        private const int kEmitterCircleHeight = 5;
        private const int kEmitterCircleRadius = 2;
        private const int kEmitterCircleLineWeight = 1;
        private const int kWindowSize = 200;

        GUILayoutOption[] mLayoutOptions;
        
        AudioParameterControlSourceService mControlSourceService;
        UnityDebugDraw mDebugDraw;
        IAudioService mAudioService;

        /// <summary>
        /// Toggle states persist across GUI passes because GUILayout.Toggle only returns the new
        /// value; all start off, so nothing extra is drawn until clicked.
        /// </summary>
        private bool mIsListOpen = false;
        private bool mAreWindowsOpen = false;
        private bool mAreCirclesOn = false;
        /// <summary>
        /// Fed back into BeginScrollView each pass, which returns the updated offset; without this
        /// field the list would jump back to the top every pass.
        /// </summary>
        private Vector2 mScrollPosition = Vector2.zero;
        /// <summary>
        /// The list and the disk pass keep separate filters; an empty filter matches every name
        /// because string.Contains of an empty string is true.
        /// </summary>
        private string mFilterList = "";
        private string mFilterWindows = "";
        /// <summary>
        /// Both containers are handed to the service on each query rather than created per pass;
        /// the loops read results back from the scratchpad.
        /// </summary>
        private Dictionary<int, AudioParameterControlSource> mControlSourceDictionary = new Dictionary<int, AudioParameterControlSource>();
        private Collection<AudioParameterControlSource> mControlSourceScratchpad = new Collection<AudioParameterControlSource>();

        public override string Name => kControlSourceDebuggerName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawGUI()
        {
            GUILayout.BeginVertical();

            // The three toggles appear top to bottom in call order inside the vertical group
            // opened above, which must be closed by EndVertical.
            mAreCirclesOn = BoolToggle(ref mAreCirclesOn, kTurnOnCirclesName);

            mIsListOpen = BoolToggle(ref mIsListOpen, kOpenListName);
            if (mIsListOpen == true)
            {
                DrawControlSourceList();
            }

            mAreWindowsOpen = BoolToggle(ref mAreWindowsOpen, kOpenDebugWindowsName);
            // The disk pass runs when either toggle is on, but disks are drawn only when circles
            // are on.
            if (mAreWindowsOpen == true || mAreCirclesOn == true)
            {
                DrawDebugObjects();
            }

            GUILayout.EndVertical();
        }

        #region DrawGUI Helpers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BoolToggle(ref bool option, string displayName)
        {
            option = GUILayout.Toggle(option, displayName);
            return option;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawControlSourceList()
        {
            if (mFilterList != null)
            {
                mFilterList = mFilterList.ToLower();
            }
            
            // Lowercasing the stored filter and each name makes matching case-insensitive: typing
            // "Door" stores "door", which matches "Big_Door_01" lowered to "big_door_01".
            mFilterList = GUILayout.TextField(mFilterList).ToLower();

            // Indicators for Pro::Null and Ambient
            GUILayout.BeginHorizontal();

            GUILayoutOption indicatorWidth = GUILayout.Width(20);
            GUILayout.Label("Pro::Null:", mLayoutOptions);
            Color backUpColor;
            // The indicator is tinted green when DebugProNullParameterIsNull is true and red
            // otherwise; the prior GUI.color is saved so it can be restored right after the
            // toggle.
            if (mControlSourceService.DebugProNullParameterIsNull)
            {
                backUpColor = GUI.color;
                GUI.color = Color.green;
            }
            else
            {
                backUpColor = GUI.color;
                GUI.color = Color.red;
            }

            GUILayout.Toggle(!mControlSourceService.DebugProNullParameterIsNull, "", indicatorWidth);
            GUI.color = backUpColor;

            GUILayout.Label("    Ambient:");
            if (mControlSourceService.DebugIsAmbient)
            {
                backUpColor = GUI.color;
                GUI.color = Color.green;
            }
            else
            {
                backUpColor = GUI.color;
                GUI.color = Color.red;
            }

            // Checked, and tinted green, when DebugIsAmbient is true; unchecked and red otherwise.
            GUILayout.Toggle(mControlSourceService.DebugIsAmbient, "", indicatorWidth);
            GUI.color = backUpColor;

            GUILayout.EndHorizontal();

            // Paired with EndScrollView below; only the entries drawn between the two calls
            // scroll.
            mScrollPosition = GUILayout.BeginScrollView(mScrollPosition);

            // Queried every GUI pass, so the list shows the sources as they are at draw time.
            mControlSourceService.GetAllControlSourcesOnEntities(mControlSourceScratchpad, mControlSourceDictionary);

            int controlSourceCount = mControlSourceScratchpad.Count;
            for (int i = 0; i < controlSourceCount; ++i)
            {
                AudioParameterControlSource controlSource = mControlSourceScratchpad[i];
                // The name read below needs a source, its audio object and that object's game
                // object, so an entry missing any of them is skipped.
                if (controlSource == null || controlSource.AudioObject == null || controlSource.AudioObject.AudioGameObject == null)
                {
                    continue;
                }

                string name = controlSource.AudioObject.AudioGameObject.name.ToLower();
                if (name.Contains(mFilterList))
                {
                    backUpColor = GUI.backgroundColor;
                    GUI.backgroundColor = Color.red;
                    // Example: a source whose ProNullParameter is null and which is also ambient
                    // gets its name followed by " Null, is Ambient Is Ambient".
                    string nullAmbientText = "";
                    if (controlSource.ProNullParameter == null)
                    {
                        nullAmbientText += " " + kNullAmbientName;
                    }
                    if (controlSource.IsAmbient)
                    {
                        nullAmbientText += " " + "Is Ambient";
                    }
                    GUILayout.Label(controlSource.AudioObject.AudioGameObject.name + nullAmbientText);
                    GUI.backgroundColor = backUpColor;
                }
            }

            GUILayout.EndScrollView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawDebugObjects()
        {
            if (mFilterWindows != null)
            {
                mFilterWindows = mFilterWindows.ToLower();
            }

            mFilterWindows = GUILayout.TextField(mFilterWindows).ToLower();

            // Runs its own query, so disks are drawn even when the list is closed.
            mControlSourceService.GetAllControlSourcesOnEntities(mControlSourceScratchpad, mControlSourceDictionary);

            int controlSourceCount = mControlSourceScratchpad.Count;
            for (int i = 0; i < controlSourceCount; ++i)
            {
                AudioParameterControlSource controlSource = mControlSourceScratchpad[i];
                if (controlSource == null)
                {
                    continue;
                }

                if (controlSource.AudioObject == null)
                {
                    continue;
                }

                if (controlSource.AudioObject.AudioGameObject == null)
                {
                    continue;
                }

                if (!controlSource.AudioObject.AudioGameObject.name.ToLower().Contains(mFilterWindows))
                {
                    continue;
                }

                if (mAreCirclesOn == true)
                {
                    mDebugDraw.DrawDisk(controlSource.AudioObject.AudioGameObject.transform.position, Color.white, 3, 0.5f, true);
                }
            }
            mDebugDraw.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Rect DrawWindow(int id, Vector2 position)
        {
            // Lays out a fixed 200 by 200 area at the given position; BeginArea and EndArea must
            // pair.
            GUILayout.BeginArea(new Rect(position, new Vector2(kWindowSize, kWindowSize)));
            DrawWindowFunction(id);
            GUILayout.EndArea();

            return new Rect(100, 100, 100f * id, 100f * id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawWindowFunction(int windowID)
        {
        }
        #endregion

        #region Use
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Bind(AudioParameterControlSourceService service)
        {
            // The list and disk passes call this service every time they run, so it must be bound
            // before the panel is shown.
            mControlSourceService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Unbind(AudioParameterControlSourceService service)
        {
            mControlSourceService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<UnityDebugDraw>.Bind(UnityDebugDraw service)
        {
            // Used only by the disk pass, for DrawDisk and the Update call after it.
            mDebugDraw = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<UnityDebugDraw>.Unbind(UnityDebugDraw service)
        {
            mDebugDraw = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Bind(IAudioService service)
        {
            mAudioService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Unbind(IAudioService service)
        {
            mAudioService = null;
        }
        #endregion
    }
}
