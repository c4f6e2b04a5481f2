using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The team colour a bound FX takes.
    /// </summary>
    public class FxAssignTeamColor
    {
        public Color TeamColor;
    }

    /// <summary>
    /// The colour an FX pointed at an entity takes from it.
    /// </summary>
    public sealed class FXColorComponent : FxAssignTeamColor
    {
    }

    /// <summary>
    /// Shared static instances. TeamColor is a public field, so writing it changes the colour every
    /// later use sees.
    /// </summary>
    public static class TeamColorConstants
    {
        public static readonly FxAssignTeamColor AssignAlliedTeamColor = new FxAssignTeamColor { TeamColor = new Color(0.2f, 0.5f, 1f) };
        public static readonly FxAssignTeamColor AssignEnemyTeamColor = new FxAssignTeamColor { TeamColor = new Color(1f, 0.2f, 0.2f) };
        public static readonly FxAssignTeamColor AssignNeutralTeamColor = new FxAssignTeamColor { TeamColor = new Color(0.8f, 0.8f, 0.8f) };
        public static readonly FxAssignTeamColor AssignGreyTeamColorForMissingTeamColor = new FxAssignTeamColor { TeamColor = new Color(0.5f, 0.5f, 0.5f) };
    }
}
