/*
 * A debug panel that switches logging of all active profilers on and off through a bound
 * CarbonProfilerLoggerService, and shows a slider for a CSV write window. While logging is on,
 * DoUpdate collects the active profilers into a scratch collection every frame and passes them,
 * with the logged set, to BeginLoggingProfilersData. Pressing the button again calls
 * EndLoggingProfilersData. Bind creates both collections and Unbind drops them, so DoUpdate and
 * DrawGUI need the service to be bound.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Core.Utility.Profiler;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class CarbonProfilerLoggerView : DebuggerServiceBase, IUse<CarbonProfilerLoggerService>
    {
        /// <summary>
        /// The slider range is 8 to 500 ms, which the label shows as 125 Hz down to 2 Hz.
        /// </summary>
        const float kCSVWriteWindowMinMS = 8f;
        const float kCSVWriteWindowMaxMS = 500f;
        /// <summary>
        /// The initial capacity for both profiler collections.
        /// </summary>
        const int kEstimatedProfilers = 10;

        CarbonProfilerLoggerService mProfilerLoggerService;

        bool mIsLoggingProfilerData;
        bool mIsLoggingCoarseCSVData;
        int mCSVWriteWindowMS;

        /// <summary>
        /// Passed to the service as the set of profilers currently being logged.
        /// </summary>
        Collection<ProfilerLogger> mActivelyLoggedProfilers;
        /// <summary>
        /// Reused each time as the output list for GetActiveProfilers, so no new list is allocated
        /// per call.
        /// </summary>
        Collection<CarbonProfilerBase> mActiveProfilersScratchpad;

        public override string Name => "Profile Logger";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUpdate(float deltaTime)
        {
            // The service is given the refreshed active list every frame, so profilers that become
            // active after logging starts are picked up.
            if (mIsLoggingProfilerData)
            {
                mProfilerLoggerService.GetActiveProfilers(mActiveProfilersScratchpad);
                mProfilerLoggerService.BeginLoggingProfilersData(
                    mActiveProfilersScratchpad, mActivelyLoggedProfilers);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawGUI()
        {
            // The panel is drawn in a fixed screen area 600 wide and 400 high, placed at (50,
            // 600).
            GUILayout.BeginArea(new Rect(50, 600, 600, 400));
            GUILayout.BeginHorizontal();
            {
                GUI.color = Color.green;
                GUILayout.BeginVertical(Style);
                {
                    GUILayout.Label($"{Name}");

                    GUILayout.BeginHorizontal();
                    {
                        if (GUILayout.Button(
                            text: mIsLoggingProfilerData ?
                                "End Logging All" :
                                $"Log{Environment.NewLine}All",
                            mButtonStyle, GUILayout.Width(130), GUILayout.Height(70)))
                        {
                            // The same button toggles logging. Its label changes with
                            // mIsLoggingProfilerData.
                            if (mIsLoggingProfilerData)
                            {
                                mProfilerLoggerService.EndLoggingProfilersData(mActivelyLoggedProfilers);
                                mIsLoggingProfilerData = false;
                            }
                            else
                            {
                                // Starting logging fetches the active profilers right away,
                                // without waiting for the next DoUpdate.
                                mProfilerLoggerService.GetActiveProfilers(mActiveProfilersScratchpad);
                                mProfilerLoggerService.BeginLoggingProfilersData(mActiveProfilersScratchpad,
                                    mActivelyLoggedProfilers);

                                mIsLoggingProfilerData = true;
                            }
                        }

                        GUILayout.BeginVertical();
                        {
                            GUILayout.Label($"Profiler CSV Write Window (ms)");

                            var newCSVWriteWindowMS =
                                GUILayout.HorizontalSlider(mCSVWriteWindowMS,
                                    kCSVWriteWindowMinMS, kCSVWriteWindowMaxMS, GUILayout.Width(250));

                            // The slider's float is rounded to whole milliseconds. For example,
                            // 16.4 becomes 16, and the label then reads 16 ms (62.5 Hz).
                            mCSVWriteWindowMS = Mathf.RoundToInt(newCSVWriteWindowMS);

                            GUILayout.Label($"{mCSVWriteWindowMS} ms ({1000.0f / mCSVWriteWindowMS} Hz)");

                            GUILayout.Label("");
                        }
                        GUILayout.EndVertical();
                    }
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        //------------------------------------------------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonProfilerLoggerService>.Bind(CarbonProfilerLoggerService service)
        {
            mProfilerLoggerService = service;

            // The ??= operator keeps collections that already exist when the service is bound
            // again.
            mActivelyLoggedProfilers ??= new(kEstimatedProfilers);
            mActiveProfilersScratchpad ??= new(kEstimatedProfilers);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonProfilerLoggerService>.Unbind(CarbonProfilerLoggerService service)
        {
            // Unbinding a service other than the one that was bound fails this assertion.
            DebugAssert.State(service == mProfilerLoggerService);
            mProfilerLoggerService = null;

            mActivelyLoggedProfilers = null;
            mActiveProfilersScratchpad = null;
        }
    }
}
