namespace Horizon.Client.SDK
{
    /// <summary>
    /// Horizon log level.
    /// </summary>
    public enum HorizonLogLevel
    {
        /// <summary>Verbose.</summary>
        Verb,
        /// <summary>Trace(debug).</summary>
        Trace,
        /// <summary>Debug.</summary>
        Debug,
        /// <summary>Info.</summary>
        Info,
        /// <summary>Warning.</summary>
        Warn,
        /// <summary>Error.</summary>
        Error,
        /// <summary>Fatal.</summary>
        Fatal
    }

}
