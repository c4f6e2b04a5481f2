// Stand-in for the Carbon engine's mouse cursor kinds (Carbon.Core.Unity).
namespace Carbon.Core.Unity
{
    public enum eMouseCursor
    {
        Default,
        Targeting
    }
}
