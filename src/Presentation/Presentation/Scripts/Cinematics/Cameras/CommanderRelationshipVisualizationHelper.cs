/*
 * Picks the diplomacy state to show, letting a view override replace it, and turns a diplomacy
 * state into a Unity colour through a caller-supplied mapping.
 */
using System.Collections.Generic;
using Carbon.Core;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;
using UnityEngine;
using Color = UnityEngine.Color;

namespace Carbon.Presentation.Unity
{
    public class CommanderRelationshipVisualizationHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color GetColorForAlliance(Dictionary<DiplomacyState, Colour> colorMapping, DiplomacyState diplomacyState)
        {
            // Each channel is divided by 255f to reach Unity's 0–1 range, so 255 gives 1.0 and 128
            // about 0.5; alpha takes the constructor's default. A state missing from the mapping
            // throws KeyNotFoundException.
            return new Color((colorMapping[diplomacyState].R / 255f), (colorMapping[diplomacyState].G / 255f), (colorMapping[diplomacyState].B / 255f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DiplomacyState GetDiplomacyStateToUse(DiplomacyStateViewOverrideAttributes diplomacyOverride, DiplomacyState startingState)
        {
            // A null OverrideState means no override, so the starting state passes through
            // unchanged.
            return diplomacyOverride.OverrideState == null ? startingState : diplomacyOverride.OverrideState.State;
        }
    }
}
