using Carbon.Simulation.Modules.AttributeIntercepts;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The client's presentation: the service that routes the local player's input (and knows the player's entity).
    /// </summary>
    public static class ClientPres
    {
        /// <summary>
        /// Static and settable; null until something assigns it.
        /// </summary>
        public static LocalCommanderService RoutedInputService { get; set; }
    }
}
