namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// How the presentation makes an entity of its own: whether only the presentation has it (no simulation entity
    /// stands behind it), and whether it is shown in the world.
    /// </summary>
    public readonly struct PresCreationPayload
    {
        public readonly bool IsPresentationOnly;
        public readonly bool IsVisible;

        /// <summary>
        /// SessionAudioService passes (true, false): presentation only, and not visible.
        /// </summary>
        public PresCreationPayload(bool isPresentationOnly, bool isVisible)
        {
            IsPresentationOnly = isPresentationOnly;
            IsVisible = isVisible;
        }
    }
}
