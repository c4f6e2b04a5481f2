namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Whether a UI control holds the keyboard focus, so that gameplay keys are left alone.
    /// </summary>
    public static class InputFocusService
    {
        public static bool IsFocusLocked { get; set; }
    }
}
