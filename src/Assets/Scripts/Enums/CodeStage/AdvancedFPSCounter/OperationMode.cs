namespace CodeStage.AdvancedFPSCounter
{
    /// <summary>
    /// Working modes of the Advanced FPS Counter
    /// </summary>
    public enum OperationMode : byte
    {
        /// <summary>
        /// Counter is fully disabled (won't process Update calculations and won't render GUI)
        /// and ready for use.
        /// </summary>
        Disabled,

        /// <summary>
        /// Counter will process all calculations, but won't render GUI. Useful for
        /// builds for testing purposes: your QA team will be able to know your game's
        /// performance without additional overhead of rendering GUI.
        /// </summary>
        Background,

        /// <summary>
        /// Counter will work just fine and display every indicator.
        /// </summary>
        Normal
    }
}
