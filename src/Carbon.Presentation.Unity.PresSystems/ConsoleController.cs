namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The in-game console: while it is shown, it takes the keys typed.
    /// </summary>
    public static class ConsoleController
    {
        public static bool IsShown { get; set; }
    }
}
