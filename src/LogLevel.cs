namespace Sylenor
{
    /// <summary>
    /// Logging verbosity.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Zero means no logging; each later level adds output, so the order of members matters for
        /// comparisons.
        /// </summary>
        None = 0,
        Info,
        Debug,
        Verbose,
    }
}
