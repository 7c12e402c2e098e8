namespace Sylenor
{
    /// <summary>
    /// Runtime audio settings.
    /// </summary>
    public struct AudioSettingsRuntime
    {
        /// <summary>
        /// Default sample extension.
        /// </summary>
        public string DefaultSampleExtension;

        /// <summary>
        /// If audio effects are supported.
        /// </summary>
        public bool SupportsEffects;

        /// <summary>
        /// Log level.
        /// </summary>
        public LogLevel LogLevel;
    }
}
